/*
 * Builds a dashboard page entirely in code. At the top are the vendor's photo and a greeting, then
 * a two-series spline chart bound to a DataPointVM, a grid of four count tiles and a grid of four
 * notification tiles. A tile gets a tap handler that pushes its list page only when its WebCalls
 * menu flag string equals "1"; the messages and combos tiles are always tappable. Each time the
 * page appears, GetContadores awaits the dashboard counter request, copies the public static
 * counter strings into the tile labels, and then runs the login check.
 */
namespace CyroTix
{
    using System;
    using FFImageLoading.Forms;
    using Syncfusion.SfChart.XForms;
    using Xamarin.Forms;
    using XFShapeView;
using Plugin.MediaManager.Forms;

    /// <summary>
    /// The page holds no view-model of its own for the counters: the count labels are kept as
    /// fields so GetContadores can set their Text directly after construction.
    /// </summary>
    public class DashboardPage : ContentPage
    {

        /// <summary>
        /// Counter values are kept as public static strings shared across the whole app rather than
        /// per page instance. They start as empty strings, so the tile labels stay blank until a
        /// successful GetContadores call copies them in. Only some of these fields are read by this
        /// page.
        /// </summary>
        public static string NumImos = "";
        public static string NumLeads = "";
        public static string NumImoPot = "";
        public static string NumImoAct = "";
        public static string NumCliPot = "";
        public static string NumCliAct = "";
        public static string Pedidos = "";
        public static string Msgs = "";
        public static string Tarefas = "";
        public static string Combos = "";
        private GlobalSideMenuLayout _layout;

        private SfChart chart;
        private SfChart chart2;
        private ShapeView clientesBox;
        private ShapeView imoveisBox;
        private ScrollView scrollview;
        private StackLayout contentLayout;
        private Label numeroImoveisLabel;
        private Label numeroLeadsLabel;
        private Label clientesLabel;
        private Label propriLabel;
        private Label imoLabel;
        private Label prospecLabel;
        private Label totMsgLabel;
        private Label totLeadsLabel;
        private Label totAgendaLabel;
        private Label totCombosLabel;
        private VendorCache vendor;
		WebCalls webcalls = new WebCalls();


