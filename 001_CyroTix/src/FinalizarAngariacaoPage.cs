/*
 * Builds the screen that finishes registering a property (angariação). It shows the property and
 * owner names, takes a reference typed by hand or generated by the server, and sends it with the
 * property id. The constructor builds the form and a loading overlay stacked in one
 * RelativeLayout. OnAppearing and the switch both call GetNewRef, which reads a reference and a
 * permission flag through WebCalls and Global and sets the switch and entry from them. The
 * Finalizar button checks the reference, shows the overlay and calls FinalizarAngariacao. Each
 * async path hides the overlay again when it ends.
 */
using Acr.UserDialogs;
using Plugin.Geolocator;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix
{
    public class FinalizarAngariacaoPage : ContentPage
    {
        private StackLayout loadingLayout;
        /// <summary>
        /// Property id. It is sent with the finished registration and passed to the page that lists
        /// angariadores.
        /// </summary>
        private string idimovel;
        private string nomeimovel;
        private string referencia;

        private Button guardarButton;
        private ListView listView;
        private Entry referEntry;
        private Entry pontosAngariacao;
        private Label descricaoImovel;
        private Label descricaoProprietario;
        private Switch refSwitch;
        private WebCalls webcalls;

        private ActivityIndicator loading = new ActivityIndicator();
        /// <summary>
        /// Builds the whole view tree up front. id, nome, refer and propnome go straight into
        /// fields and labels with no checks. refer becomes the entry's starting text, but
        /// OnAppearing calls GetNewRef, which replaces it.
        /// </summary>
        public FinalizarAngariacaoPage(string id,string nome, string refer, string propnome )
        {
            Title = AppResources.Angariar;
            Global.backToRoot = false;
            this.idimovel = id;
            this.nomeimovel = nome;
            this.referencia = refer;
            this.webcalls = new WebCalls();
            this.idimovel = id;
            // Global fields are cleared for each new page; backToRoot is set to false just above
            // and only FinalizarAngariacao sets it back to true.
            Global.ResetFields();

            this.BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");

            refSwitch = new Switch();
            // The handler uses referEntry, which is assigned further down. That is safe because
            // Toggled only fires after construction. Turning the switch on locks the entry and
            // asks the server for a reference; turning it off unlocks and clears the entry.
            refSwitch.Toggled += (sender, e) =>
            {
                if (refSwitch.IsToggled)
                {
                    referEntry.IsEnabled = false;
                    // GetNewRef sets IsToggled itself. Setting it to a different value raises
                    // Toggled again and runs this handler once more.
                    GetNewRef();
                }
                else
                {
                    referEntry.IsEnabled = true;
                    referEntry.Text = "";
                }
            };

            refSwitch.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));

            referEntry = new Entry { Placeholder = AppResources.Inserir, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor,Text = referencia };

            var refStack = new StackLayout();
            refStack.Children.Add(new Label { Text = AppResources.Referencia, FontSize = 11, TextColor = Color.Silver });
            refStack.Children.Add(CreateRow(AppResources.ReferenciaAutomatica, refSwitch));
            refStack.Children.Add(referEntry);

            descricaoImovel = new Label { Text = nomeimovel, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = 18 };
            var descStack = new StackLayout();
            descStack.Children.Add(new Label { Text = AppResources.Descricao, FontSize = 11, TextColor = Color.Silver });
            descStack.Children.Add(descricaoImovel);

            descricaoProprietario = new Label { Text = propnome, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = 18 };
            var descPropStack = new StackLayout();
            descPropStack.Children.Add(new Label { Text = AppResources.Proprietario, FontSize = 11, TextColor = Color.Silver });
            descPropStack.Children.Add( descricaoProprietario );


            // Starts at "0" and uses the telephone keyboard so digits are easy to enter.
            pontosAngariacao = new Entry { Text = "0", HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor,Keyboard = Keyboard.Telephone };
            var pontAngStack = new StackLayout();
            pontAngStack.Children.Add(new Label { Text = AppResources.PontosAngariacao, FontSize = 11, TextColor = Color.Silver });
            pontAngStack.Children.Add(pontosAngariacao);


            // Adicionar angariadores

            var actions = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5,10),
                Children =
                {
                    new Label{Text = AppResources.Angariadores,TextColor = Color.Silver,HorizontalOptions = LayoutOptions.StartAndExpand,VerticalTextAlignment = TextAlignment.Center},
                    new Image { Source = "Opcoes.png", WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.End }
                }
            };

            // Tapping anywhere on the Angariadores row opens the list of angariadores for this
            // property id. The returned Task is not awaited.
            actions.GestureRecognizers.Add(new TapGestureRecognizer((obj) => {
                Navigation.PushAsync(new ListAngariadoresPage(idimovel));
            }));

            var btn = new Frame
            {
                Padding = 0,
                Margin = 2,
                CornerRadius = 2,

                HasShadow = false,
                OutlineColor = Global.lineSeparatorColor,
                Content = actions
            };

            // Upper block with read-only details and the reference controls. The points entry and
            // the angariadores row follow below a separator.
            var stackScroll = new StackLayout()
            {
                Spacing = 20,
                Padding = new Thickness(10, 30,10,10),
                Children =
                {
                    descStack,
                    new MyLineSeparator(),
                    descPropStack,
                    new MyLineSeparator(),
                    refStack
                }
            };

            var layout = new StackLayout() {
                Spacing = 20,
                Padding = new Thickness(10, 10, 10, 10),
                Children =
                {
                    pontAngStack,
                    new MyLineSeparator(),
                   btn
                }
            };

            // Guardar 
            guardarButton = new Button { Text = AppResources.Finalizar, FontAttributes = FontAttributes.Bold, TextColor = Color.White, BackgroundColor = Global.JALVIROBlueColor, FontSize = 18, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 70 };

            // The reference is the only required field. Null, empty or whitespace-only text shows
            // the missing-fields alert and sends nothing. Otherwise the overlay goes up before the
            // request so the form is covered while it runs.
            guardarButton.Clicked += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(referEntry.Text))
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    FinalizarAngariacao();
                }
                else
                {
                    DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");
                }
                
            };
          
            // EndAndExpand on the footer keeps the Finalizar button at the bottom, outside the
            // ScrollView, so it stays visible while the form scrolls.
            var footerStack = new StackLayout() { HeightRequest = 70, VerticalOptions = LayoutOptions.EndAndExpand, Padding = 10, Children = { guardarButton } };

            var pontuacaoAngariacaoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Children = { stackScroll, new MyLineSeparator(), layout }
            };
            var mainStack = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = pontuacaoAngariacaoLayout
            };

            var final = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                   mainStack,
                   footerStack
                }
            };

            // The overlay's alpha is 0, so it is see-through but still covers the form while
            // visible, holding only the spinner.
            loadingLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0)
            };

            // Replaces the ActivityIndicator made in the field initializer. This is the instance
            // placed in the overlay, and all later IsRunning changes act on it.
            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);

            var displayLoadingLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Both children are pinned at (0,0) with the parent's width and height. The overlay is
            // added second, so it is drawn above the form.
            displayLoadingLayout.Children.Add(final, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            displayLoadingLayout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            Content = displayLoadingLayout;

        }

        /// <summary>
        /// This runs whenever the page becomes visible, including after coming back from the
        /// angariadores list. Each time it clears the overlay and asks the server again for the
        /// reference and permission.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
          
            GetNewRef();

        }

        /// <summary>
        /// Only passes the size on to the base class and adds no layout logic of its own.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

        }

        /// <summary>
        /// Builds a row with a label on the left and the given view pushed to the right. The passed
        /// view's HorizontalOptions is changed in place.
        /// </summary>
        private StackLayout CreateRow(string nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.EndAndExpand;

            var stack = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            stack.Children.Add(new Label { Text = nome, FontSize = 12, HorizontalOptions = LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Center });
            stack.Children.Add(view);
            return stack;
        }

        /// <summary>
        /// async void: the click handler returns before the server replies, with the overlay
        /// shown until this ends. A false result from setAngariacao is reported as a connection
        /// error.
        /// </summary>
        public async void FinalizarAngariacao()
        {
            // The server gets "1" when the automatic reference switch is on and "0" otherwise,
            // together with whatever text is in the entry.
            string autoRef = "0";

            if (refSwitch.IsToggled)
                autoRef = "1";


            if(await webcalls.setAngariacao(idimovel,autoRef,referEntry.Text))
            {
                // The server's answer is read from Global.angariacaoResposta after the call. "0"
                // is a failure, "1" offers to open the contract, and any other value is a plain
                // success.
                if (Global.angariacaoResposta != "0")
                {
                    if (Global.angariacaoResposta == "1")
                    {
                        // The answer is a yes/no question. Yes sets backToRoot, returns to the
                        // root page and opens the external contracts site in the browser, with the
                        // company id, login hash and property id as query string values.
                        if (await DisplayAlert(AppResources.Sucesso, AppResources.CorpoInfoParaContractoAlerta, AppResources.RespostaPositiva, AppResources.RespostaNegativa))
                        {
                            Global.backToRoot = true;
                            await Navigation.PopToRootAsync(true);
                            Device.OpenUri(new Uri("https://services.contracts.example/contratos/Default.aspx?idEmpresa=" + WebCalls.IdEmpresa + "&hashLogin=" + WebCalls.Hash + "&idImovel=" + idimovel));
                        }
                        else
                        {
                            await Navigation.PopToRootAsync(true);
                        }
                    }  
                    else
                    {
                        await DisplayAlert(AppResources.Sucesso, AppResources.Sucesso, "Ok");

                        // For a plain success the page only pops itself, instead of going back to
                        // the root.
                        Navigation.PopAsync(true);
                    }


                }
                else
                {
                    DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroAngariacaoAlerta, "Ok");
                }

            }
            else
            {
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");
            }
            // This runs after every branch, so the overlay and spinner are cleared whether the
            // call worked or not.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        /// <summary>
        /// async void, called from OnAppearing and the switch handler without waiting for it. After
        /// a good call, Global.autoAuth decides the mode. "1" turns the switch on and fills the
        /// locked entry with Global.refAuto. Any other value turns the switch off, disables it and
        /// leaves the entry open and empty.
        /// </summary>
        public async void GetNewRef()
        {
            if (await webcalls.GetImovelRef())
            {
                if(Global.autoAuth == "1")
                {
                    refSwitch.IsEnabled = true;
                    referEntry.IsEnabled = false;
                    refSwitch.IsToggled = true;
                    referEntry.Text = Global.refAuto;
                }
                else
                {
                    refSwitch.IsEnabled = false;
                    referEntry.IsEnabled = true;
                    refSwitch.IsToggled = false;
                    referEntry.Text = "";
                }
            }
            else
            {
                // When the request fails, the alert is shown and the switch and entry keep their
                // current state.
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoProibidoRefAutomaticaAlerta, "Ok");
            }

            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }
    }
}
