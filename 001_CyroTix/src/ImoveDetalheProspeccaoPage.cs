/*
 * Shows and edits one property under prospection. The constructor builds the form, raises the
 * loading overlay and calls GetDados, which fetches the property into Global.thisImovel and copies
 * it into the pickers and entries. The country, district, council and parish pickers cascade
 * through their selection handlers, so any code that restores a location must select them in that
 * order. UpdateImovel turns the current selections back into codes and ids and sends them through
 * setDadosImovel. The Angariar button instead checks the fields that
 * Global.thisImovel.obrigatorios marks as mandatory before it pushes the final page, and
 * OnAppearing reapplies state kept in shared globals.
 */
using System;
using FFImageLoading.Forms;
using CyroTix;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;

namespace CyroTix
{
    /// <summary>
    /// Most of the page's state lives in Global fields as well as in its own: thisImovel holds the
    /// loaded property, tempMorada and setupMorada carry an address to apply, and accaoImovel and
    /// accaoEntidade are set for the pages this one pushes. The Save and Angariar buttons stay
    /// hidden until GetDados has loaded an editable property.
    /// </summary>
    public class ImoveDetalheProspeccaoPage : ContentPage
    {
        // objects nescessarios
        JALVIROPicker estadoProspeccaoP;
        /// <summary>
        /// paisP, distritoP, concelhoP and freguesiaP form a chain: selecting a country fills the
        /// districts, a district fills the councils, and a council fills the parishes. Each list is
        /// rebuilt from Global.database inside the previous picker's SelectedIndexChanged handler.
        /// </summary>
        JALVIROPicker paisP;
        JALVIROPicker distritoP;
        JALVIROPicker concelhoP;
        JALVIROPicker freguesiaP;
        JALVIROPicker zonaP;
        JALVIROPicker objectivoP;
        JALVIROPicker tipoP;
        JALVIROPicker tipologiaP;
        JALVIROPicker estadoP;
        JALVIROPicker agenciaP;
        JALVIROPicker empreendimentoP;
        JALVIROPicker constituicaoP;
        Entry nome;
        Entry contacto;
        Entry preco;
        Entry local;
        Entry areautil;
        Entry areabruta;
        Entry areaterreno;
        Entry areaprivada;
        Entry morada;
        Entry cp1;
        Entry cp2;
        Entry proprietario;
        Editor textoPub;
        Switch foto;
        Button geoButton;
        Button codigoButton;
        /// <summary>
        /// This first indicator is replaced in the constructor by the one placed inside
        /// loadingLayout. From then on the field refers to the indicator that is actually on
        /// screen.
        /// </summary>
        ActivityIndicator loading = new ActivityIndicator();

        Button caractButton;
        Button accaoButton;
        Button guardarButton;
        Button angariarButton;
        StackLayout loadingLayout;
        StackLayout angariadoresLayout;
        /// <summary>
        /// Serves the property fetch in GetDados, the zone fetch and the save in UpdateImovel.
        /// </summary>
        WebCalls webcalls;
        Image mediaButton;
        Image backgroundHeader;
        CarouselView view;
        /// <summary>
        /// Holds "1" or "0" as text. GetDados makes the form read-only only for "0", while the
        /// action list and the map page treat the property as editable only for "1".
        /// </summary>
        string canedit;

        /// <summary>
        /// Static and public, so another page can place the chosen owner here and OnAppearing shows
        /// its Nome. UpdateImovel sends its Id, and the Angariar check reads that Id.
        /// </summary>
        public static Entidade proprietarioEscolhido;
        /// <summary>
        /// The property id sent by UpdateImovel. GetDados instead reads Global.accaoImovel, which
        /// the constructor sets to the same value.
        /// </summary>
        private string thisid;

        public ImoveDetalheProspeccaoPage(string idimovel, string canEdit)
        {
            thisid = idimovel;
            canedit = canEdit;
            // A fresh Entidade has an empty Id. Because of that, GetDados copies the loaded owner
            // into it unless another page has already filled it.
            proprietarioEscolhido = new Entidade();
            webcalls = new WebCalls();
            Global.accaoEntidade = "";
            Global.accaoImovel = idimovel;

            // An empty back-button title on pages pushed from here shows no text next to the back
            // arrow.
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = Color.White;
            Title = AppResources.DetalhesImovel;

            backgroundHeader = new Image() { Aspect = Aspect.AspectFill, IsOpaque = false, Opacity = 0.8 };
            Image foot = new Image() { Source = "shade_foto_imo.png", Aspect = Aspect.AspectFill, IsOpaque = true };
            RelativeLayout headerContent = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 300 };

            geoButton = new Button()
            {
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                Image = "icon_location.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                WidthRequest = 50,
                HeightRequest = 50,
            };

            codigoButton = new Button()
            {
                BackgroundColor = Color.Transparent,
                Image = "PesquisarDark.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                WidthRequest = 50,
            };

            // Opens the address list for the typed postal code only when both parts hold text. A
            // second handler is attached to this button further down, and both run on each click
            // in the order they were added.
            codigoButton.Clicked += (sender, e) =>
            {
                if (!(String.IsNullOrWhiteSpace(cp1.Text)) && !(String.IsNullOrWhiteSpace(cp2.Text)))
                {
                    Navigation.PushAsync(new ListaMoradasPage(cp1.Text, cp2.Text));
                }
            };

            mediaButton = new Image
            {
                Source = "camera.png",
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                WidthRequest = 40,
            };

            {
                // The braces only limit the scope of tapper. The image gets a tap recognizer
                // because Image has no Clicked event.
                var tapper = new TapGestureRecognizer();
                tapper.Tapped += (s, e) =>
                {
                    // Passes true whatever canEdit holds, so the media page gets the same flag for
                    // read-only properties too.
                    Navigation.PushAsync(new MediaImovelProspeccaoPage(idimovel, true));
                };

                mediaButton.GestureRecognizers.Add(tapper);
            }