        public DashboardPage()
        {
            // Everything below is built in the constructor, so the layout is fixed at construction
            // time. Tap handlers and chart visibility read the WebCalls flags once, here, and are
            // not re-evaluated when the page reappears.
            Title = AppResources.TituloDashboard;
            BackgroundColor = Color.FromRgb(250, 250, 250);

            // The vendor cache supplies only the display name used in the greeting; the photo
            // comes from Global.ven instead.
            vendor = Global.database.GetVendorCache();

            // Set before the chart is added so the series bindings to "Data" and "Data2" resolve
            // against this DataPointVM once the chart joins the page's visual tree and inherits
            // the binding context.
            BindingContext = new DataPointVM();

            chart = CreateChart();

            // The same blue is used here and as the chart background in CreateChart, so the chart
            // and its padding read as a single block.
            var childLayout = new StackLayout()
            {
                BackgroundColor = Global.JALVIROBlueColor,
                Padding = 10
            };

            childLayout.Children.Add(chart);

               

            // This CachedImage is never added to any layout. Only its Source is copied into the
            // circular image below, so its downsample and visibility settings do not affect what
            // is shown.
            var forImage = new CachedImage() { DownsampleWidth = 120, DownsampleHeight = 120, Source = Global.ven.Foto, IsVisible = false };


            // Starts as the full name and is narrowed to the first space-separated word when there
            // is more than one. For example, a three-word name gives just its first word, and a
            // one-word name stays unchanged. A name that begins with a space splits into an empty
            // first element, so the greeting then shows no name.
            var vendName = vendor.Nome;
            // If Nome is null, Split throws and the empty catch leaves vendName null. The greeting
            // then becomes just AppResources.Saudacao, because concatenating null adds nothing.
            try{
                var vendNames = vendor.Nome.Split(' ');
                if (vendNames.Length > 1)
                {
                    vendName = vendNames[0];
                }
            }catch{

            }

            var foto = new ImageCircle2()
            {
                Source = forImage.Source,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                HeightRequest = 80
            };

            // The greeting is the localized prefix followed directly by the first name, with no
            // separator added here.
            var saudacaoLabel = new Label { TextColor = Color.Black, Text = AppResources.Saudacao+vendName, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            var painelLabel = new Label { TextColor = Color.Gray, Text = AppResources.SeuPainelBordo, FontSize = 11, HorizontalTextAlignment = TextAlignment.Center };

            // The larger top padding of 30 sets the greeting apart from the top of the scroll
            // area. Children are stacked in the order photo, greeting, subtitle.
            var profileLayout = new StackLayout()
            {
                Padding = new Thickness(10, 30, 10, 5),
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children =
                            {
                                foto,
                                 saudacaoLabel,
                                  painelLabel,
                            }

            };




            // These four bold labels show the counts and are filled in only by GetContadores. Each
            // one sits above a small fixed caption inside its tile.
            imoLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Start };
            clientesLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Start };
            prospecLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Start };
            propriLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Start };

            var imoveisTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    Padding = 10,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 15,

                    Children =
                    {
                        new Image(){Source="menu_icon_imoveis_ON.png",WidthRequest=20},

                         new StackLayout {
                            VerticalOptions = LayoutOptions.FillAndExpand, 
                            Padding = 0,
                            Spacing=5,
                            Children={
                                imoLabel,
                                new Label{ Text=AppResources.TituloImoveis,FontSize=11, LineBreakMode=LineBreakMode.TailTruncation}
                            }
                        }
                    }
                }

            };

            // The flag must be exactly the string "1". Any other value, including null or "0",
            // leaves the tile visible but with no tap handler.
            if(WebCalls.MenuImo=="1")
             imoveisTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                // Each tap creates a new page instance. The returned task is not awaited, so the
                // handler returns as soon as navigation starts.
                this.Navigation.PushAsync(new ImoveisSearchPage(), true);
            }));



            var prospeccaoTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    Padding = 10,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 15,

                    Children =
                    {
                        new Image(){Source="menu_icon_imoveis_prospecao_ON.png",WidthRequest=20},

                         new StackLayout {
                            VerticalOptions = LayoutOptions.FillAndExpand, 
                            Spacing=5,
                            Children={
                                prospecLabel,
                                new Label{ Text=AppResources.EmProspecao, FontSize=11, LineBreakMode=LineBreakMode.TailTruncation}
                            }
                        }
                    }
                }
            };

			if (WebCalls.MenuProsp=="1")
			 prospeccaoTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                this.Navigation.PushAsync(new ProspeccaoImoveisListPage(), true);
            }));
            


            var clientesTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    Padding = 10,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 15,

                    Children =
                    {
                        new Image(){Source="menu_icon_entidades_ON.png",WidthRequest=20},

                         new StackLayout {
                            VerticalOptions = LayoutOptions.FillAndExpand, 
                            Spacing=5,
                            Children={
                                clientesLabel,
                                new Label{ Text=AppResources.Clientes,FontSize=11, LineBreakMode=LineBreakMode.TailTruncation}
                            }
                        }
                    }
                }
            };

			if (WebCalls.MenuCli=="1")
			 clientesTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                // Clients and owners open the same list page class. Only the string argument
                // differs: "0" here and "1" for the owners tile.
                this.Navigation.PushAsync(new EntidadesListPage("0"), true);
            }));
            


            var proprietariosTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    Padding = 10,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 15,

                    Children =
                    {
                        new Image(){Source="menu_icon_proprietarios_proespecao_ON.png",WidthRequest=20},

                         new StackLayout {
                            VerticalOptions = LayoutOptions.FillAndExpand, 
                            Spacing=5,
                            Children={
                                propriLabel,
                                new Label{ Text=AppResources.Proprietarios, FontSize=11, LineBreakMode=LineBreakMode.TailTruncation}
                            }
                        }
                    }
                }
            };

			if (WebCalls.MenuProp=="1")
			proprietariosTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
                        {
                            // Same page class as the clients tile, opened with the argument "1".
                            this.Navigation.PushAsync(new EntidadesListPage("1"), true);
                        }));
            




            // White text on the coloured notification tiles. These labels are also filled only by
            // GetContadores.
            totMsgLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            totLeadsLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            totAgendaLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            totCombosLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };

            var mensagensTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.FromHex("#5698E2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = 5,
                    Spacing = 10,

                    Children =
                    {
                          new Image(){Source="mensagensdash.png",HeightRequest=60, Margin=15},
                          new StackLayout {
                            Padding = 5,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions=LayoutOptions.Center,
                            VerticalOptions=LayoutOptions.EndAndExpand,
                            Children={
                                totMsgLabel,
                                new Label{ Text=AppResources.MensagensPorLer,FontSize=10,TextColor = Color.White, LineBreakMode=LineBreakMode.WordWrap, VerticalTextAlignment=TextAlignment.Center}
                            }
                        }
                    }
                }
            };
            // Unlike the other tiles, this handler is added without checking any WebCalls menu
            // flag, so messages are always reachable from the dashboard.
            mensagensTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                this.Navigation.PushAsync(new MensagensListPage(), true);
            }));



           


            var leadsTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.FromHex("#2DB3C2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = 5,
                    Spacing = 10,

                    Children =
                    {
                          new Image(){Source="pedidosdash.png",HeightRequest=60, Margin=15},
                          new StackLayout {
                            Padding = 5,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions=LayoutOptions.Center,
                            VerticalOptions=LayoutOptions.EndAndExpand,
                            Children={
                                totLeadsLabel,
                                new Label{ Text=AppResources.LeadsNovos,FontSize=10,TextColor = Color.White, LineBreakMode=LineBreakMode.WordWrap, VerticalTextAlignment=TextAlignment.Center}
                            }
                        }
                    }
                }
            };

			// Gated on MenuLeads in the same way as the top tiles; it must be exactly "1" for the
			// tile to respond to taps.
			if (WebCalls.MenuLeads=="1")
			leadsTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                this.Navigation.PushAsync(new LeadsListPage(), true);
            }));
           
            var agendaTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.FromHex("#2DB3C2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = 5,
                    Spacing = 10,

                    Children =
                    {
                           new Image(){Source="agendadash.png",HeightRequest=60, Margin=15},

                           new StackLayout {
                            Padding = 5,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions=LayoutOptions.Center,
                            Children={
                                totAgendaLabel,
                                new Label{ Text=AppResources.TarefasHoje, FontSize=10,TextColor = Color.White, LineBreakMode=LineBreakMode.WordWrap, VerticalTextAlignment=TextAlignment.Center}
                            }
                        }
                    }
                }
            };
            // Agenda navigation likewise needs MenuAgenda to equal "1".
            if (WebCalls.MenuAgenda=="1")
			agendaTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                this.Navigation.PushAsync(new AgendaListPage(), true);
            }));
           




            var combosTile = new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.FromHex("#5698E2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = 5,
                    Spacing = 10,

                    Children =
                    {
                           new Image(){Source="matches.png",HeightRequest=60, Margin=15},

                           new StackLayout {
                            Padding = 5,
                            Orientation = StackOrientation.Vertical,
                            HorizontalOptions=LayoutOptions.Center, 
                            Children={
                                totCombosLabel,
                                new Label{ Text=AppResources.Combinacoes,FontSize=10,TextColor = Color.White, LineBreakMode=LineBreakMode.WordWrap, VerticalTextAlignment=TextAlignment.Center}
                            }
                        }
                    }
                }
            };
            // Added unconditionally, like the messages tile.
            combosTile.GestureRecognizers.Add(new TapGestureRecognizer(obj =>
            {
                this.Navigation.PushAsync(new CombosListPage(), true);
            }));


            // Each child entry is (view, column, row), so properties and prospection share the
            // first row and clients and owners the second. Both columns are 0.4 star, and star
            // widths are shared by ratio, so each gets half of the width left after padding and
            // spacing.
            var innerGrid = new Grid
            {
                Padding = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) } },
                RowSpacing = 15,
                ColumnSpacing = 15,

                Children =
                            {
                                {imoveisTile, 0,0},
                                {prospeccaoTile,1,0},
                                {clientesTile,0,1},
                                {proprietariosTile,1,1}

                            }
            };


            // Three auto-height rows: the caption label alone in row 0, column 0, then two tiles
            // per row. The 0.5-star columns again split the width equally; the number only matters
            // relative to the other column.
            var innerGrid1 = new Grid
            {
                Padding = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } },
                RowSpacing = 15,
                ColumnSpacing = 15,

                Children =
                            {
                                {new Label{Text=AppResources.Notificacoes, TextColor=Color.Gray, FontSize=11}, 0,0 },
                                {mensagensTile, 0,1},
                                {leadsTile, 1,1},
                                {agendaTile, 0,2},
                                {combosTile,1,2},

                            }
            };


            // The whole dashboard scrolls vertically as one unit, so the chart and both grids move
            // together on small screens.
            var initScrollView = new ScrollView { Padding = 0, VerticalOptions = LayoutOptions.FillAndExpand };

            // Children appear top to bottom in this order: profile, chart block, count grid,
            // notification grid. Spacing of 30 separates the sections.
            this.contentLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 30,
                Padding = 10,
                Children = {
                    profileLayout, childLayout, innerGrid, innerGrid1,
                },
            };



            initScrollView.Content = this.contentLayout;

            // The chart block is hidden only when the flag is exactly "0"; any other value,
            // including null, leaves it visible. The chart is still created and bound even when
            // hidden.
            if (WebCalls.PermissaoGraficos == "0")
            {
                childLayout.IsVisible = false;
            }

            // An outer stack with zero spacing wraps the scroll view, so the scroll view is the
            // page's only visible child.
            var content = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    initScrollView,
                }
            };



            Content = content;
        }

        /// <summary>
        /// OnAppearing runs every time the page becomes visible, including when the user navigates
        /// back from a list page. The counters are therefore re-requested on every return, not only
        /// on the first display.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Not awaited: GetContadores is async void, so OnAppearing returns at once and the
            // labels are updated later when the request completes.
            GetContadores();

        }

        /// <summary>
        /// Because it returns void rather than a Task, no caller can await it or observe its
        /// exceptions. If the counter request returns false, the labels keep whatever text they
        /// already had and only the login check runs. If the request throws, the method stops
        /// before CheckLogged.
        /// </summary>
        public async void GetContadores()
        {                

            if (await WebCalls.getDashboardContadores())
            {
                // The static fields are read only after getDashboardContadores has completed.
                // Reading them earlier would show whatever an earlier call left in them. "Act"
                // goes to clients and "Pot" to owners; keep this pairing in step with the tile
                // captions.
                clientesLabel.Text = NumCliAct;
                // Owners show the "Pot" client count and properties show the "Act" property count.
                // Prospection shows the "Pot" property count on the next line.
                propriLabel.Text = NumCliPot;
                imoLabel.Text = NumImoAct;
                prospecLabel.Text = NumImoPot;
                // The notification labels take their strings as they are, with no parsing. An
                // empty string leaves a tile showing only its caption.
                totMsgLabel.Text = Msgs;
                totLeadsLabel.Text = NumLeads;
                totAgendaLabel.Text = Tarefas;
                totCombosLabel.Text = Combos;
            }

            // Runs after the counter update whether the request returned true or false, but only
            // if it did not throw.
            await Global.CheckLogged();
        }

        /// <summary>
        /// Builds a chart with a category X axis and a hidden numeric Y axis, plus two spline
        /// series whose data comes through bindings rather than being passed in. It works only
        /// after the caller puts the chart under a binding context that exposes Data and Data2.
        /// </summary>
        public SfChart CreateChart()
        {
            SfChart sfChart1 = new SfChart();

            CategoryAxis primaryAxis = new CategoryAxis();
            sfChart1.PrimaryAxis = primaryAxis;
            // Shift mode moves the first and last category labels inward so they are not clipped
            // at the chart edges.
            sfChart1.PrimaryAxis.EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift;
             
            sfChart1.PrimaryAxis.LabelStyle = new ChartAxisLabelStyle{ TextColor = Color.White};

            NumericalAxis secondaryAxis = new NumericalAxis();
            sfChart1.SecondaryAxis = secondaryAxis;
            // The Y axis is hidden, and its label colour is also set to transparent, so no value
            // scale shows; only the shape of the lines and the X categories are visible.
            sfChart1.SecondaryAxis.IsVisible = false;
         
            sfChart1.SecondaryAxis.LabelStyle = new ChartAxisLabelStyle { TextColor = Color.Transparent };

            //Adding series
            SplineSeries splineSeries = new SplineSeries();
            SplineSeries splineSeries2 = new SplineSeries();
            // Both series use the same item shape: each item must expose properties named Mes for
            // the category and Valor for the value. Only the collection paths differ: "Data" here
            // and "Data2" for the second series.
            splineSeries.SetBinding(SplineSeries.ItemsSourceProperty, "Data");
            splineSeries.XBindingPath = "Mes";
            splineSeries.YBindingPath = "Valor";
            splineSeries.StrokeWidth = 2;
            splineSeries.Color = Color.White; 

            splineSeries2.SetBinding(SplineSeries.ItemsSourceProperty, "Data2");
            splineSeries2.XBindingPath = "Mes";
            splineSeries2.YBindingPath = "Valor";
            splineSeries2.StrokeWidth = 2;
            // The second line is drawn in the app's green against the blue background, and the
            // first in white, so the two series can be told apart along with the legend.
            splineSeries2.Color = Global.JALVIROGreenColor;

            sfChart1.Series.Add(splineSeries);
            sfChart1.Series.Add(splineSeries2);

            // The legend text is white to match the axis labels on the blue background. Its
            // entries take their text from each series' Label.
            sfChart1.Legend = new ChartLegend();
            sfChart1.Legend.LabelStyle = new ChartLegendLabelStyle
            {
                TextColor = Color.White
            };
            // Series labels are fixed strings assigned here, not derived from the bound data, so
            // they do not change when the data changes.
            splineSeries.Label = "2016";
            splineSeries2.Label = "2017";


            sfChart1.VerticalOptions = LayoutOptions.FillAndExpand;
            sfChart1.HorizontalOptions = LayoutOptions.FillAndExpand;
            // A fixed height request of 250 gives the chart a definite size inside the vertically
            // scrolling stack, where the fill options alone do not set a height.
            sfChart1.HeightRequest = 250;

            // Matches the blue of the surrounding block in the constructor so the chart has no
            // visible border against it.
            sfChart1.BackgroundColor = Global.JALVIROBlueColor;



            return sfChart1;
        }
    }
}
