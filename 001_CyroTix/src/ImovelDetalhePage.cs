/*
 * Builds a read-only details screen for one property listing and fills it from a web call. The
 * constructor lays out a header carousel with media and share icons, an action-button row and
 * captioned rows. It covers them with a loading overlay and then starts GetImovelDetalhes without
 * awaiting it. That method awaits a login check and GetImovelDetalhe, which leaves the listing in
 * the shared Global.thisImovel. It then copies fields into labels, hides blank optional rows,
 * enables buttons and binds the carousel and both lists. Every tap handler reads Global.thisImovel
 * when it runs, so it uses whatever that shared object holds at that moment.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;

using System.Resources;

using Xamarin.Forms;
using FFImageLoading.Forms;
using RelativeLayout = Xamarin.Forms.RelativeLayout;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.MediaManager.Abstractions;
using Plugin.MediaManager;

namespace CyroTix
{
    public class ImovelDetalhePage : ContentPage
    {
        private GlobalSideMenuLayout _layout;
        private String foto;
        private Label title;
        private Label subtitle;
        private Label referencia;
        private Label estado;
        private Label objectivo;
        private Label estadonegocio;
        private Label preco;
        private Label local;
        private Label empreendimento;
        private Label construcaoAno;
        private Label condominioPreco;
        private Label condominioTipo;
        private Label areautil;
        private Label areabruta;
        private Label areaterreno;
        private Label areaprivada;
        private Label concelho;
        private Label distrito;
        private Label freguesia;
        private Label morada;
        private Label energiaLabel;
        private Label descricao;
        private Label dadosprop;
        private Label obs;
        private Label textoPub;
        private Image backgroundHeader;
        private CarouselView carousel;
        /// <summary>
        /// One WebCalls instance per page, used only by GetImovelDetalhes to fetch this listing.
        /// </summary>
        private WebCalls webcalls = new WebCalls();

        private StackLayout caracteristicasLayout;
        /// <summary>
        /// These three layouts each wrap one captioned row together with its separator, so setting
        /// IsVisible on the wrapper hides both at once when the matching field comes back blank.
        /// </summary>
        private StackLayout constLayout;
        private StackLayout condoPrelayout;
        private StackLayout condoTipolayout;

        /// <summary>
        /// Both lists use AngariadorImovelRow as the row view; proprietarios receives a single
        /// entry built from the listing's owner fields rather than a collection.
        /// </summary>
        private ListView angariadores;
        private ListView proprietarios;

        private Image mediaButton;
        private Image shareButton;
        private Button VRButton;
        private Button accoesButton;
        private Button geoButton;

        /// <summary>
        /// Overlay shown while the listing loads; GetImovelDetalhes hides it again.
        /// </summary>
        private StackLayout loadingLayout;
        /// <summary>
        /// The constructor assigns a new indicator to this field and places that one in
        /// loadingLayout, so the running or stopped state always refers to the indicator on screen.
        /// </summary>
        private ActivityIndicator loading = new ActivityIndicator();

        /// <summary>
        /// idimovel identifies the listing for every call and pushed page; podeeditar is compared
        /// only against "1", so null or any other string means no editing on the actions page.
        /// </summary>
        public ImovelDetalhePage(String idimovel, String podeeditar)
        {
            // Sets the shared action context to this listing before any button can be used,
            // clearing the entity id so only the listing id is set.
            Global.accaoEntidade = "";
            Global.accaoImovel = idimovel;

            // An empty title here replaces the default back-button text, which would otherwise be
            // this page's title, on pages pushed from here.
            NavigationPage.SetBackButtonTitle(this, "");
            this.BackgroundColor = Color.White;
            this.Title = AppResources.DetalhesImovel;

            backgroundHeader = new Image
            {
                Source = foto,
                Aspect = Aspect.AspectFill,
                Opacity = .8,
                IsOpaque = true
            };

            Image shade = new Image
            {
                Source = "shade_foto_imo.png",
                Aspect = Aspect.AspectFill,
                IsOpaque = true
            };

            // Fixed 300-unit header; its children are positioned by the constraints added further
            // down, not by stacking.
            RelativeLayout headerLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 300
            };

            // Camera icon that opens the listing's media page; it is usable at once because it
            // needs only idimovel, not the loaded data.
            mediaButton          = new Image { Source = "camera.png", HeightRequest = 40, WidthRequest = 40 };
            TapGestureRecognizer mediaButton_Tapped = new TapGestureRecognizer();
            mediaButton_Tapped.Tapped += (s, e) => {

                // PushAsync is not awaited, so the handler returns before the navigation finishes.
                Navigation.PushAsync(new MediaImovelProspeccaoPage(idimovel, false));

            };
            mediaButton.GestureRecognizers.Add(mediaButton_Tapped);

            StackLayout toolbarLayout = new StackLayout();
            toolbarLayout.HorizontalOptions = LayoutOptions.End;
            toolbarLayout.Orientation       = StackOrientation.Horizontal;
            toolbarLayout.Children.Add(mediaButton);

            // Starts hidden and disabled; GetImovelDetalhes shows it only when UrlShare is
            // non-blank.
            shareButton = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
                Source = "shareButton.png",
                IsEnabled = false,
                IsVisible = false,
            };
            // The share handler reads Global.thisImovel when tapped, not when built; the button is
            // shown only once this listing has loaded with a share link.
            shareButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {

                    // The share title uses the same "Tipo Tipologia" text as the title label, for
                    // example "Apartamento T2"; the body text is left empty and the link carries
                    // the content.
                    var message = Global.thisImovel.Tipo + " " + Global.thisImovel.Tipologia;
                    var bodytext = "";

                    var weburl = Global.thisImovel.UrlShare;

                    await CrossShare.Current.Share(new ShareMessage
                    {
                        Text= bodytext,
                        Title = message,
                        Url = weburl
                    });

                })
            });

            StackLayout shareLayout = new StackLayout();
            shareLayout.HorizontalOptions = LayoutOptions.End;
            shareLayout.Orientation = StackOrientation.Horizontal;
            shareLayout.Children.Add(shareButton);

            // Header carousel; ItemsSource stays empty until the listing loads, and the template
            // is assigned again at that point.
            carousel = new CarouselView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 200,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(() => CarouselTemplate())
            };

            // The carousel fills the whole header; the camera toolbar sits 60 units from the right
            // edge and 10 from the top, in a 45x45 box.
            headerLayout.Children.Add(carousel, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            headerLayout.Children.Add(toolbarLayout, Constraint.RelativeToParent((parent) => { return parent.Width - 60; }), Constraint.Constant(10), Constraint.Constant(45), Constraint.Constant(45));
            // The share icon is placed 60 units in from the right and bottom edges: with a 400x300
            // header its 45x45 box starts at (340, 240).
            headerLayout.Children.Add(shareLayout, Constraint.RelativeToParent((parent) => { return parent.Width - 60; }), Constraint.RelativeToParent((parent) => { return parent.Height - 60; }), Constraint.Constant(45), Constraint.Constant(45));

            // Starts silver and disabled; it turns blue and becomes clickable only if the listing
            // has a UrlVR.
            VRButton = new Button
            {
                IsEnabled = false,
                BackgroundColor = Global.JALVIROSilverColor,
                Text = "360º VR",
                Image = "icon_VR.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };
            
            // The actions button is enabled from the start because it relies only on the
            // constructor arguments and the shared action context set above.
            Button agendarButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = "Agenda_White.png",
                BackgroundColor = Global.JALVIROGreenColor,
                Text = AppResources.Accoes,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                HeightRequest = 60,
            };

            agendarButton.Clicked += (object sender, EventArgs e) =>
            {
                // Converts the string flag to a bool: "1" gives true and everything else gives
                // false.
                bool podeEditar = false;
                if(podeeditar == "1")
                {
                    podeEditar = true;
                }
                
                Navigation.PushAsync(new AccaoComercialListPage(podeEditar));

            };


            // Two buttons sharing the row equally, each 60 units high.
            StackLayout buttonsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 10,
                Spacing = 10,
                Children =
                {
                    VRButton,
                    agendarButton,
                }
            };

            // Title and subtitle start empty; GetImovelDetalhes fills them with "Tipo Tipologia"
            // and "Concelho, Freguesia".
            title = new Label
            {
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
            };

            subtitle = new Label
            {
                FontSize = 16,
                TextColor = Color.Gray
            };

            StackLayout titleLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            titleLayout.Children.Add(new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10, 15), Children = { title, subtitle } });

            // Price and goal start with their resource captions and are shown as "price / goal"
            // once the load replaces both texts.
            preco = new Label { Text = AppResources.Preco, FontSize = 16, FontAttributes = FontAttributes.Bold };
            objectivo = new Label { Text = AppResources.Objectivo, FontSize = 16, TextColor = Color.Gray };
            StackLayout priceLayout = new StackLayout
            {
                Padding = new Thickness(10, 15),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    preco,
                    new Label {Text = "/"},
                    objectivo
                }
            };

            // Description text, left empty until the listing loads.
            descricao = new Label { Text="", FontSize = 14, TextColor = Color.Gray };
            StackLayout descriptionLayout = new StackLayout { Padding = new Thickness(10, 15), Children = { new Label { Text= AppResources.Descricao, FontAttributes = FontAttributes.Bold, FontSize = 14 }, descricao} };

            // These value labels start with their caption text as a placeholder; the text stays in
            // place if the web call fails.
            referencia = new Label { Text = AppResources.Ref, FontSize = 14, TextColor = Color.Gray };
            estado = new Label { Text = AppResources.Estado, FontSize = 14, TextColor = Color.Gray };
            estadonegocio = new Label { Text = AppResources.EstadoNegocio, FontSize = 14, TextColor = Color.Gray };
            local = new Label { Text = AppResources.Local, FontSize = 14, TextColor = Color.Gray };
            empreendimento = new Label { Text = AppResources.Empreendimento, FontSize = 14, TextColor = Color.Gray };
            construcaoAno = new Label { Text = AppResources.ConstrucaoAno, FontSize = 14, TextColor = Color.Gray };

            // Hidden after load when ConstrucaoAno is blank; otherwise its label is set to that
            // year.
            constLayout = new StackLayout
            {
                Padding = 0,
                Children =
                {
                    CreateRow(AppResources.ConstrucaoAno, construcaoAno),
                    new MyLineSeparator()
                }
            };

            condominioPreco = new Label { Text = AppResources.CondominioPreco, FontSize = 14, TextColor = Color.Gray };

            // Hidden after load when CondominioPreco is blank.
            condoPrelayout = new StackLayout
            {
                Padding = 0,
                Children =
                {
                    CreateRow(AppResources.CondominioPreco, condominioPreco),
                    new MyLineSeparator()
                }
            };

            condominioTipo = new Label { Text = AppResources.CondominioTipo, FontSize = 14, TextColor = Color.Gray };

            // Hidden after load when CondominioTipo is blank.
            condoTipolayout = new StackLayout
            {
                Padding = 0,
                Children =
                {
                    CreateRow(AppResources.CondominioTipo, condominioTipo),
                    new MyLineSeparator()
                }
            };

            areautil = new Label { Text = AppResources.AreaUtil, FontSize = 14, TextColor = Color.Gray };
            areabruta = new Label { Text = AppResources.AreaBruta, FontSize = 14, TextColor = Color.Gray };
            areaterreno = new Label { Text = AppResources.AreaTerreno, FontSize = 14, TextColor = Color.Gray };
            areaprivada = new Label { Text = AppResources.AreaBrutaPrivada, FontSize = 14 };

            // Location values start empty and are filled from the listing's district,
            // municipality, parish and address.
            distrito = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
            concelho = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
            freguesia = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
            morada = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
            // Map button, disabled until the load succeeds because its handler needs the listing's
            // coordinates.
            geoButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Image = "icon_location.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                WidthRequest = 50,
                HeightRequest = 50,
                IsEnabled = false
            };
            obs = new Label { VerticalOptions = LayoutOptions.FillAndExpand, FontSize = 14, TextColor = Color.Gray };

            textoPub = new Label
            {
                HeightRequest = 150,
                FontSize = 14,
                TextColor = Color.Gray,
            };

            energiaLabel = new Label { Text="", FontSize = 14, TextColor = Color.Gray };

            // The characteristics row starts disabled so its tap cannot open a page before
            // Global.thisImovel holds this listing.
            caracteristicasLayout = new StackLayout
            {
                IsEnabled = false,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 10),
                Children =
                {
                    new Label { Text = AppResources.Caracteristicas, TextColor = Color.Silver, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalTextAlignment = TextAlignment.Center },
                    new Image
                    {
                        Source = "Opcoes.png",
                        WidthRequest = 30,
                        HeightRequest = 30,
                        HorizontalOptions = LayoutOptions.End
                    }
                },
            };
            // Sets AcedeFicha to "0" on the shared listing before opening the characteristics
            // page; enabled only once this listing has loaded.
            caracteristicasLayout.GestureRecognizers.Add(new TapGestureRecognizer(obj => {
                Global.thisImovel.AcedeFicha = "0";
                Navigation.PushAsync(new CaracteristicasImovelProspeccaoPage(idimovel, false));
            }));

            Frame caracteristicasFrame = new Frame
            {
                Padding = 0,
                Margin = 2,
                CornerRadius = 2,
                HasShadow = false,
                OutlineColor = Global.lineSeparatorColor,
                Content = caracteristicasLayout
            };

            // Fixed 150-unit height with 70-unit rows, so about two agents fit before the list
            // scrolls on its own.
            angariadores = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 70,
                ItemTemplate = new DataTemplate(() => new AngariadorImovelRow()),
                HeightRequest = 150,
                SeparatorColor = Color.Silver
            };

            // Same sizing as the agents list; it shows the single owner entry and is hidden when
            // the owner name is blank.
            proprietarios = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 70,
                ItemTemplate = new DataTemplate(() => new AngariadorImovelRow()),
                HeightRequest = 150,
                SeparatorColor = Color.Silver
            };

            StackLayout stackLayout = new StackLayout
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    obs
                }
            };

            StackLayout textpubStack = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    textoPub
                }
            };

            // Top-to-bottom order of the body: buttons, title, price, description, general rows,
            // then the area, location, characteristics, agents and owners sections.
            StackLayout conteudoStackLayout = new StackLayout
            {
                Padding = new Thickness(5, 10),
                Spacing = 15,
                Children =
                {
                    buttonsLayout,
                    titleLayout,
                    priceLayout,
                    descriptionLayout,
                    CreateRow(AppResources.Referencia, referencia),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Estado, estado),
                    new MyLineSeparator(),
                    CreateRow(AppResources.EstadoNegocio, estadonegocio),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Empreendimento, empreendimento),
                    new MyLineSeparator(),
                    CreateRow(AppResources.ClasseEnergetica, energiaLabel),
                    new MyLineSeparator(),
                    constLayout,
                    condoPrelayout,
                    condoTipolayout,
                    new StackLayout {
                        Padding = new Thickness(10,15),
                        Children = { new Label {Text=AppResources.Area, FontAttributes = FontAttributes.Bold, FontSize = 20 } }
                    },
                    CreateRow(AppResources.AreaUtil, areautil),
                    new MyLineSeparator(), CreateRow(AppResources.AreaBruta, areabruta),
                    new MyLineSeparator(), CreateRow(AppResources.AreaTerreno, areaterreno),
                    new MyLineSeparator(), CreateRow(AppResources.AreaBrutaPrivada, areaprivada),
                    new MyLineSeparator(),
                    new StackLayout {
                        Padding = new Thickness(10,15),
                        Orientation = StackOrientation.Horizontal,
                        Children = { new Label {
                            // The location heading expands to push the map button to the right end
                            // of the same row.
                            Text=AppResources.Localizacao,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 20,
                            HorizontalOptions = LayoutOptions.StartAndExpand
                            },
                            geoButton
                        }
                    },
                    CreateRow(AppResources.Distrito, distrito),
                    new MyLineSeparator(), CreateRow(AppResources.Concelho, concelho),
                    new MyLineSeparator(), CreateRow(AppResources.Freguesia, freguesia),
                    new MyLineSeparator(), CreateRow(AppResources.Morada, morada),
                    new MyLineSeparator(),
                    new StackLayout {
                        Padding = new Thickness(10, 15),
                        Children = {new Label {Text=AppResources.Caracteristicas, FontAttributes = FontAttributes.Bold, FontSize = 20 }}
                    },
                    caracteristicasLayout,
                    new MyLineSeparator(),
                    new StackLayout { Padding = new Thickness(10, 15), Children = { new Label { Text = AppResources.Angariadores, FontAttributes = FontAttributes.Bold, FontSize = 20 } } },
                    angariadores,
                    new MyLineSeparator(),
                    new StackLayout { Padding = new Thickness(10, 15), Children = { new Label { Text = AppResources.Proprietarios, FontAttributes = FontAttributes.Bold, FontSize = 20 } } },
                    proprietarios
                }
            };
            

            // The header and body are stacked and wrapped in a ScrollView, so the whole page
            // scrolls as one piece, carousel included.
            StackLayout mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Children =
                {
                    headerLayout,
                    conteudoStackLayout
                }
            };

            ScrollView scroll = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = mainLayout };

            StackLayout scrollLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    scroll
                }
            };

            // Alpha 0 makes the overlay's background fully transparent, so only the indicator is
            // visible over the content.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };

            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
            loadingLayout.Children.Add(loading);

            RelativeLayout relativeLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            relativeLayout.Children.Add(scrollLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            // Added after the scroll layout, so it is drawn on top of it at the same full-size
            // bounds.
            relativeLayout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            this.Content = relativeLayout;

            // The overlay is shown before the load starts; GetImovelDetalhes is async void, so the
            // constructor returns at its first await while the data is still loading.
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            GetImovelDetalhes(idimovel);

            // The VR and map handlers read Global.thisImovel when clicked, so both buttons stay
            // disabled until this listing has loaded.
            VRButton.Clicked += (object sender, EventArgs e) =>
            {
                Navigation.PushAsync(new VRWebPage(Global.thisImovel.UrlVR));

            };

            geoButton.Clicked += (object sender, EventArgs e) =>
            {
                // Passes the listing's coordinates, name and address to the map page, read from
                // the shared listing when clicked.
                Navigation.PushAsync(new ShowLocationMapPage(Global.thisImovel.Latitude, Global.thisImovel.Longitude, Global.thisImovel.Nome, Global.thisImovel.Morada));

            };
        }

        /// <summary>
        /// Only calls the base; the listing is not fetched again when the page reappears after a
        /// pushed page is popped.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Awaits the login check and then the fetch with flag "0". On true it fills every view
        /// from Global.thisImovel. On false it skips straight to removing the overlay, leaving
        /// placeholder captions and disabled buttons.
        /// </summary>
        public async void GetImovelDetalhes(String id)
        {
            await Global.CheckLogged();

            if (await this.webcalls.GetImovelDetalhe(id, "0"))
            {
                // This listing's data is present from here on, so the map button and the
                // characteristics row are enabled here.
                title.Text = Global.thisImovel.Tipo + " " + Global.thisImovel.Tipologia;
                geoButton.IsEnabled = true;
                caracteristicasLayout.IsEnabled = true;
                subtitle.Text = Global.thisImovel.Concelho + ", " + Global.thisImovel.Freguesia;
                referencia.Text = Global.thisImovel.Ref;
                estado.Text = Global.thisImovel.Estado;
                objectivo.Text = Global.thisImovel.Objectivo;
                estadonegocio.Text = Global.thisImovel.EstadoNegocio;
                preco.Text = Global.thisImovel.Preco;
                local.Text = Global.thisImovel.Local;
                empreendimento.Text = Global.thisImovel.Empreendimento;
                areautil.Text = Global.thisImovel.AreaUtil;
                areabruta.Text = Global.thisImovel.AreaBruta;
                areaprivada.Text = Global.thisImovel.AreaPrivada;
                areaterreno.Text = Global.thisImovel.AreaTerreno;
                obs.Text = Global.thisImovel.Obs;
                descricao.Text = Global.thisImovel.Descricao;
                // Address line, break, then postcode and locality: Morada "Rua A", CP "1000-001"
                // and Localidade "Vila" give "Rua A \r\n1000-001 Vila".
                morada.Text = Global.thisImovel.Morada + " \r\n" + Global.thisImovel.CP + " " + Global.thisImovel.Localidade;

                energiaLabel.Text = Global.thisImovel.ClasseEnergia;

                // A blank construction year hides its row; no path sets it visible again, which
                // holds because the page loads only once.
                if (String.IsNullOrWhiteSpace(Global.thisImovel.ConstrucaoAno))
                {
                    constLayout.IsVisible = false;
                }
                else
                {
                    construcaoAno.Text = Global.thisImovel.ConstrucaoAno;
                }

                if (String.IsNullOrWhiteSpace(Global.thisImovel.CondominioPreco))
                {
                    condoPrelayout.IsVisible = false;
                }
                else
                {
                    condominioPreco.Text = Global.thisImovel.CondominioPreco;
                }

                if (String.IsNullOrWhiteSpace(Global.thisImovel.CondominioTipo))
                {
                    condoTipolayout.IsVisible = false;
                }
                else
                {
                    condominioTipo.Text = Global.thisImovel.CondominioTipo;
                }

                distrito.Text = Global.thisImovel.Distrito;
                concelho.Text = Global.thisImovel.Concelho;
                freguesia.Text = Global.thisImovel.Freguesia;
                // Uses the first image's icon URL for the header image; an empty image list leaves
                // the source unchanged.
                if (Global.thisImovel.imagens.Count > 0)
                {
                    backgroundHeader.Source = Global.thisImovel.imagens[0].UrlIco;
                }

                // VR is offered only when the listing has a non-blank VR URL.
                if (!String.IsNullOrWhiteSpace(Global.thisImovel.UrlVR))
                {
                    VRButton.IsEnabled = true;
                    VRButton.BackgroundColor = Global.JALVIROBlueColor;
                }

                // Sharing is offered only when there is a share link to send.
                if (!String.IsNullOrWhiteSpace(Global.thisImovel.UrlShare))
                {
                    shareButton.IsEnabled = true;
                    shareButton.IsVisible = true;
                }

                // Copies the listing's images into a new list for the carousel; each item's Url is
                // bound by CarouselTemplate.
                List<MediaImovel> images = new List<MediaImovel>();

                foreach (MediaImovel m in Global.thisImovel.imagens)
                {
                    images.Add(m);
                }

                carousel.ItemsSource = images;
                // Reassigns the template after ItemsSource is set, so cells are built with the
                // same CarouselTemplate layout.
                carousel.ItemTemplate = new DataTemplate(() => CarouselTemplate());

                List<Angariador> angariadoreslist = new List<Angariador>();

                // Sets CanEmail and CanCall on each agent from whether Email and Telef are
                // non-blank; whitespace-only values count as missing.
                foreach (Angariador a in Global.thisImovel.angariadores)
                {
                    if (!String.IsNullOrWhiteSpace(a.Email))
                    {
                        a.CanEmail = true;
                    }
                    else{
                        a.CanEmail = false;
                    }

                    if (!String.IsNullOrWhiteSpace(a.Telef))
                    {
                        a.CanCall = true;
                    }
                    else
                    {
                        a.CanCall = false;
                    }

                    angariadoreslist.Add(a);
                }

                angariadores.ItemsSource = angariadoreslist;

                /* PROPRIETARIOS */
                List<Angariador> proplist = new List<Angariador>();
                // Builds one owner entry from the listing's owner id, name, email, phone and
                // photo, so the owners list always holds exactly one item.
                Angariador prop = new Angariador(Global.thisImovel.DadosPropId, Global.thisImovel.DadosProp, Global.thisImovel.PropEmail, Global.thisImovel.PropTelef, Global.thisImovel.PropFoto);

                if (!String.IsNullOrWhiteSpace(prop.Email))
                {
                    prop.CanEmail = true;
                }
                else
                {
                    prop.CanEmail = false;
                }

                if (!String.IsNullOrWhiteSpace(prop.Telef))
                {
                    prop.CanCall = true;
                }
                else
                {
                    prop.CanCall = false;
                }

                proplist.Add(prop);

                proprietarios.ItemsSource = proplist;

                // A blank owner name hides the owners list, even though the one entry has already
                // been bound.
                if (String.IsNullOrWhiteSpace(Global.thisImovel.DadosProp))
                {
                    proprietarios.IsVisible = false;
                }

            }

            // Runs whether the web call returned true or false, so the overlay is removed in both
            // cases.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        /// <summary>
        /// Builds one carousel cell: a cached image scaled down to 800 units wide, with a
        /// placeholder source that the binding below replaces.
        /// </summary>
        public StackLayout CarouselTemplate()
        {
            CachedImage cachedImage = new CachedImage
            {
                Source        = "Background.png",
                Aspect        = Aspect.AspectFill,
                DownsampleWidth = 800,
                Opacity       = .8,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsOpaque      = true
            };
            // Binds the image source to the current carousel item's Url property, replacing the
            // placeholder set above.
            cachedImage.SetBinding(CachedImage.SourceProperty, "Url");

            StackLayout cellLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 0),
                Children = { cachedImage }
            };

            return cellLayout;
        }

        /// <summary>
        /// Returns a vertical stack with a small silver caption above the value view. It also
        /// changes the passed view's HorizontalOptions so the value fills the row width.
        /// </summary>
        StackLayout CreateRow(String nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            StackLayout sl = new StackLayout { Padding = 10, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center }, view } };

            return sl;

        }
    }
}