            StackLayout overHeader = new StackLayout()
            {
                Children =
                {
                    mediaButton,
                },
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal
            };

            view = new CarouselView()
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 200,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(() => { return CarouselTemplate(); }),
            };
            // The carousel stays empty until GetDados or OnAppearing assigns
            // Global.thisImovel.imagens.
            view.ItemsSource = null;

            // The carousel fills the whole 300-unit header.
            headerContent.Children.Add(view,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );

            // Places the camera icon 60 units from the right edge and 10 units from the top. For
            // example, a header 400 wide puts it at x = 340, with a size of 45 by 45.
            headerContent.Children.Add(overHeader,
                Constraint.RelativeToParent((parent) => { return parent.Width - 60; }),
                Constraint.Constant(10),
                Constraint.Constant(45),
                Constraint.Constant(45)
            );

            caractButton = new Button()
            {
                BackgroundColor = Global.JALVIROBlueColor,
                Text = AppResources.Caracteristicas,
                Image = "CheckboxAtiva.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
            };

            caractButton.Clicked += (sender, e) =>
            {
                // Like the media page, this passes true regardless of canEdit.
                Navigation.PushAsync(new CaracteristicasImovelProspeccaoPage(idimovel, true));
            };

            accaoButton = new Button()
            {
                BackgroundColor = Global.JALVIROGreenColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Image = "Agenda_White.png",
                Text = AppResources.Accoes,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 13,
                HeightRequest = 60,
            };

            accaoButton.Clicked += (sender, e) =>
            {
                // Resets the shared globals before each push, so the action list sees this
                // property and no entity even if the globals changed after the constructor ran.
                Global.accaoEntidade = "";
                Global.accaoImovel = idimovel;

                var editavel = false;

                // Only the exact string "1" makes the action list editable. Any other value,
                // including null, gives false.
                if (canEdit == "1")
                {
                    editavel = true;
                }

                Navigation.PushAsync(new AccaoComercialListPage(editavel));
            };

            // Runs after the handler above on the same click and only sets the globals; it sets
            // them whether or not the postal code is filled.
            codigoButton.Clicked += (sender, e) =>
            {
                Global.accaoEntidade = "";
                Global.accaoImovel = idimovel;
            };

