/*
 * Builds, in code, a detail screen for one entity and fills it from a web service. The constructor
 * lays out a scrolling body with a colored header, a contacts block and labeled sections, and
 * covers it with a full-size loading overlay. It then starts one of three async loaders, chosen by
 * tipoCliente, without awaiting it. Each loader checks login, calls a WebCalls service with idcli
 * and editcli, copies Global.entidade into the labels, adds one row per contact, and wires the
 * header phone and email icons to the first matching contacts. Phone taps pass through OnTranslate
 * and PermissionsPhone to OnCall and the platform IDialer, and email taps go to OnEmail.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

using System;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

using Acr.UserDialogs;

using Plugin.Messaging;

using XLabs.Cryptography;
using Telerik.XamarinForms.Input;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms.Internals;
using System.Linq;
using XFShapeView;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Plugin.MediaManager;
using Plugin.MediaManager.Forms;



namespace CyroTix
{
    /// <summary>
    /// Page whose state lives in the label and image fields below; the constructor creates them and
    /// the loaders write into them once the service call returns.
    /// </summary>
    public class EntidadeDetailPage : ContentPage
    {

        GlobalSideMenuLayout _layout;

        AbsoluteLayout topbar;
        ListView listaApart = new ListView();
        ListView listaApart2 = new ListView();
        ScrollView bodyLayout;

        ListView contactosList;

        /// <summary>
        /// Header picture; it has a fixed 50x50 request, but no code shown here sets its Source, so
        /// it stays empty.
        /// </summary>
        CachedImage foto;
        Image telefButton;
        Image emailButton;
        Image accoesButton;
        Image imoveisButton;

        /// <summary>
        /// Tap target for calling the entity's gestor. A handler is attached only when
        /// Global.entidade.GestorNumero is not blank; otherwise only its icon changes.
        /// </summary>
        Image gestornum;
        CachedImage gestorfoto;

        Label titleNome;
        Label titleCodigo;

        StackLayout headerLayout;
        Label nome;
        Label telefone;
        Label email;
        Label morada;
        Label gestor;
        Label estado;
        Label situacao;
        Label interessado;
        Label interesseNivel;
        Label cp;
        Label localidade;

        StackLayout telefonevLayout;
        StackLayout telefoneEmpregoLayout;

        StackLayout buttonbar;
        /// <summary>
        /// Container that the loaders fill with one GetContactLine row per contact, in the order
        /// the service returned them.
        /// </summary>
        StackLayout contactsLayout;

        /// <summary>
        /// Semi-transparent overlay holding the activity indicator. It is placed on top of the body
        /// in the RelativeLayout and starts hidden.
        /// </summary>
        StackLayout loadingLayout;
        ActivityIndicator loading = new ActivityIndicator();
        /// <summary>
        /// Service wrapper used by the three loaders; each of its calls returns a bool, and the
        /// page reads Global.entidade only when that bool is true.
        /// </summary>
        WebCalls webcalls = new WebCalls();

        /// <summary>
        /// Constructor arguments kept so the loaders and tap handlers can use them after the
        /// constructor returns.
        /// </summary>
        string idcli;
        string editcli;
        string tipocli;

        /// <summary>
        /// tipoCliente selects the layout extras and the loader: "0", "1", or any other value,
        /// including null, for the third branch. editOrNot is passed on to the services and decides
        /// the editing flag for the actions list.
        /// </summary>
        public EntidadeDetailPage(string idCliente, string editOrNot, string tipoCliente)
        {
            BackgroundColor = Color.White;
            // Records this entity as the current one and clears the property value in the shared
            // Global state as soon as the page is built.
            Global.accaoEntidade = idCliente;
            Global.accaoImovel = "";
            Title = AppResources.DetalhesEntidade;
            // An empty back button title makes the next pushed page show only the back arrow.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            Icon = "icon_hamburger.png";
            loading.VerticalOptions = LayoutOptions.CenterAndExpand;

            idcli = idCliente;
            editcli = editOrNot;
            tipocli = tipoCliente;

            // Labels start with empty text, so they show blank until the async loader fills them.
            nome = new Label() { FontSize = 15, Text = "", FontAttributes = FontAttributes.Bold };
            gestor = new Label() { FontSize = 15, Text = "", VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            situacao = new Label() { FontSize = 15, Text = "" };
            interessado = new Label() { FontSize = 15, Text = "" };
            telefone = new Label() { FontSize = 15, Text = "" };
            email = new Label() { FontSize = 14, Text = "" };
            morada = new Label() { FontSize = 14 };
            cp = new Label() { FontSize = 14 };
            localidade = new Label() { FontSize = 14 };
            foto = new CachedImage() { WidthRequest = 50, HeightRequest = 50 };

            titleNome = new Label() { Text = AppResources.Nome, TextColor = Color.White, FontAttributes = FontAttributes.Bold, FontSize = 20, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center };
            titleCodigo = new Label() { Text = AppResources.Codigo, TextColor = Color.White, FontSize = 15, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center};


            // Header phone icon. It starts with the blue image, and a loader switches it to
            // "icon_call.png" when no phone contact is found.
            telefButton = new Image() 
            {
                Source = "icon_call_blue.png",
                WidthRequest = 40
            };

            accoesButton = new Image() 
            {
                Source = "icon_acoes_comerciai_blue.png",
                WidthRequest = 40
            };

            imoveisButton = new Image()
            {
                Source = "icon_acesso_imoveis.png",
                WidthRequest = 40
            };

            emailButton = new Image() 
            {
                Source = "icon_send_message_blue.png",
                WidthRequest = 40
            };

            gestorfoto = new CachedImage()
            { WidthRequest = 40 };
            // EndAndExpand pushes this icon to the right end of the horizontal gestor row, after
            // the photo and the name.
            gestornum = new Image()
            {
                Source = "icon_call_blue.png",
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

           

            // Row of round action icons in the header. Phone, email and actions are added for
            // every type, and the constructor appends imoveisButton later for tipoCliente other
            // than "0".
            var buttonbar = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Padding = new Thickness(50, 5), Spacing = 15 };
            buttonbar.Children.Add(telefButton);
            buttonbar.Children.Add(emailButton);
            buttonbar.Children.Add(accoesButton);

            // Blue header block: photo, name, code and the action row, stacked top to bottom.
            headerLayout = new StackLayout()
            {
                BackgroundColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0,10),
                Children = 
                {
                    foto,
                    titleNome,
                    titleCodigo,
                    buttonbar
                }
            };

            contactosList = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 70,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new EntidadeContactoRow();
                }),
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 150,
                SeparatorColor = Color.Silver
            };

            // FillAndExpand lets this block grow with the number of contact rows the loader adds.
            contactsLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Each field section repeats a pattern: a small caption, the value label and a
            // separator line, with horizontal padding of 20.
            var NomeLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Padding = new Thickness(20, 5, 20, 5),
                Children =
                {
                    new Label(){Text = AppResources.Nome, TextColor = Color.Silver, FontSize = 12},
                    nome,
                    new MyLineSeparator()
                }
            };
            var TelefoneLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Padding = new Thickness(20, 5, 20, 5),
                Children =
                {
                    new Label(){Text = AppResources.Telefone, TextColor = Global.GrayColor, FontSize = 12},
                    telefone,
                    new MyLineSeparator()
                }
            };
            var EmailLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Children =
                {
                    new Label(){Text = "Email", TextColor = Color.Silver, FontSize = 12},
                    email,
                    new MyLineSeparator()
                }
            };

            // Section heading for the address; the actual address fields live in MoradaTheLayout
            // just below.
            var MoradaLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15,
                Padding = new Thickness(20, 30, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.Morada, FontSize = 20, FontAttributes =FontAttributes.Bold},
                    new MyLineSeparator()
                }
            };

            var MoradaTheLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Spacing = 15,
                Children =
                {
                    new Label(){Text = AppResources.Endereco, TextColor = Color.Silver, FontSize = 12},
                    morada,
                    new MyLineSeparator(),
                    new Label(){Text = AppResources.CodigoPostal, TextColor = Color.Silver, FontSize = 12},
                    cp,
                    new MyLineSeparator(),
                    new Label(){Text = AppResources.Localidade, TextColor = Color.Silver, FontSize = 12},
                    localidade,
                    new MyLineSeparator()
                }
            };

            var infoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15,
                Padding = new Thickness(20, 30, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.InfoCliente, FontSize = 20, FontAttributes =FontAttributes.Bold},
                    new MyLineSeparator()
                }
            };

            // Horizontal row of gestor photo, name and call icon. A loader hides the photo when
            // GestorFoto is blank, and the other two then keep the row.
            var gestorLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                Padding = 10,
                Children =
                {
                    gestorfoto,
                    gestor,
                    gestornum
                }
            };

            var gestorTheLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.Gestor, TextColor = Color.Silver, FontSize = 12},
                    gestorLayout,
                    new MyLineSeparator()
                }
            };

            var situacaoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.Situacao, TextColor = Color.Silver, FontSize = 12},
                    situacao,
                    new MyLineSeparator()
                }
            };

            var interessadoLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.Interessado, TextColor = Color.Silver, FontSize = 12},
                    interessado,
                    new MyLineSeparator()
                }
            };

            // Shows the entity type as text. The same three-way split on tipoCliente is used again
            // at the end of the constructor to pick the loader.
            var entidadeType = new Label() { FontSize = 14, Text = "" };
            
            if (tipoCliente == "0")
            {
                entidadeType.Text = AppResources.Cliente;
            }
            else if (tipoCliente == "1")
            {
                entidadeType.Text = AppResources.Proprietario;
                // Only the non-"0" types get the fourth header icon, which opens the property list
                // for idcli.
                buttonbar.Children.Add(imoveisButton);
            }else
            {
                entidadeType.Text = AppResources.Promotor;
                buttonbar.Children.Add(imoveisButton);
            }

            var EntidadeTypeLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 5, 20, 5), 
                Children =
                {
                    new Label(){Text = AppResources.TipoEntidade, TextColor = Color.Silver, FontSize = 12},
                    entidadeType
                }
            };

            // Section order in the scroll view fixes the on-screen order: header, name, contacts,
            // client info, gestor, situation, interest, type, address.
            bodyLayout = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout()
                {
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 20,
                    Children =
                    {
                        headerLayout,
                        NomeLayout,
                        contactsLayout,
                        infoLayout,
                        gestorTheLayout,
                        situacaoLayout,
                        interessadoLayout,
                        EntidadeTypeLayout,
                        MoradaLayout,
                        MoradaTheLayout
                    }
                }
            };

            // For types other than "0" these two fields get a placeholder at once. The escaped
            // backslash makes the labels read N\A, and the loaders for those types write the same
            // text again.
            if (tipocli != "0")
            {
                situacao.Text = "N\\A";
                interessado.Text = "N\\A";
            }

            // Opens the commercial-actions list for this entity.
            var accoesTap = new TapGestureRecognizer();
            accoesTap.Tapped += (s, e) => { 
                var editing = false;
                // Only the exact string "1" turns editing on; any other value, including null,
                // leaves it false.
                if(editOrNot == "1"){
                    editing = true;
                }
                // The shared values are written again at tap time, so the list page opens with
                // this entity even if Global.accaoEntidade changed after the constructor ran.
                Global.accaoEntidade = idCliente;
                Global.accaoImovel = "";
                Navigation.PushAsync(new AccaoComercialListPage(editing));

            };
            accoesButton.GestureRecognizers.Add(accoesTap);

            var imoveisTap = new TapGestureRecognizer();
            imoveisTap.Tapped += (s, e) => {
                // Passes the stored idcli, so the property list opens for the entity this page was
                // built with.
                Navigation.PushAsync(new EntidadesImovelListPage(idcli));
            };
            imoveisButton.GestureRecognizers.Add(imoveisTap);

            topbar = new AbsoluteLayout();
            // Overlay color uses the integer overload, so the channels are on a 0–255 scale and
            // alpha 150 gives a partly transparent gray.
            loadingLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(200,200,200,150)
            };
            // Replaces the indicator created at field initialization; the one built here is the
            // indicator placed inside loadingLayout.
            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);

            // Both children get the parent's full width and height at (0,0). The overlay is added
            // second, so when visible it covers the body and takes its taps.
            Content = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    {
                        new StackLayout()
                        {
                            Padding = 0,
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                bodyLayout
                            }
                        },
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) => { return parent.Width; }),
                        Constraint.RelativeToParent((parent) => { return parent.Height; })
                    },
                    {
                        loadingLayout,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) => { return parent.Width; }),
                        Constraint.RelativeToParent((parent) => { return parent.Height; })
                    }
                }
            };
            // Overlay and spinner start off, so the page first shows the empty body while the
            // loader runs.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // The loader is async void and is not awaited, so the constructor returns before any
            // data arrives. The labels fill later, on the continuation after the service call.
            if (tipoCliente == "0")
            {
                GetClienteDetalhe();

            }
            else if (tipoCliente == "1")
            {
                GetProprietarioDetalhe();
            }
            else
            {
                GetPromotorDetalhe();
            }
        }
        /// <summary>
        /// Adds nothing to the base behavior; data loading is started from the constructor, not
        /// here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Back navigation is left to the base page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        /// <summary>
        /// Loader for tipoCliente "0". It does nothing unless both the login check and the service
        /// call return true. Unlike the other two loaders, it takes the situation and interest
        /// texts from the entity rather than a placeholder.
        /// </summary>
        public async void GetClienteDetalhe()
        {
            if (await Global.CheckLogged())
            {
                // Success is only a bool; every value shown afterwards is read from the shared
                // Global.entidade.
                if (await webcalls.cNomecliService(idcli, editcli))
                {
                    nome.Text = Global.entidade.Nome;
                    gestor.Text = Global.entidade.Gestor;
                    morada.Text = Global.entidade.Morada;
                    cp.Text = Global.entidade.CP;
                    localidade.Text = Global.entidade.Localidade;
                    titleNome.Text = Global.entidade.Nome;
                    titleCodigo.Text = Global.entidade.Referencia;
                    situacao.Text = Global.entidade.SituacaoNome;
                    interessado.Text = Global.entidade.InteressadoNome;

                    // Collects the contacts in service order so the row pass below can run after
                    // the icon-wiring pass.
                    List<Contacto> contactos = new List<Contacto>();

                    bool hasTelef = false;
                    bool hasEmail = false;

                    // A null contact list leaves the contacts block empty and switches both header
                    // icons; an empty but non-null list is handled by the count check at the end.
                    if (Global.entidade.Contactos != null)
                    {
                        foreach (var contacto in Global.entidade.Contactos)
                        {
                            // Only the first phone-type contact wires the header phone icon.
                            // Example: contacts with Ids "2", "1", "4", "4" make the header dial
                            // the Id "2" value, email the first Id "4" value, and still add all
                            // four rows.
                            if (!hasTelef)
                            {
                                if (contacto.Id == "1" || contacto.Id == "2")
                                {
                                    hasTelef = true;

                                    // The lambda captures the loop variable. In C# 5 and later
                                    // each foreach iteration has its own variable, so the handler
                                    // keeps this contact and reads its Valor when tapped.
                                    telefButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            // The empty check runs first because OnTranslate calls
                                            // Replace on the string and would throw on null.
                                            if (!string.IsNullOrEmpty(contacto.Valor) && OnTranslate(contacto.Valor))
                                            {
                                                PermissionsPhone(contacto.Valor);
                                            }
                                        })
                                    });
                                }
                            }

                            if (!hasEmail)
                            {
                                if (contacto.Id == "4")
                                {
                                    hasEmail = true;

                                    // Same first-match rule for email: only the first Id "4"
                                    // contact wires the header email icon.
                                    emailButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            if (contacto.Valor != "")
                                                OnEmail(contacto.Valor);
                                        })
                                    });
                                }
                            }
                            // Every contact is kept for the rows, whatever its Id, including ones
                            // that wired no header icon.
                            contactos.Add(contacto);
                        }

                        // Each row builds its own tap handler from its Id, so rows with Ids other
                        // than "1", "2" or "4" show a call icon that does nothing when tapped.
                        foreach (var l in contactos)
                        {
                            contactsLayout.Children.Add(GetContactLine(l.Id, l.Tipo, l.Valor));
                        }
                    }
                    else
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }

                    // No phone-type contact means no handler was attached, and the icon switch is
                    // the only visible sign of that.
                    if (!hasTelef)
                    {
                        telefButton.Source = "icon_call.png";
                    }

                    if (!hasEmail)
                    {
                        emailButton.Source = "icon_send_message.png";
                    }

                    // Photo source is set before the blank check below, which then hides the image
                    // when GestorFoto is null, empty or whitespace.
                    gestorfoto.Source = Global.entidade.GestorFoto;
                    // A blank number leaves the gestor icon without a handler and only changes its
                    // image.
                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorNumero))
                    {
                        gestornum.Source = "icon_call.png";
                    }
                    else
                    {
                        // The number is read now, so the handler dials this entity's manager even
                        // after another entity is loaded into Global.entidade.
                        var gestorNumero = Global.entidade.GestorNumero;
                        gestornum.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (gestorNumero != "" && OnTranslate(gestorNumero))
                                {
                                    PermissionsPhone(gestorNumero);
                                }
                            })
                        });
                    }

                    // Hiding the photo leaves the name and call icon alone in the gestor row.
                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorFoto))
                    {
                        gestorfoto.IsVisible = false;
                    }

                    // Covers a non-null but empty contact list, which the loop leaves unmarked. It
                    // then sets both icons the same way the null case does.
                    if (contactos.Count <= 0)
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }
                }
            }
        }

        /// <summary>
        /// Loader for tipoCliente "1". It follows the same steps as GetClienteDetalhe but calls
        /// cNomecliProprDataService and writes the N\A placeholder for situation and interest.
        /// </summary>
        public async void GetProprietarioDetalhe()
        {
            if (await Global.CheckLogged())
            {
                if (await webcalls.cNomecliProprDataService(idcli, editcli))
                {
                    nome.Text = Global.entidade.Nome;
                    gestor.Text = Global.entidade.Gestor;
                    morada.Text = Global.entidade.Morada;
                    cp.Text = Global.entidade.CP;
                    localidade.Text = Global.entidade.Localidade;
                    // The two labels get a fixed placeholder here instead of entity values,
                    // matching what the constructor already set for this type.
                    situacao.Text = "N\\A";
                    interessado.Text = "N\\A";
                    titleNome.Text = Global.entidade.Nome;
                    titleCodigo.Text = Global.entidade.Referencia;

                    List<Contacto> contactos = new List<Contacto>();

                    bool hasTelef = false;
                    bool hasEmail = false;

                    if (Global.entidade.Contactos != null)
                    {
                        foreach (var contacto in Global.entidade.Contactos)
                        {
                            // First-match wiring for the phone icon, as in GetClienteDetalhe:
                            // later phone contacts get only their own row.
                            if (!hasTelef)
                            {
                                if (contacto.Id == "1" || contacto.Id == "2")
                                {
                                    hasTelef = true;

                                    telefButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            if (!string.IsNullOrEmpty(contacto.Valor) && OnTranslate(contacto.Valor))
                                            {
                                                PermissionsPhone(contacto.Valor);
                                            }
                                        })
                                    });
                                }
                            }

                            if (!hasEmail)
                            {
                                // First Id "4" contact drives the header email icon; the lambda
                                // reads that contact's Valor when tapped.
                                if (contacto.Id == "4")
                                {
                                    hasEmail = true;

                                    emailButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            if (contacto.Valor != "")
                                                OnEmail(contacto.Valor);
                                        })
                                    });
                                }
                            }
                            contactos.Add(contacto);
                        }

                        foreach (var l in contactos)
                        {
                            contactsLayout.Children.Add(GetContactLine(l.Id, l.Tipo, l.Valor));
                        }
                    }
                    else
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }

                    if (!hasTelef)
                    {
                        telefButton.Source = "icon_call.png";
                    }

                    if (!hasEmail)
                    {
                        emailButton.Source = "icon_send_message.png";
                    }

                    // Gestor photo, number and icon handling is the same as in GetClienteDetalhe,
                    // including capturing the number into a local before the handler is built.
                    gestorfoto.Source = Global.entidade.GestorFoto;
                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorNumero))
                    {
                        gestornum.Source = "icon_call.png";
                    }
                    else
                    {
                        var gestorNumero = Global.entidade.GestorNumero;
                        gestornum.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (gestorNumero != "" && OnTranslate(gestorNumero))
                                {
                                    PermissionsPhone(gestorNumero);
                                }
                            })
                        });
                    }

                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorFoto))
                    {
                        gestorfoto.IsVisible = false;
                    }

                    // Switches both icons for an empty, non-null contact list.
                    if (contactos.Count <= 0)
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }
                }
            }
        }

        /// <summary>
        /// Developer variant. Same flow as the owner one.
        /// </summary>
        public async void GetPromotorDetalhe()
        {
            // Loader for any tipoCliente other than "0" or "1". Only the service method,
            // cNomecliPromService, differs from GetProprietarioDetalhe. Nothing is shown when the
            // login check or the service call returns false.
            if (await Global.CheckLogged())
            {
                if (await webcalls.cNomecliPromService(idcli, editcli))
                {
                    nome.Text = Global.entidade.Nome;
                    gestor.Text = Global.entidade.Gestor;
                    morada.Text = Global.entidade.Morada;
                    cp.Text = Global.entidade.CP;
                    localidade.Text = Global.entidade.Localidade;
                    titleNome.Text = Global.entidade.Nome;
                    titleCodigo.Text = Global.entidade.Referencia;
                    // Situation and interest are not used for this type, so they get the N\A
                    // placeholder.
                    situacao.Text = "N\\A";
                    interessado.Text = "N\\A";

                    List<Contacto> contactos = new List<Contacto>();

                    bool hasTelef = false;
                    bool hasEmail = false;

                    if (Global.entidade.Contactos != null)
                    {
                        foreach (var contacto in Global.entidade.Contactos)
                        {
                            // Phone icon bound to the first contact with Id "1" or "2", and email
                            // to the first with Id "4".
                            if (!hasTelef)
                            {
                                if (contacto.Id == "1" || contacto.Id == "2")
                                {
                                    hasTelef = true;

                                    telefButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            if (!string.IsNullOrEmpty(contacto.Valor) && OnTranslate(contacto.Valor))
                                            {
                                                PermissionsPhone(contacto.Valor);
                                            }
                                        })
                                    });
                                }
                            }

                            if (!hasEmail)
                            {
                                if (contacto.Id == "4")
                                {
                                    hasEmail = true;

                                    emailButton.GestureRecognizers.Add(new TapGestureRecognizer()
                                    {
                                        Command = new Command(async () =>
                                        {

                                            if (contacto.Valor != "")
                                                OnEmail(contacto.Valor);
                                        })
                                    });
                                }
                            }
                            contactos.Add(contacto);
                        }

                        // Rows are appended to whatever contactsLayout already holds, one per
                        // contact in service order.
                        foreach (var l in contactos)
                        {
                            contactsLayout.Children.Add(GetContactLine(l.Id, l.Tipo, l.Valor));
                        }
                    }
                    else
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }

                    if (!hasTelef)
                    {
                        telefButton.Source = "icon_call.png";
                    }

                    if (!hasEmail)
                    {
                        emailButton.Source = "icon_send_message.png";
                    }

                    gestorfoto.Source = Global.entidade.GestorFoto;
                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorNumero))
                    {
                        gestornum.Source = "icon_call.png";
                    }
                    else
                    {
                        // The number is copied into a local, so the tap handler keeps it even if
                        // Global.entidade is replaced later.
                        var gestorNumero = Global.entidade.GestorNumero;
                        gestornum.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(async () =>
                            {
                                if (gestorNumero != "" && OnTranslate(gestorNumero))
                                {
                                    PermissionsPhone(gestorNumero);
                                }
                            })
                        });
                    }

                    if (string.IsNullOrWhiteSpace(Global.entidade.GestorFoto))
                    {
                        gestorfoto.IsVisible = false;
                    }

                    // An empty, non-null contact list ends with both header icons switched.
                    if (contactos.Count <= 0)
                    {
                        telefButton.Source = "icon_call.png";
                        emailButton.Source = "icon_send_message.png";
                    }
                }

            }
        }

        /// <summary>
        /// Only forwards to the base layout pass; no size-dependent layout is done here.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Decides whether a string may be dialed. It turns a leading "+" into "00" and removes
        /// spaces, then requires Core.PhonewordTranslator.ToNumber to return a non-blank result.
        /// Example: "+12 345" is passed as "0012345". The caller still dials the original text, not
        /// this converted form.
        /// </summary>
        bool OnTranslate(string result)
        {
            if (!string.IsNullOrWhiteSpace(Core.PhonewordTranslator.ToNumber(result.Replace("+", "00").Replace(" ", ""))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves the platform IDialer from the DependencyService. It dials only when one is
        /// registered and t is not null, removing spaces first, so "+12 345" is dialed as "+12345".
        /// </summary>
        async void OnCall(string t)
        {
            var dependency = DependencyService.Get<IDialer>();
            if (dependency != null && t != null)
                dependency.Dial(t.Replace(" ", ""));
        }

        /// <summary>
        /// Opens the messaging plugin's email composer addressed to e, with the subject and body
        /// from AppResources. When the device reports it cannot send email, it shows an alert
        /// instead.
        /// </summary>
        async void OnEmail(string e)
        {
            var messenger = CrossMessaging.Current.EmailMessenger;
            // CanSendEmail is checked first so the user sees the alert rather than a send attempt
            // that cannot open a composer.
            if (messenger.CanSendEmail)
            {
                messenger.SendEmail(e, AppResources.Assunto, AppResources.Mensagem);

            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
            }
        }

        /// <summary>
        /// Dials t after making sure the Android phone permission is granted; on other platforms it
        /// dials at once. Callers check the number with OnTranslate before calling this.
        /// </summary>
        public async void PermissionsPhone(string t){
            // Any exception ends in an alert, so a failed check or request means no call but a
            // message. The method is async void, so an exception that escaped would not reach the
            // caller.
            try
            {
                // Only Android goes through the runtime permission check; every other platform
                // takes the else branch and dials directly.
                if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Phone);

                if (status != PermissionStatus.Granted)
                {
                    // The rationale alert is awaited, so the explanation is dismissed before the
                    // system permission prompt appears.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Phone))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoTelefoneAlerta, "OK");
                    }
                    


                    // Result of the request replaces the earlier status, so the checks below see
                    // the user's answer.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] {Plugin.Permissions.Abstractions.Permission.Phone });
                    status = results[Plugin.Permissions.Abstractions.Permission.Phone];
                }

                // Outcomes: Granted dials, Unknown shows nothing and does not dial, and any other
                // status shows the permission-denied alert.
                if (status == PermissionStatus.Granted)
                {
                    OnCall(t);
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoNegadaAlerta, AppResources.CorpoPermissaoNegadaAlerta, "OK");
                }
            }else
            {
                OnCall(t);
            }
            }catch(Exception ){
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Acesso ao telefone falhou.", "Verifique que a sua aplicação de telefone está a funcionar corretamente.", "OK");
            }

        }

        /// <summary>
        /// Builds one contact row: the caption tipo above the value valor on the left, and a
        /// tappable icon on the right. The icon and its tap behavior depend only on id.
        /// </summary>
        public View GetContactLine(string id, string tipo, string valor)
        {
            Label titulo = new Label() { Text = tipo, TextColor = Color.Silver, FontSize = 12 };
            Label numero = new Label() { Text = valor, FontSize = 15 };
            // Starts with the call icon, so any id other than "4" shows a call icon.
            Image icon = new Image() { Source = "icon_call_blue.png", WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.EndAndExpand };
            if (id == "1" || id == "2")
            {
                icon.Source = "icon_call_blue.png";
            }

            // Only id "4" gets the message icon; ids "1" and "2" keep the call icon.
            if (id == "4")
            {
                icon.Source = "icon_send_message_blue.png";
            }

            // The handler captures id and valor, so each row acts on its own contact. It ignores
            // ids other than "1", "2" and "4".
            var iconTap = new TapGestureRecognizer();
            iconTap.Tapped += (s, e) => 
            {
                if (id == "1" || id == "2")
                {
                    // Null or empty values and values that OnTranslate rejects are ignored without
                    // any message.
                    if (!string.IsNullOrEmpty(valor) && OnTranslate(valor))
                    {
                        PermissionsPhone(valor);
                    }
                }

                if (id == "4")
                {
                    // Only the exact empty string is skipped; a null valor still reaches OnEmail.
                    if (valor != "")
                        OnEmail(valor);
                }
            };
            icon.GestureRecognizers.Add(iconTap);

            // Left column with caption and value; FillAndExpand lets it take the width left over
            // by the icon.
            var layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, Spacing = 5, Padding = new Thickness(15, 10),
                Children = 
                {
                    titulo, numero
                }
            };

            var iconLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand, Children = { icon }
            };

            // Outer horizontal row combining the text column and the icon column, with white
            // background and padding matching the inner layout.
            var outLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.White, Spacing = 5, Padding = new Thickness(15, 10),
                Children = 
                {
                    layout, iconLayout
                }
            };
            // Returned view is added by the loaders to contactsLayout.
            return outLayout;
        }
    }
}
