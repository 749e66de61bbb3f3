/*
 * Shows the sign-in screen, restores a saved session, and on a new sign-in downloads the reference
 * lists into the local database before moving on. OnAppearing reads the cached company and vendor
 * rows; if a session is flagged as logged it copies the cached permissions and menus into
 * WebCalls' static fields and replaces the main page. Otherwise the user fills company, user and
 * password, picks a language, and the login button or the password entry's Completed event calls
 * Login. Login authenticates through WebCalls, then awaits CarregarListas, and only after every
 * list has loaded does it save the company and vendor caches and open the main page. A full-screen
 * overlay with a spinner and a status label stays up while this runs.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using XLabs.Cryptography;


namespace CyroTix
{
    /// <summary>
    /// Builds its whole visual tree in code in the constructor and keeps the input controls in
    /// fields so the event handlers and the async login flow can read and relabel them later.
    /// </summary>
    public class LoginPage : ContentPage
    {
        /// <summary>
        /// Spinner inside the loading overlay; the login flow starts and stops it together with the
        /// overlay's visibility.
        /// </summary>
        ActivityIndicator loading;
        StackLayout loadingLayout;
        Label loadingLabel;

        /// <summary>
        /// Company, user and password inputs; all three must be non-blank before a sign-in starts.
        /// </summary>
        Entry empresa, utilizador, password;
        Button login, esqueceu;
        /// <summary>
        /// Instance used for the list downloads in CarregarListas, while authentication goes
        /// through the static WebCalls.Login.
        /// </summary>
        WebCalls webcalls;
        /// <summary>
        /// Set true when CarregarListas starts and false by any list that fails to load; CarregarListas returns it.
        /// </summary>
        bool isItReady;
        /// <summary>
        /// Items are added in the fixed order Portuguese, English, French, Spanish, and index 0 to
        /// 3 is mapped to the codes PT, EN, FR, ES in several places, so that order must not
        /// change.
        /// </summary>
        Picker languagePicker;

        public LoginPage()
        {
            
            loading = new ActivityIndicator();
            // Makes the platform status bar visible through the platform service registered for
            // IStatusBar.
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            webcalls = new WebCalls();

            // Falls back to the device culture only when no culture has been set, so a language
            // chosen earlier in the same run is kept when the page is rebuilt.
            if (AppResources.Culture == null)
            {
                AppResources.Culture = System.Globalization.CultureInfo.CurrentCulture;
            }

            languagePicker = new Picker
            {
                SelectedItem = "Idioma",
                Title = AppResources.Idioma,
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };
            languagePicker.Items.Add("Português");
            languagePicker.Items.Add("English");
            
            languagePicker.Items.Add("Français");
            languagePicker.Items.Add("Español");
            // Index 0 (Portuguese) is the default; any device language other than the four below
            // keeps it, e.g. a German culture leaves the picker on Portuguese.
            languagePicker.SelectedIndex = 0;
            // Matches on the two-letter language part in upper case, so a culture such as fr-FR
            // gives "fr", then "FR", and selects index 2.
            if(AppResources.Culture.TwoLetterISOLanguageName.ToUpperInvariant() == "PT")
            {
                languagePicker.SelectedIndex = 0;
            }
            else if (AppResources.Culture.TwoLetterISOLanguageName.ToUpperInvariant() == "EN")
            {
                languagePicker.SelectedIndex = 1;
            }
            else if(AppResources.Culture.TwoLetterISOLanguageName.ToUpperInvariant() == "FR")
            {
                languagePicker.SelectedIndex = 2;
            }
            else if (AppResources.Culture.TwoLetterISOLanguageName.ToUpperInvariant() == "ES")
            {
                languagePicker.SelectedIndex = 3;
            }

            // Subscribed only after the initial index is set, so preselecting the language does
            // not run the handler and rewrite the culture during construction.
            languagePicker.SelectedIndexChanged += LanguagePicker_SelectedIndexChanged;

            // FromRgba with integer components takes 0 to 255, so the alpha of 40 draws a faint
            // light outline of about 16% opacity; the same outline is used on all four input
            // frames.
            Frame langframe = new Frame
            {
                CornerRadius = 0,
                OutlineColor = Color.FromRgba(240, 240, 240, 40),
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0),
                Content = new StackLayout
                {
                    Padding = new Thickness(5, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Image
                        {
                            Source = "ClientesActionBarTodos.png"
                        },
                        languagePicker
                    }
                }
            };



            empresa = new Entry
            {
                TextColor = Color.White,
                PlaceholderColor = Color.White,
                BackgroundColor = Color.Transparent,
                Placeholder = AppResources.IdEmpresaPlaceholder,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Each entry's Completed handler moves focus to the next field, and the last one
            // submits, giving keyboard order company, user, password.
            empresa.Completed += Empresa_Completed;

            Frame empresaFrame = new Frame
            {
                CornerRadius = 0,
                OutlineColor = Color.FromRgba(240, 240, 240, 40),
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Content = new StackLayout
                {
                    Padding = new Thickness(5, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Image
                        {
                            Source = "Login_icon_empresa.png"
                        },
                        empresa
                    }
                }
            };

            utilizador = new Entry
            {
                TextColor = Color.White,                PlaceholderColor = Color.White,
                BackgroundColor = Color.Transparent,
                Placeholder = AppResources.UtilizadorPlaceholder,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            utilizador.Completed += Utilizador_Completed;

            Frame utilizadorFrame = new Frame
            {
                CornerRadius = 0,
                OutlineColor = Color.FromRgba(240, 240, 240, 40),
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Content = new StackLayout
                {
                    Padding = new Thickness(5, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Image
                        {
                            Source = "Login_icon_username.png"
                        },
                        utilizador
                    }
                }
            };

            password = new Entry
            {
                TextColor = Color.White,
                PlaceholderColor = Color.White,
                BackgroundColor = Color.Transparent,
                Placeholder = AppResources.PasswordPlaceholder,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPassword = true
            };

            password.Completed += Password_Completed;

            Frame passwordFrame = new Frame
            {
                CornerRadius = 0,
                OutlineColor = Color.FromRgba(240, 240, 240, 40),
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Content = new StackLayout
                {
                    Padding = new Thickness(5, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                        new Image
                        {
                            Source = "Login_icon_password.png"
                        },
                        password
                    }
                }
            };

            // The login button's Clicked handler is attached further down, after the loading
            // overlay exists, because that handler shows the overlay.
            login = new Button
            {
                Text = AppResources.Loginbutton,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderRadius = 0
            };

            esqueceu = new Button
            {
                Text = AppResources.EsquecePassButton,
                TextColor = Color.White,
                FontSize = 11,
                BackgroundColor = Color.Transparent,
            };

            // Opens the account recovery page modally and passes whatever company text is typed at
            // that moment, which may be empty.
            esqueceu.Clicked += (s, e) =>
            {
                Navigation.PushModalAsync(new RecuperarContaPage(empresa.Text));
            };

            // Login LoadingLayout

            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(200, 200, 200, 150),
            };

            // This is the spinner actually placed in the overlay; the login flow and
            // CarregarListas toggle this instance.
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLabel = new Label();
            loadingLayout.Children.Add(loading);
            loadingLayout.Children.Add(loadingLabel);

            // Mirrors Password_Completed: it validates the three fields, fixes the culture and
            // Global.language from the picker index, and starts Login without awaiting it.
            login.Clicked += (s, e) =>
            {

                // The overlay is shown before validation and hidden again in the else branch when
                // a field is blank.
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;

                if (!string.IsNullOrWhiteSpace(utilizador.Text) && !string.IsNullOrWhiteSpace(password.Text) && !string.IsNullOrWhiteSpace(empresa.Text))
                {
                    // Culture is taken from the picker index here, so Global.language matches the
                    // visible selection even if the user never changed the picker.
                    if (languagePicker.SelectedIndex == 0)
                    {
                        AppResources.Culture = new System.Globalization.CultureInfo("PT");
                        Global.language = "PT";
                    }
                    else if (languagePicker.SelectedIndex == 1)
                    {
                        AppResources.Culture = new System.Globalization.CultureInfo("EN");
                        Global.language = "EN";
                    }
                    else if (languagePicker.SelectedIndex == 2)
                    {
                        AppResources.Culture = new System.Globalization.CultureInfo("FR");
                        Global.language = "FR";
                    }
                    else if (languagePicker.SelectedIndex == 3)
                    {
                        AppResources.Culture = new System.Globalization.CultureInfo("ES");
                        Global.language = "ES";
                    }

                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    // Login is async and not awaited; it hides the overlay itself when it
                    // finishes, and when list loading fails CarregarListas hides it.
                    Login();
                }
                else
                {
                    loadingLayout.IsVisible = false;
                    loading.IsRunning = false;
                    DisplayAlert(AppResources.TituloFaltaCamposAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");
                }
            };

            Label Version = new Label
            {
                Text = "v.1.4.6",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Silver,
                FontSize = 12,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.Transparent

            };

            StackLayout topFormPart = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 20,
                Children = {
                    new Image
                    {
                        // The logo width follows the screen width, e.g. a screen width of 360
                        // gives 2 * 360 / 3 = 240.
                        Source = "logo.png",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 2 * App.ScreenWidth / 3
                }
                }
            };


            // Stack order sets the on-screen order from the logo down to the label at the bottom;
            // EndAndExpand pushes the form toward the lower part of the screen.
            StackLayout formLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = 0,
                Spacing = 5,
                Children = {
                    topFormPart,
                    empresaFrame,
                    utilizadorFrame,
                    passwordFrame,
                    langframe,
                    login,
                    esqueceu,
                    Version
                }
            };

            #region Opção 1
            // The RelativeLayout holds three children at (0,0) sized to the parent: the background
            // image, then the form, then the loading overlay. Later children draw on top, so the
            // overlay covers the form and blocks it while it is visible. The ScrollView lets the
            // form scroll when the keyboard or a small screen leaves too little height.
            ScrollView view = new ScrollView
            {
                Content = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                {new Image{Source = "image_login.png",
                        Aspect = Aspect.AspectFill,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        WidthRequest = Global.ScreenWidth,
                        HeightRequest = Global.ScreenHeight,
                },
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent=> { return parent.Width; }),
                    Constraint.RelativeToParent(parent=> { return parent.Height;}) },
                {new StackLayout
                    {
                        BackgroundColor = Color.Transparent,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = new Thickness(20, 50, 20, 50),
                        Spacing = 50,
                        Children = {
                            formLayout
                        }
                    },
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent=> { return parent.Width; }),
                    Constraint.RelativeToParent(parent=> { return parent.Height; }) },
                {loadingLayout,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(parent=> { return parent.Width; }),
                    Constraint.RelativeToParent(parent=> { return parent.Height; })},
            }
                }
            };

            // Hidden only after the layout is built, so the page opens with the form usable.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            this.Content = view;


            #endregion
        }

        /// <summary>
        /// Runs each time the page appears. A cached company is prefilled; then either a leftover
        /// vendor cache is cleared or the saved session is restored and the app skips straight to
        /// the main page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            EmpresaCache tmpEmpresa = Global.database.GetEmpresa();
            if (tmpEmpresa != null)
            {
                empresa.Text = tmpEmpresa.Valor;
            }

            // Without a logged session any vendor rows are deleted, so Login can write a fresh one
            // later.
            if (!Global.database.CheckLogged())
            {
                Global.database.DeleteAllVendorCaches();
            }
            else
            {
                // Restores the saved vendor row into Global.ven; every value below is copied from
                // it.
                Global.ven = Global.database.GetVendorCache();

                Global.language = Global.ven.Language;

                // A saved language of null falls back to Portuguese, otherwise the stored code
                // becomes the resource culture.
                if (Global.language != null)
                {
                    AppResources.Culture = new System.Globalization.CultureInfo(Global.language);
                }
                else
                {
                    AppResources.Culture = new System.Globalization.CultureInfo("PT");
                }


                // WebCalls keeps the session hash, company id, permission flags and menu flags in
                // static fields, and these are refilled from the cache here so later calls work
                // without signing in again.
                WebCalls.Hash = Global.ven.Hash;
                WebCalls.IdEmpresa = Global.ven.IdVendor.ToString();
                WebCalls.PermissaoCliente = Global.ven.PermissaoCliente;
                WebCalls.PermissaoProprietario = Global.ven.PermissaoProprietario;
                WebCalls.PermissaoPromotor = Global.ven.PermissaoPromotor;
                WebCalls.PermissaoProspeccao = Global.ven.PermissaoProspeccao;
                WebCalls.PermissaoImovel = Global.ven.PermissaoImovel;
                WebCalls.PermissaoGraficos = Global.ven.PermissaoGrafico;
                WebCalls.PermissaoTotalizadores = Global.ven.PermissaoTotalizador;
                WebCalls.PermissaoLeads = Global.ven.PermissaoLead;

                WebCalls.MenuCli = Global.ven.MenuCli;
                WebCalls.MenuImo = Global.ven.MenuImo;
                WebCalls.MenuProp = Global.ven.MenuProp;
                WebCalls.MenuProm = Global.ven.MenuProm;
                WebCalls.MenuProsp = Global.ven.MenuProsp;
                WebCalls.MenuAgenda = Global.ven.MenuAgenda;
                WebCalls.MenuPedido = Global.ven.MenuPedido;
                WebCalls.MenuLeads = Global.ven.MenuLeads;
                WebCalls.VersaoJALVIRO = Global.ven.VersaoJALVIRO;
                // Replacing MainPage takes the user past the login page entirely.
                Application.Current.MainPage = new ProspeccaoMasterPage();
            }
        }

        /// <summary>
        /// Authenticates, loads the reference lists, persists the session and switches to the main
        /// page. It reads the vendor data from Global.ven and WebCalls.IdEmpresa, so both must be
        /// filled by the time WebCalls.Login returns true.
        /// </summary>
        public async void Login()
        {
            // Trimming or other changes to the typed text are not done here; the three strings are
            // passed as typed.
            bool resultcalls = await WebCalls.Login(empresa.Text, utilizador.Text, password.Text);
            if (resultcalls)
            {
                // CarregarListas runs before the session is saved. On an app version change it drops and
                // recreates all tables, which would wipe a vendor row written earlier. When a list
                // fails to load, the session is not saved and the user can sign in again.
                bool listasOk = await CarregarListas();
                if (!listasOk)
                {
                    DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");
                    return;
                }
                // Saves the company text so OnAppearing can prefill it the next time the page is
                // shown.
                Global.database.AddEmpresa(new EmpresaCache { Valor = empresa.Text });
                // Writes the vendor row that OnAppearing reads back through GetVendorCache; the
                // argument order must match AddVendorCache's parameter list.
                Global.database.AddVendorCache(Global.ven.Nome, Global.ven.NomeAgencia, Global.ven.Hash, WebCalls.IdEmpresa, Global.ven.Foto, Global.ven.NImoveis, Global.ven.PermissaoCliente, Global.ven.PermissaoProprietario, Global.ven.PermissaoPromotor, Global.ven.PermissaoProspeccao, Global.ven.PermissaoImovel, Global.ven.PermissaoGrafico, Global.ven.PermissaoTotalizador, Global.ven.PermissaoLead, Global.ven.MenuImo, Global.ven.MenuCli, Global.ven.MenuProp, Global.ven.MenuProm, Global.ven.MenuProsp, Global.ven.MenuAgenda, Global.ven.MenuPedido, Global.ven.MenuLeads, Global.ven.MenuCombos, Global.ven.Language, Global.ven.VersaoJALVIRO);

                DashboardPage dp = new DashboardPage();
                // Replacing MainPage ends the login screen; the overlay lines that follow still
                // run on this page.
                Application.Current.MainPage = new ProspeccaoMasterPage();
            }
            else
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFalhouLoginAlerta1, "Ok");

            // Reached after a successful sign-in or an authentication failure; the early return on
            // a list failure skips this because CarregarListas has already hidden the overlay.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        /// <summary>
        /// Prepares the local database and fills every empty reference table. Each table is
        /// downloaded only when its count is zero, so a database that is already filled causes no
        /// downloads. A failed download marks the result false but the later lists are still tried,
        /// whereas an exception stops the remaining steps at once. It updates loadingLabel before
        /// each download and hides the overlay at the end whatever the outcome.
        /// </summary>
        public async Task<bool> CarregarListas()
        {
            isItReady = true;
            try
            {
                VersionCache versioncache;
                // When a version row exists and differs from Global.version, all tables are
                // dropped and recreated and the new version is recorded; this empties every list,
                // so all of them are downloaded again below.
                if (Global.database.CountVersion() > 0)
                {
                    if (Global.database.GetVersionCache().Version != Global.version)
                    {
                        Global.database.DropAllTables();
                        Global.database.CreateAllTables();
                        Global.database.DeleteAllVersionCaches();
                        versioncache = new VersionCache();
                        versioncache.Version = Global.version;
                        Global.database.AddVersionCache(versioncache);
                    }
                }
                else
                {
                    // With no version row, this is treated as a first run: the current version is
                    // recorded without dropping tables.
                    Global.database.DeleteAllVersionCaches();
                    versioncache = new VersionCache();
                    versioncache.Version = Global.version;
                    Global.database.AddVersionCache(versioncache);
                    loadingLabel.Text = AppResources.CarregarAccoes;
                }

                // Countries, districts, municipalities and parishes are requested with "0"; the
                // lists after them are requested without arguments.
                if (Global.database.CountPaises() == 0)
                {

                    loadingLabel.Text = AppResources.CarregarPaises;
                    // A false result only flags failure; the loop continues to the next table so
                    // one bad download does not stop the rest.
                    if (!await webcalls.GetPaisesFromWeb("0"))
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountDistritos() == 0)
                {

                    loadingLabel.Text = AppResources.CarregarDistritos;
                    if (!await webcalls.GetDistritosFromWeb("0"))
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountConcelhos() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarConcelhos;
                    if (!await webcalls.GetConcelhosFromWeb("0"))
                    {
                        isItReady = false;
                    }
                }


                if (Global.database.CountFreguesias() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarFreguesias;
                    if (!await webcalls.GetFreguesiasFromWeb("0"))
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountObjectivos() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarObjectivos;
                    if (!await webcalls.GetObjectivos())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountEstados() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarEstados;
                    if (!await webcalls.GetEstados())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountNegocios() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarNegocios;
                    if (!await webcalls.GetEstadoNegocios())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountImovelTipos() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarTipos;
                    if (!await webcalls.GetTipos())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountTipologias() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarTipologias;
                    if (!await webcalls.GetTipologias())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountAccoes() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarAccoes;
                    if (!await webcalls.GetAccoes())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountDivisoes() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarDivisoes;
                    if (!await webcalls.GetDivisoes())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountEmpreendimentos() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarEmpreendimentos;
                    if (!await webcalls.GetEmpreendimentos())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountAngariadores() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarAngariadores;
                    if (!await webcalls.GetAngariadores())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountOrigens() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarOrigens;
                    if (!await webcalls.GetOrigens())
                    {
                        isItReady = false;
                    }
                }

                if (Global.database.CountInteresses() == 0)
                {
                    loadingLabel.Text = AppResources.CarregarInteresses;
                    if (!await webcalls.GetInteresses())
                    {
                        isItReady = false;
                    }
                }

            }
            catch (Exception)
            {
                // Any exception from the database or a download ends loading early and makes the
                // method return false.
                isItReady = false;
            }
            // Shown on the label after loading, although the overlay is hidden on the next line.
            loadingLabel.Text = AppResources.CarregarDados;

            // The overlay is hidden here in every outcome, so Login's early return on failure does
            // not leave the spinner running.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
            // False when a download or the database reset failed.
            return isItReady;
            
        }
    

        /// <summary>
        /// Applies the picked language as soon as it changes and relabels the visible controls,
        /// since their texts were read from the resources once in the constructor.
        /// </summary>
        private void LanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Matches on the displayed item text, so these strings must equal the picker items
            // added in the constructor.
            string selectedLanguage = languagePicker.SelectedItem as string;

            if (selectedLanguage == "Português")
            {
                AppResources.Culture = new System.Globalization.CultureInfo("PT");
                Global.language = "PT";
            }
            else if (selectedLanguage == "English")
            {
                AppResources.Culture = new System.Globalization.CultureInfo("en");
                Global.language = "EN";
            }
            else if (selectedLanguage == "Français")
            {
                AppResources.Culture = new System.Globalization.CultureInfo("fr");
                Global.language = "FR";
            }
            else if (selectedLanguage == "Español")
            {
                AppResources.Culture = new System.Globalization.CultureInfo("es");
                Global.language = "ES";
            }

            // Only these texts are refreshed; alert texts and loading messages read the resources
            // when they are shown, so they follow the new culture anyway.
            empresa.Placeholder = AppResources.IdEmpresaPlaceholder;
            utilizador.Placeholder = AppResources.UtilizadorPlaceholder;
            password.Placeholder = AppResources.PasswordPlaceholder;

            login.Text = AppResources.Loginbutton;
            esqueceu.Text = AppResources.EsquecePassButton;
            languagePicker.Title = AppResources.Idioma;
        }

        /// <summary>
        /// Moves the focus on, so pressing return in the company field jumps to the user field.
        /// </summary>
        private void Empresa_Completed(object sender, EventArgs e)
        {
            utilizador.Focus();
        }

        private void Utilizador_Completed(object sender, EventArgs e)
        {
            password.Focus();
        }

        /// <summary>
        /// Submits from the keyboard with the same checks and culture choice as the login button's
        /// handler.
        /// </summary>
        private void Password_Completed(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(utilizador.Text) && !string.IsNullOrWhiteSpace(password.Text) && !string.IsNullOrWhiteSpace(empresa.Text))
            {
                if (languagePicker.SelectedIndex == 0)
                {
                    AppResources.Culture = new System.Globalization.CultureInfo("PT");
                    Global.language = "PT";
                }
                else if (languagePicker.SelectedIndex == 1)
                {
                    AppResources.Culture = new System.Globalization.CultureInfo("EN");
                    Global.language = "EN";
                }
                else if (languagePicker.SelectedIndex == 2)
                {
                    AppResources.Culture = new System.Globalization.CultureInfo("FR");
                    Global.language = "FR";
                }
                else if (languagePicker.SelectedIndex == 3)
                {
                    AppResources.Culture = new System.Globalization.CultureInfo("ES");
                    Global.language = "ES";
                }

                // Unlike the button handler, the overlay is shown only after the fields pass
                // validation, so a blank field never shows it.
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Login();
            }
            else
            {
                DisplayAlert(AppResources.TituloFaltaCamposAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");
            }
        }
    }
}