            // Two star columns of weight 1 split the width evenly between Características and
            // Acções.
            Grid buttonLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };
            buttonLayout.Children.Add(caractButton, 0, 0);
            buttonLayout.Children.Add(accaoButton, 1, 0);


            // The position of each option is its value: UpdateImovel sends SelectedIndex as the
            // prospecting status, and GetDados parses the stored status back into an index.
            // Reordering these lines changes the meaning of stored data.
            estadoProspeccaoP = new JALVIROPicker(AppResources.EstadoProspecao);
            estadoProspeccaoP.Items.Add(AppResources.NaoContactado);
            estadoProspeccaoP.Items.Add(AppResources.ProspeccaoEmCurso);
            estadoProspeccaoP.Items.Add(AppResources.PendenteDeAngariacao);
            estadoProspeccaoP.Items.Add(AppResources.Arquivado);
            // A new or not-yet-loaded property shows NaoContactado, which is index 0.
            estadoProspeccaoP.SelectedIndex = 0;

            paisP = new JALVIROPicker(AppResources.Pais);
            // The countries come from the local database. The displayed text comes from the
            // property whose name is Nome followed by Global.language, so each language needs a
            // matching property on the cache type. The same rule applies to every other picker
            // built below.
            var pais = Global.database.GetPaises().ToList();
            paisP.ItemsSource = pais;
            paisP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            paisP.SelectedIndexChanged += (sender, e) =>
            {
                // paisSelecionado can be null if the selection is cleared, and there is no null check here.
                // The council handler below does check.
                var paisSelecionado = paisP.SelectedItem as PaisCache;
                // Districts are looked up by the selected country's PD. Assigning the new list
                // replaces the district choices, and that in turn empties the councils and
                // parishes.
                List<DistritoCache> dis = Global.database.GetDistritos(paisSelecionado.PD).ToList();
                distritoP.ItemsSource = dis;
            };


            distritoP = new JALVIROPicker(AppResources.Distrito);
            distritoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            distritoP.SelectedIndexChanged += (sender, e) =>
            {
                // distritoSelecionado is null while a new country's districts replace the list; the council and
                // parish lists are then emptied, so no selection from another country is kept.
                var distritoSelecionado = distritoP.SelectedItem as DistritoCache;
                if (distritoSelecionado == null)
                {
                    concelhoP.ItemsSource = null;
                    freguesiaP.ItemsSource = null;
                    return;
                }
                // Councils are looked up by the district's DD. Selecting index 0 fires the council
                // handler, so the parish list is filled straight away for the first council; a
                // district change therefore never leaves a stale parish list behind.
                List<ConcelhoCache> con = Global.database.GetConcelhos(distritoSelecionado.DD).ToList();
                concelhoP.ItemsSource = con;
                concelhoP.SelectedIndex = 0;
            };

            concelhoP = new JALVIROPicker(AppResources.Concelho);
            concelhoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            concelhoP.SelectedIndexChanged += (sender, e) =>
            {
                var concelhoSelecionado = concelhoP.SelectedItem as ConcelhoCache;
                // When no council is selected, the parish list is left as it is here. The district
                // handler is what clears it.
                if (concelhoSelecionado != null)
                {
                    // Parishes are filtered by both CC and DD of the council. This is the same key
                    // pair GetDados and UpdateImovel compare when they match parishes.
                    List<FreguesiaCache> fre = Global.database.GetFreguesias(concelhoSelecionado.CC, concelhoSelecionado.DD).ToList();
                    freguesiaP.ItemsSource = fre;
                }
            };

            freguesiaP = new JALVIROPicker(AppResources.Freguesia);
            freguesiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            // Unlike the other pickers, zonaP is filled in GetDados from GetZonasFromWeb and
            // Global.zonas, not from the local database.
            zonaP = new JALVIROPicker(AppResources.Zona);

            // The trailing * only changes the label. What the Angariar button actually enforces is
            // decided by Global.thisImovel.obrigatorios.
            objectivoP = new JALVIROPicker(AppResources.Objectivo + "*");
            List<ObjectivoCache> obj = Global.database.GetObjectivos().ToList();
            objectivoP.ItemsSource = obj;
            objectivoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            tipoP = new JALVIROPicker(AppResources.TipoImovel + "*");
            List<ImovelTiposCache> tipos = Global.database.GetImovelTipos().ToList();
            tipoP.ItemsSource = tipos;
            tipoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            tipologiaP = new JALVIROPicker(AppResources.Tipologia + "*");
            List<ImovelTipologiasCache> tip = Global.database.GetTipologias().ToList();
            tipologiaP.ItemsSource = tip;
            tipologiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            estadoP = new JALVIROPicker(AppResources.Estado);
            // UpdateImovel reloads these lists from the database and indexes them with the
            // picker's SelectedIndex. Both loads must therefore return the same items in the same
            // order.
            List<EstadoCache> est = Global.database.GetEstados().ToList();
            estadoP.ItemsSource = est;
            estadoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            empreendimentoP = new JALVIROPicker(AppResources.Empreendimento);
            List<EmpCache> emp = Global.database.GetEmpreendimentos().ToList();
            empreendimentoP.ItemsSource = emp;
            empreendimentoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            // The telephone keyboard only affects input on screen; the value is still sent as
            // text. On save, every "." is removed, so "150.000" is sent as "150000".
            preco = new Entry
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            // Each area entry is fixed at 150 units so that two fit side by side in the rows of
            // areasLayout.
            areautil = new Entry
            {
                HeightRequest = 50,
                 WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            areabruta = new Entry
            {
                HeightRequest = 50,
                  WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            areaterreno = new Entry
            {
                HeightRequest = 50,
                  WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            areaprivada = new Entry
            {
                HeightRequest = 50,
                  WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            local = new Entry
            {
                Placeholder = AppResources.Localidade,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };
            morada = new Entry
            {
                Placeholder = AppResources.Morada + "*",
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };
            // The postal code is held in two entries, cp1 and cp2, joined on screen by a "-"
            // label. Both must be filled for the address search and for the postal-code rule in
            // the Angariar check.
            cp1 = new Entry
            {
                Placeholder = AppResources.CodigoPostal,
                HeightRequest = 50,
                WidthRequest = 90,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };
            cp2 = new Entry
            {
                Placeholder = "",
                HeightRequest = 50,
                WidthRequest = 70,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone
            };

            // Only changes to cp2 re-evaluate whether the search button is enabled. For example,
            // typing into cp1 after cp2 is filled does not enable it until cp2 changes again.
            cp2.TextChanged += (sender, e) =>
            {
                if (!(String.IsNullOrWhiteSpace(cp1.Text)) && !(String.IsNullOrWhiteSpace(cp2.Text)))
                {
                    codigoButton.IsEnabled = true;
                }
                else
                {
                    codigoButton.IsEnabled = false;
                }
            };

            textoPub = new Editor
            {
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };

            StackLayout textoPublicitario = new StackLayout
            {
                Children = {
                   new Label {
						Text = AppResources.TextoPublicitario,
						FontSize = 11,
						TextColor = Color.Silver
					},
                    textoPub
                },
            };

            // Shows proprietarioEscolhido.Nome. On editable properties, GetDados makes focusing
            // this field open the owner chooser, and the value that matters for saving is the
            // chosen Id, not the typed text.
            proprietario = new Entry
            {
                Placeholder = AppResources.Proprietario + "*",
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };

            var prec = new StackLayout
			{
				Spacing = 10,
				Padding = new Thickness (10, 20, 10, 10),
				Children = {
					new Label {
						Text = AppResources.Preco + "*",
						FontSize = 11,
						TextColor = Color.Silver
					},
					preco
				},
			};

            // The location button sits beside the locality entry. Its Clicked handler is attached
            // only in GetDados, so tapping it before the property loads does nothing.
            StackLayout localidadeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                     local,
                        geoButton
                },
            };


            // The postal-code row is cp1, a "-" label, cp2 and the search button, in that order.
            StackLayout codigoPostalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                        cp1,
                        new Label {
						Text = "-",
						FontSize = 11,
						TextColor = Color.Silver,
						VerticalTextAlignment = TextAlignment.Center
					},
                        cp2,
                        codigoButton
                },
            };


            // Two horizontal rows with two labelled area fields each: useful and gross area, then
            // land and private gross area.
            var areasLayout = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(10, 20, 10, 10),
                Children = {
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new StackLayout {
                                Children =
                                {
                                    new Label {
                                        Text = AppResources.AreaUtil,
                                        FontSize = 11,
                                        TextColor = Color.Silver
                                    },
                                    areautil
                                }
                            },
                            new StackLayout {
                                Children =
                                {
                                    new Label {
                                        Text = AppResources.AreaBruta,
                                        FontSize = 11,
                                        TextColor = Color.Silver
                                    },
                                    areabruta
                                }
                            },
                        },
                    },
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new StackLayout {
                                Children =
                                {
                                    new Label {
                                        Text = AppResources.AreaTerreno,
                                        FontSize = 11,
                                        TextColor = Color.Silver
                                    },
                                    areaterreno
                                }
                            },
                            new StackLayout {
                                Children =
                                {
                                    new Label {
                                        Text = AppResources.AreaBrutaPrivada,
                                        FontSize = 11,
                                        TextColor = Color.Silver
                                    },
                                   areaprivada
                                }
                            },
                        },
                    }
                },
            };


            // The row shows the Angariadores label on the left and an options icon on the right.
            angariadoresLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 10),
                Children = {
                    new Label() {
                        Text = AppResources.Angariadores,
                        TextColor = Color.Silver,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalTextAlignment = TextAlignment.Center
                    },
                    new Image() {
                        Source = "Opcoes.png",
                        WidthRequest = 30,
                        HeightRequest = 30,
                        HorizontalOptions = LayoutOptions.End
                    }
                }
            };

            // The recognizer is on the whole row, so tapping the label or the icon both open the
            // list of angariadores for this property.
            angariadoresLayout.GestureRecognizers.Add(new TapGestureRecognizer((obj) =>
            {
                Navigation.PushAsync(new ListAngariadoresPage(idimovel));
            }));

            // The frame draws an outline around the row, using the shared separator colour.
            Frame angContent = new Frame
            {
                Padding = 0,
                Margin = 2,
                CornerRadius = 2,
                HasShadow = false,
                OutlineColor = Global.lineSeparatorColor,
                Content = angariadoresLayout
            };

            foto = new Switch { IsToggled = false };

            foto.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));

            // Each JALVIROLayoutBlock gets a title and the views to show under it. The prospecting
            // block holds only the status picker.
            List<View> prosL = new List<View>
                    {
                        estadoProspeccaoP,
                    };
            var pros = new JALVIROLayoutBlock(AppResources.EmProspecao, prosL);

            List<View> localizacao = new List<View>
                    {
                        paisP,
                        distritoP,
                        concelhoP,
                        freguesiaP,
                        zonaP,
                        localidadeLayout,
                        morada,
                        codigoPostalLayout,
                    };
            // The order in this list is the on-screen order, matching the country-to-parish
            // cascade.
            var localizacaoL = new JALVIROLayoutBlock(AppResources.Localizacao, localizacao);

            List<View> caract = new List<View>
                    {
                        objectivoP,
                        tipoP,
                        tipologiaP,
                        estadoP,
                        empreendimentoP,
                        proprietario,
                        angContent,
                        textoPublicitario,
                    };
            // Owner, the angariadores row and the advertising text are shown together with the
            // classification pickers.
            var caracL = new JALVIROLayoutBlock(AppResources.Caracteristicas, caract);

            List<View> ar = new List<View>
                    {
                        areasLayout,
                    };
            var arL = new JALVIROLayoutBlock(AppResources.Area, ar);

            List<View> pre = new List<View>
                    {
                        preco,
                    };
            var preL = new JALVIROLayoutBlock(AppResources.Preco, pre);

            // Hidden until GetDados finds the property editable, so the form cannot be saved
            // before its data has loaded.
            guardarButton = new Button // guardar
            {
                Text = AppResources.Guardar,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 15,
                BackgroundColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 200,
                IsVisible = false
            };

            guardarButton.Clicked += (sender, e) =>
            {
                // UpdateImovel is async void and is not awaited. The click returns at once, and
                // the overlay shows progress until the save ends.
                UpdateImovel();
            };

            angariarButton = new Button // angariar
            {
                Text = AppResources.Angariar,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 15,
                BackgroundColor = Global.JALVIRORedColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 200,
                IsVisible = false
            };

            // Validates the form before the final page. Each rule is active only when its flag in
            // Global.thisImovel.obrigatorios is "1", and every failed rule adds to one alert
            // instead of stopping at the first.
            angariarButton.Clicked += (sender, e) =>
            {
                // Uses the plain Nome of the chosen type and typology for the title passed on, not
                // the language-specific display property.
                var tipoNome = "";
                var tipologiaNome = "";

                if (tipoP.SelectedItem != null)
                {
                    tipoNome = ((ImovelTiposCache)tipoP.SelectedItem).Nome;
                }

                if (tipologiaP.SelectedItem != null)
                {
                    tipologiaNome = ((ImovelTipologiasCache)tipologiaP.SelectedItem).Nome;
                }

                var numeroFotos = 0;
                // Failed rules append " - " and their name to this text. For example, a missing
                // type and price produce the intro text, ": ", then " - " and the type label, then
                // " - " and the price label.
                var txt = AppResources.CorpoFaltaCamposAlerta + ": ";
                var passed = true;

                // Counts only the images held in the loaded property. Photos added elsewhere count
                // only once Global.thisImovel.imagens holds them.
                if (Global.thisImovel.imagens != null)
                {
                    numeroFotos = Global.thisImovel.imagens.Count;
                }

                if (Global.thisImovel.obrigatorios.tipo == "1" && tipoP.SelectedItem == null)
                {
                    passed = false;
                    txt = txt + " - " + AppResources.TipoImovel;
                }
                if (Global.thisImovel.obrigatorios.objectivo == "1" && objectivoP.SelectedItem == null)
                {
                    passed = false;
                    txt = txt + " - " + AppResources.Objectivo;
                }
                // Both parts are required; a filled cp1 with an empty cp2 fails.
                if (Global.thisImovel.obrigatorios.codigoPostal == "1")
                {
                    if (String.IsNullOrWhiteSpace(cp1.Text) || String.IsNullOrWhiteSpace(cp2.Text))
                    {
                        passed = false;
                        txt = txt + " - " + AppResources.CodigoPostal;
                    }
                }
                // Reads the stored coordinates of the loaded property, not any field on this page.
                if (Global.thisImovel.obrigatorios.georeferenciacao == "1")
                {
                    if (String.IsNullOrWhiteSpace(Global.thisImovel.Latitude) || String.IsNullOrWhiteSpace(Global.thisImovel.Longitude))
                    {
                        passed = false;
                        txt = txt + " - " + AppResources.Localizacao;
                    }
                }
                // Fails only when all four areas are blank. For example, a land area of "500"
                // alone satisfies the rule.
                if (Global.thisImovel.obrigatorios.area == "1" && String.IsNullOrWhiteSpace(areautil.Text) && String.IsNullOrWhiteSpace(areabruta.Text) && String.IsNullOrWhiteSpace(areaprivada.Text) && String.IsNullOrWhiteSpace(areaterreno.Text))
                {
                    passed = false;
                    txt = txt + " - " + AppResources.Area;
                }
                // Dots are removed before the blank test, so a price of "..." counts as empty.
                if (Global.thisImovel.obrigatorios.preco == "1" && String.IsNullOrWhiteSpace(preco.Text.Replace(".", "")))
                {
                    passed = false;
                    txt = txt + " - " + AppResources.Preco;
                }
                if (Global.thisImovel.obrigatorios.fotos == "1" && numeroFotos <= 0)
                {
                    passed = false;
                    txt = txt + " - " + AppResources.Fotos;
                }
                // District, council and parish are all required; country and zone are not checked.
                if (Global.thisImovel.obrigatorios.localizacao == "1")
                {
                    if (distritoP.SelectedItem == null || concelhoP.SelectedItem == null || freguesiaP.SelectedItem == null)
                    {
                        passed = false;
                        txt = txt + " - " + AppResources.Localizacao;
                    }
                }
                // The owner is checked by proprietarioEscolhido.Id, not by the text in the owner field, so
                // typed text alone does not satisfy the rule.
                if (Global.thisImovel.obrigatorios.proprietario == "1" && String.IsNullOrWhiteSpace(proprietarioEscolhido.Id))
                {
                    passed = false;
                    txt = txt + " - " + AppResources.Proprietario;
                }

                // Stops on any failure and shows every missing field at once.
                if (passed == false)
                {
                    DisplayAlert(AppResources.TituloFaltaCamposAlerta, txt, "Ok");
                    return;
                }

                // The title is the type name, a space and the typology name, so with no type it
                // starts with a space. DadosProp is the owner name saved at the last successful
                // update, so an owner chosen but not yet saved is not passed on.
                Navigation.PushAsync(new FinalizarAngariacaoPage(idimovel, tipoNome + " " + tipologiaNome, Global.thisImovel.Ref, Global.thisImovel.DadosProp));
            };

            // Save and Angariar share the bottom row in two equal columns.
            Grid bottomLayout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };
            bottomLayout.Children.Add(guardarButton, 0, 0);
            bottomLayout.Children.Add(angariarButton, 1, 0);

            // The header, the action buttons and the data blocks scroll together inside the
            // ScrollView below.
            StackLayout completeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Children =
                    {
                        headerContent,
                        buttonLayout,
                        pros,
                        localizacaoL,
                        caracL,
                        preL,
                        arL,
                    }
            };

            // With Spacing 0, the scrolling form takes the remaining height and the bottom buttons
            // stay fixed under it.
            var contentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    new ScrollView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = completeLayout
                    },
                    bottomLayout
                }
            };

            // The overlay's colour has alpha 0, so it is fully transparent; only the spinner
            // inside it is visible.
            loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba (100, 100, 100, 0),
			};

			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			loadingLayout.Children.Add(loading);

			RelativeLayout rel = new RelativeLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			// contentStack is added first and loadingLayout second, so the overlay is drawn above
			// the form while it is visible.
			rel.Children.Add(contentStack,
									Constraint.Constant(0),
									Constraint.Constant(0),
									Constraint.RelativeToParent((parent) => { return parent.Width; }),
									Constraint.RelativeToParent((parent) => { return parent.Height; })
			);
			rel.Children.Add(loadingLayout,
									Constraint.Constant(0),
									Constraint.Constant(0),
									Constraint.RelativeToParent((parent) => { return parent.Width; }),
									Constraint.RelativeToParent((parent) => { return parent.Height; })
			);




            this.Content = rel;

            // At this point cp1 and cp2 are still empty, so the search button starts disabled.
            if (!(String.IsNullOrWhiteSpace(cp1.Text)) && !(String.IsNullOrWhiteSpace(cp2.Text)))
            {
                codigoButton.IsEnabled = true;
            }
            else
            {
                codigoButton.IsEnabled = false;
            }

            // The overlay stays up until GetDados reaches its last lines, on success or on
            // failure.
            loading.IsRunning = true;
			loadingLayout.IsVisible = true;

            // GetDados is async void and is not awaited, so the constructor returns before the
            // data arrives. OnAppearing can therefore run while the fields are still empty.
            GetDados();
        }

        protected override void OnAppearing()
        {
            // Runs each time the page comes back into view, including after returning from the
            // pages it pushes.
            base.OnAppearing();

            // When setupMorada is true, the address in Global.tempMorada is applied. SetCampos
            // clears the flag so it is applied only once.
            if (Global.setupMorada == true)
            {
                loading.IsRunning = true;
				loadingLayout.IsVisible = true;

                SetCampos();
            }

            // Guards against a property or image list that has not been loaded yet.
            if (Global.thisImovel != null && Global.thisImovel.imagens != null)
            {
                view.ItemsSource = Global.thisImovel.imagens;
            }
            // A new DataTemplate is assigned on each appearance, so the carousel rebuilds its
            // items with CarouselTemplate.
            view.ItemTemplate = new DataTemplate(() => { return CarouselTemplate(); });

            // Shows whatever owner is currently in proprietarioEscolhido, so a choice placed there
            // by another page appears here on return.
            proprietario.Text = proprietarioEscolhido.Nome;
        }

        async public void UpdateImovel()
        {

            // The overlay covers the form during the web call and is cleared after either outcome.
            loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			
            // Each value stays empty when its picker has no selection, and an empty string is then
            // what the server receives for that field.
            var paisP1 = "";
            var distritoP1 = "";
            var concelhoP1 = "";
            var freguesiaP1 = "";
            var zonaP1 = "";
            var tipoP1 = "";
            var tipologiaP1 = "";
            var estadoP1 = "";
            var objectivoP1 = "";
            var agenciaP1 = "";
            var empreendimentoP1 = "";
            var constituicaoP1 = "";

            // The lookup lists are reloaded on each save. For the pickers indexed below by
            // SelectedIndex, this relies on the database returning the same order as the lists
            // loaded in the constructor.
            var pa = Global.database.GetPaises();
            var dt = Global.database.GetDistritos();
            var cn = Global.database.GetConcelhos();
            var fr = Global.database.GetFreguesias();
            var emp = Global.database.GetEmpreendimentos().ToList();
            var obj = Global.database.GetObjectivos().ToList();
            var est = Global.database.GetEstados().ToList();
            var tip = Global.database.GetImovelTipos().ToList();
            var tipl1 = Global.database.GetTipologias().ToList();

            if (paisP.SelectedIndex >= 0)
            {
                foreach (var pai in pa)
                {
                    // Matches on the code of the selected item, not on the item text, since the
                    // display binding uses "Nome" plus Global.language.
                    if (pai.PD == ((PaisCache)paisP.SelectedItem).PD)
                    {
                        paisP1 = pai.PD;
                    }
                }
            }

            if (distritoP.SelectedIndex >= 0)
            {
                foreach (var dist in dt)
                {
                    // The selected district is read again on each pass; only its DD is compared.
                    // After the loop, distritoP1 equals that DD when the database holds it, and
                    // stays empty otherwise.
                    var tempDist = (DistritoCache)distritoP.ItemsSource[distritoP.SelectedIndex];
                    if (dist.DD == tempDist.DD)
                    {
                        distritoP1 = dist.DD;
                    }
                }
            }

            if (concelhoP.SelectedIndex >= 0)
            {
                foreach (var cnh in cn)
                {
                    var tempCnh = (ConcelhoCache)concelhoP.ItemsSource[concelhoP.SelectedIndex];
                    // Councils are matched on CC and DD together. For example, two councils
                    // sharing a CC in different districts are told apart by their DD.
                    if (cnh.CC == tempCnh.CC && cnh.DD == tempCnh.DD)
                    {
                        concelhoP1 = cnh.CC;
                    }
                }
            }

            if (freguesiaP.SelectedIndex >= 0)
            {
                foreach (var frg in fr)
                {
                    var tempFr = (FreguesiaCache)freguesiaP.ItemsSource[freguesiaP.SelectedIndex];
                    // Parishes are matched on FF, CC and DD together, and only FF is sent; the
                    // server receives the council and district codes separately.
                    if (frg.CC == tempFr.CC && frg.DD == tempFr.DD && frg.FF == tempFr.FF)
                    {
                        freguesiaP1 = frg.FF;
                    }
                }
            }

            if (zonaP.SelectedIndex >= 0)
            {
                // The index goes into Global.zonas because that same list is zonaP.ItemsSource.
                // This stays valid only while Global.zonas is not replaced after GetDados.
                zonaP1 = (Global.zonas[zonaP.SelectedIndex].MyId).ToString();
            }


            if (estadoP.SelectedIndex >= 0)
            {
                // The same index rule applies to state, objective, development, type and typology:
                // SelectedIndex picks the item from the freshly loaded list, and its MyId is sent
                // as text.
                estadoP1 = (est[estadoP.SelectedIndex].MyId).ToString();
            }

            if (objectivoP.SelectedIndex >= 0)
            {
                objectivoP1 = (obj[objectivoP.SelectedIndex].MyId).ToString();
            }

            if (empreendimentoP.SelectedIndex >= 0)
            {
                empreendimentoP1 = (emp[empreendimentoP.SelectedIndex].MyId).ToString();
            }

            if (tipoP.SelectedIndex >= 0)
            {
                tipoP1 = (tip[tipoP.SelectedIndex].MyId).ToString();
            }

            if (tipologiaP.SelectedIndex >= 0)
            {
                tipologiaP1 = (tipl1[tipologiaP.SelectedIndex].MyId).ToString();
            }

            // Parameter order must match setDadosImovel. The prospecting status is sent as its
            // picker index.
            bool editImovel = await webcalls.setDadosImovel(thisid, estadoProspeccaoP.SelectedIndex.ToString(), tipoP1, tipologiaP1, estadoP1, objectivoP1, preco.Text.Replace(".", ""), empreendimentoP1, proprietarioEscolhido.Id, areautil.Text, areabruta.Text, areaprivada.Text, areaterreno.Text, cp1.Text, cp2.Text, morada.Text, local.Text, paisP1, distritoP1, concelhoP1, freguesiaP1, zonaP1, textoPub.Text, Global.thisImovel.Latitude, Global.thisImovel.Longitude);

            // On success, DadosProp takes the owner field's text, so the next Angariar push passes
            // the newly saved owner name.
            if (editImovel)
            {
                Global.thisImovel.DadosProp = proprietario.Text;
                DisplayAlert(AppResources.Sucesso, AppResources.CorpoSucessoDadosAtualizadosAlerta, "Ok");
            }
            else
            {
                // On failure only an alert is shown; the form keeps the user's values so the save
                // can be retried.
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoCriacaoProspeccaoAlerta, "Ok");
            }

            loading.IsRunning = false;
			loadingLayout.IsVisible = false;
        }

        async public void GetDados()
        {
            // When the login check fails, every step below is skipped, and only the overlay is
            // cleared at the end.
            if (await Global.CheckLogged())
            {
                // On success, Global.thisImovel holds the loaded property. Everything below reads
                // from it and fills the form.
                if (await webcalls.GetImovelProspeccaoDetalhe(Global.accaoImovel, canedit))
                {


                    // Selecting the country first fires its handler and fills distritoP, which the
                    // next block needs. The same holds for district then council then parish, so
                    // these blocks must run in this order.
                    for (int a = 0; a < paisP.ItemsSource.Count; a++)
                    {
                        if (((PaisCache)paisP.ItemsSource[a]).PD == Global.thisImovel.Pais)
                        {
                            paisP.SelectedIndex = a;
                            break;
                        }
                    }

                    // The district list is still null when no country matched
                    // Global.thisImovel.Pais.
                    if (distritoP.ItemsSource != null)
                    {
                        for (int a = 0; a < distritoP.ItemsSource.Count; a++)
                        {
                            var temp = (DistritoCache)distritoP.ItemsSource[a];
                            // PD is compared too, so a district code found in another country's
                            // list is not taken.
                            if (temp.DD == Global.thisImovel.Distrito && temp.PD == Global.thisImovel.Pais)
                            {
                                distritoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    // The district handler has already selected the first council. This loop
                    // replaces it with the stored council, which refills the parishes for that
                    // council.
                    if (concelhoP.ItemsSource != null)
                    {
                        for (int a = 0; a < concelhoP.ItemsSource.Count; a++)
                        {
                            var temp = (ConcelhoCache)concelhoP.ItemsSource[a];
                            if (temp.CC == Global.thisImovel.Concelho && temp.DD == Global.thisImovel.Distrito)
                            {
                                concelhoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    if (freguesiaP.ItemsSource != null)
                    {
                        for (int a = 0; a < freguesiaP.ItemsSource.Count; a++)
                        {
                            var temp = (FreguesiaCache)freguesiaP.ItemsSource[a];
                            if (temp.FF == Global.thisImovel.Freguesia && temp.CC == Global.thisImovel.Concelho && temp.DD == Global.thisImovel.Distrito)
                            {
                                freguesiaP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    // The zone list comes from the web call and not from the local database. On
                    // failure, the zone picker stays empty and an alert is shown, but the rest of
                    // the form is still filled.
                    if (await webcalls.GetZonasFromWeb(""))
                    {
                        zonaP.ItemsSource = Global.zonas;
                        // Zones display their plain Nome, not a language-specific property.
                        zonaP.ItemDisplayBinding = new Binding("Nome");
                        for (int a = 0; a < zonaP.ItemsSource.Count; a++)
                        {
                            if (((ZonaCache)zonaP.ItemsSource[a]).MyId == Global.thisImovel.Zona)
                            {
                                zonaP.SelectedIndex = a;
                                break;
                            }
                        }
                    }
                    else
                    {
                        DisplayAlert("Erro", "Aconteceu algo ao tentar carregar as zonas.", "Ok");
                    }
                    

                    // Objective, state, type, development and typology are each selected by
                    // matching MyId with the stored value. When nothing matches, the picker keeps
                    // no selection.
                    if (objectivoP.ItemsSource != null)
                    {
                        for (int a = 0; a < objectivoP.ItemsSource.Count; a++)
                        {
                            if (((ObjectivoCache)objectivoP.ItemsSource[a]).MyId == Global.thisImovel.Objectivo)
                            {
                                objectivoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    if (estadoP.ItemsSource != null)
                    {
                        for (int a = 0; a < estadoP.ItemsSource.Count; a++)
                        {
                            if (((EstadoCache)estadoP.ItemsSource[a]).MyId == Global.thisImovel.Estado)
                            {
                                estadoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    if (tipoP.ItemsSource != null)
                    {
                        for (int a = 0; a < tipoP.ItemsSource.Count; a++)
                        {
                            if (((ImovelTiposCache)tipoP.ItemsSource[a]).MyId == Global.thisImovel.Tipo)
                            {
                                tipoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    if (empreendimentoP.ItemsSource != null)
                    {
                        for (int a = 0; a < empreendimentoP.ItemsSource.Count; a++)
                        {
                            if (((EmpCache)empreendimentoP.ItemsSource[a]).MyId == Global.thisImovel.Empreendimento)
                            {
                                empreendimentoP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    if (tipologiaP.ItemsSource != null)
                    {
                        for (int a = 0; a < tipologiaP.ItemsSource.Count; a++)
                        {
                            if (((ImovelTipologiasCache)tipologiaP.ItemsSource[a]).MyId == Global.thisImovel.Tipologia)
                            {
                                tipologiaP.SelectedIndex = a;
                                break;
                            }
                        }
                    }

                    // The stored status is parsed straight into an index of the four options. For
                    // example, "3" selects Arquivado, and an empty string keeps index 0.
                    if (Global.thisImovel.ProspeccaoEstado != "")
                    {
                        estadoProspeccaoP.SelectedIndex = Int32.Parse(Global.thisImovel.ProspeccaoEstado);
                    }
                    

                    // An owner already placed in proprietarioEscolhido is kept; otherwise the
                    // loaded owner's id and name are copied in.
                    if (String.IsNullOrWhiteSpace(proprietarioEscolhido.Id))
                    {
                        proprietarioEscolhido.Id = Global.thisImovel.DadosPropId;
                        proprietarioEscolhido.Nome = Global.thisImovel.DadosProp;
                    }

                    proprietario.Text = proprietarioEscolhido.Nome;
                    // The price is shown exactly as stored. Any dots the user types are removed on
                    // save.
                    preco.Text = Global.thisImovel.Preco;
                    areautil.Text = Global.thisImovel.AreaUtil;
                    areabruta.Text = Global.thisImovel.AreaBruta;
                    areaprivada.Text = Global.thisImovel.AreaPrivada;
                    areaterreno.Text = Global.thisImovel.AreaTerreno;
                    local.Text = Global.thisImovel.Local;

                    morada.Text = Global.thisImovel.Morada;
                    cp1.Text = Global.thisImovel.CP1;
                    cp2.Text = Global.thisImovel.CP2;
                    textoPub.Text = Global.thisImovel.Descricao;
                    // The carousel now shows the loaded images, built from a fresh template.
                    view.ItemsSource = Global.thisImovel.imagens;
                    view.ItemTemplate = new DataTemplate(() => { return CarouselTemplate(); });

                    // Only "0" makes the form read-only. Any other value shows the Save and
                    // Angariar buttons and leaves the fields enabled.
                    if (canedit == "0")
                    {
                        preco.IsEnabled = false;
                        areautil.IsEnabled = false;
                        areaprivada.IsEnabled = false;
                        areabruta.IsEnabled = false;
                        areaterreno.IsEnabled = false;
                        local.IsEnabled = false;
                        morada.IsEnabled = false;
                        cp1.IsEnabled = false;
                        cp2.IsEnabled = false;
                        estadoProspeccaoP.IsEnabled = false;
                        paisP.IsEnabled = false;
                        distritoP.IsEnabled = false;
                        concelhoP.IsEnabled = false;
                        freguesiaP.IsEnabled = false;
                        zonaP.IsEnabled = false;
                        objectivoP.IsEnabled = false;
                        estadoP.IsEnabled = false;
                        empreendimentoP.IsEnabled = false;
                        tipoP.IsEnabled = false;
                        tipologiaP.IsEnabled = false;
                        proprietario.IsEnabled = false;
                        codigoButton.IsVisible = false;
                    }
                    else
                    {
                        guardarButton.IsVisible = true;
                        angariarButton.IsVisible = true;
                        // The owner field is used like a button: focusing it opens the picker,
                        // which writes to proprietarioEscolhido. GetDados runs once, so this handler is
                        // attached only once.
                        proprietario.Focused += (sender, e) =>
                        {
                            Navigation.PushAsync(new ListaEscolhaProprietarioPage(thisid));
                        };
                    }

                    // Stores the access value on the shared property, so it travels with
                    // Global.thisImovel.
                    Global.thisImovel.AcedeFicha = canedit;

                    // Attached here, after loading, so the map page opens with the loaded
                    // coordinates, name and address. Before this point the button does nothing.
                    geoButton.Clicked += (sender, e) =>
                    {
                        var editavel = false;

                        // Only "1" lets the map page edit, even though the else branch above also
                        // treats other values as editable.
                        if (canedit == "1")
                        {
                            editavel = true;
                        }

                        Navigation.PushAsync(new PickLocationProspeccaoPage(Global.thisImovel.Latitude, Global.thisImovel.Longitude, Global.thisImovel.Nome, Global.thisImovel.Morada, editavel));
                    };


                }
            }
            // Reached on success and on failure alike, so the overlay never stays up after
            // GetDados ends.
            loading.IsRunning = false;
			loadingLayout.IsVisible = false;
        }

        /// <summary>
        /// Applies the address in Global.tempMorada to the location pickers, locality and street.
        /// It walks the same country, district, council and parish order as GetDados, for the same
        /// cascade reason.
        /// </summary>
        public void SetCampos()
        {
            for (int a = 0; a < paisP.ItemsSource.Count; a++)
            {
                if (((PaisCache)paisP.ItemsSource[a]).PD == Global.tempMorada.Pais)
                {
                    paisP.SelectedIndex = a;
                    break;
                }
            }

            if (distritoP.ItemsSource != null)
            {
                for (int a = 0; a < distritoP.ItemsSource.Count; a++)
                {
                    var temp = (DistritoCache)distritoP.ItemsSource[a];
                    if (temp.DD == Global.tempMorada.Distrito && temp.PD == Global.tempMorada.Pais)
                    {
                        distritoP.SelectedIndex = a;
                        break;
                    }
                }
            }

            if (concelhoP.ItemsSource != null)
            {
                for (int a = 0; a < concelhoP.ItemsSource.Count; a++)
                {
                    var temp = (ConcelhoCache)concelhoP.ItemsSource[a];
                    if (temp.CC == Global.tempMorada.Concelho && temp.DD == Global.tempMorada.Distrito)
                    {
                        concelhoP.SelectedIndex = a;
                        // After the council handler refills the parishes, index 0 is selected
                        // first. If no stored parish matches below, the first parish stays
                        // selected.
                        freguesiaP.SelectedIndex = 0;
                        break;
                    }
                }
            }

            if (freguesiaP.ItemsSource != null)
            {
                for (int a = 0; a < freguesiaP.ItemsSource.Count; a++)
                {
                    var temp = (FreguesiaCache)freguesiaP.ItemsSource[a];
                    if (temp.FF == Global.tempMorada.Freguesia && temp.CC == Global.tempMorada.Concelho && temp.DD == Global.tempMorada.Distrito)
                    {
                        freguesiaP.SelectedIndex = a;
                        break;
                    }
                }
            }

            // Only locality and street are copied; the postal code and coordinates are left
            // unchanged.
            local.Text = Global.tempMorada.Localidade;
            morada.Text = Global.tempMorada.Morada;
            // Clearing the flag stops the next OnAppearing from applying the same address again.
            // The overlay raised in OnAppearing is also hidden here.
            Global.setupMorada = false;
            loading.IsRunning = false;
			loadingLayout.IsVisible = false;
        }

        //functions:

        public StackLayout CarouselTemplate()
        {
            // Builds each carousel item. Background.png is shown until the binding supplies an
            // image.
            CachedImage image = new CachedImage
            {
                Source = "Background.png",
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.8,
                IsOpaque = true,
            };
            // Each item in the carousel's ItemsSource must expose UrlIco. Its value replaces the
            // default source through the binding.
            image.SetBinding(CachedImage.SourceProperty, "UrlIco");

            StackLayout stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                Children =
                {
                    image
                }
            };

            // Wrapping the image in a StackLayout lets it fill the item's height, with the
            // transparent background showing the carousel's colour.
            return stack;
        }



    }
}
