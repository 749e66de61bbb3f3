/*
 * Builds a form page that collects the location, type, typology, state and areas of a property
 * prospect and submits them through WebCalls.CriarImovelProspeccao. The country, district,
 * municipality and parish pickers form a cascade: each selection handler loads the next level from
 * Global.database and replaces or clears the levels below it. Zones are fetched from the web each
 * time the page appears, while the other picker lists come from the local database in the
 * constructor. When Global.setupMorada is set on appearing, SetCampos copies Global.tempMorada
 * into the cascade and address fields, relying on each selection filling the next picker's list at
 * once. A shared overlay with an activity indicator is shown while work runs and hidden when it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
    /// <summary>
    /// Keeps every form control in a field so the constructor, the picker handlers, GetMoradas,
    /// SetCampos and CriarImovel all read and write the same instances.
    /// </summary>
    public class AdicionarImovelProspecccaoPage : ContentPage
    {
        JALVIROPicker estadoProspeccaoP;

        /// <summary>
        /// Top of the location cascade; its items are PaisCache rows whose PD code keys the
        /// district query and the address matching.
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
        JALVIROPicker proprietarioP;

        Entry local;
        Entry areautil;
        Entry areabruta;
        Entry areaterreno;
        Entry areaprivada;
        Entry morada;

        /// <summary>
        /// The postal code is held in two entries, cp1 and cp2, which are always read and sent as a
        /// pair.
        /// </summary>
        Entry cp1;
        Entry cp2;

        Entry proprietario;

        Switch aplicarCarac;

        Button guardarButton;

        /// <summary>
        /// Enabled only while both postal code parts hold non-blank text; a click opens the address
        /// list for that code.
        /// </summary>
        Button codigoButton;
        ActivityIndicator loading = new ActivityIndicator();

        /// <summary>
        /// Full-page layer placed over the form in the RelativeLayout; it is shown and hidden
        /// together with loading to signal work in progress.
        /// </summary>
        StackLayout loadingLayout;

        WebCalls webcalls;

        /// <summary>
        /// Builds every control, wires the picker cascade and lays out the page; only the local
        /// database is read here, and the zone list arrives later from OnAppearing.
        /// </summary>
        public AdicionarImovelProspecccaoPage()
        {
            webcalls = new WebCalls();
            BackgroundColor = Color.White;
            Title = AppResources.CriarProspecao;

            this.codigoButton = new Button
            {
                BackgroundColor = Color.Transparent,
                Image = "PesquisarDark.png",
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18,
                WidthRequest = 70,
                HeightRequest = 50,
            };
            // Both parts are checked again on click, so a press never navigates with a blank part,
            // even though the enabled state follows only cp2 edits.
            codigoButton.Clicked += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(cp1.Text) && !string.IsNullOrWhiteSpace(cp2.Text))
                {
                    Navigation.PushAsync(new ListaMoradasPage(cp1.Text, cp2.Text));
                }
            };
            this.estadoProspeccaoP = new JALVIROPicker(AppResources.EstadoProspecao);

            //----PAIS-----
            this.paisP = new JALVIROPicker(AppResources.Pais);
            // Only the country list is loaded here; the district, municipality and parish pickers
            // have no list until the cascade handlers fill them, which is why later loops test
            // their ItemsSource for null.
            List<PaisCache> paises = Global.database.GetPaises().ToList();
            paisP.ItemsSource = paises;
            // The binding path is "Nome" followed by Global.language, so with a suffix X each
            // cached row is shown through its NomeX property.
            this.paisP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            // Picking a country replaces the district list and empties the municipality and parish
            // lists, so no selection from another country is kept.
            this.paisP.SelectedIndexChanged += (sender, e) =>
            {
                PaisCache p = this.paisP.SelectedItem as PaisCache;
                if (p != null)
                {
                    // Districts are queried by the selected country's PD code.
                    List<DistritoCache> distr = Global.database.GetDistritos(p.PD).ToList();
                    this.distritoP.ItemsSource = distr;
                    this.concelhoP.ItemsSource = null;
                    this.freguesiaP.ItemsSource = null;
                }
            };

            //----DISTRITO-----
            this.distritoP = new JALVIROPicker(AppResources.Distrito);
            this.distritoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            // Picking a district reloads municipalities by its DD code and empties the parish
            // list, so no parish from the previous municipality remains selectable.
            this.distritoP.SelectedIndexChanged += (sender, e) =>
            {
                DistritoCache p = this.distritoP.SelectedItem as DistritoCache;
                if (p != null)
                {
                    List<ConcelhoCache> conc = Global.database.GetConcelhos(p.DD).ToList();
                    this.concelhoP.ItemsSource = conc;
                    this.freguesiaP.ItemsSource = null;
                }
            };

            //----CONCELHO-----
            this.concelhoP = new JALVIROPicker(AppResources.Concelho);
            this.concelhoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            this.concelhoP.SelectedIndexChanged += (sender, e) =>
            {
                ConcelhoCache p = this.concelhoP.SelectedItem as ConcelhoCache;
                if (p != null)
                {
                    // Parishes are queried by the municipality code CC together with its district
                    // code DD.
                    List<FreguesiaCache> freg = Global.database.GetFreguesias(p.CC, p.DD).ToList();
                    this.freguesiaP.ItemsSource = freg;
                }
            };

            //----FREGUESIAS/UNIAO-----
            this.freguesiaP = new JALVIROPicker(AppResources.Freguesia);
            // The parish picker has no handler of its own; its list is set only by the
            // municipality handler above.
            this.freguesiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            //----ZONA-----
            this.zonaP = new JALVIROPicker(AppResources.Zona);

            //----IMOVEL TIPO-----
            this.tipoP = new JALVIROPicker(AppResources.TipoImovel);
            // Type, typology and state lists are loaded once here; CriarImovel maps the picker
            // positions back onto fresh results of these same queries, so both loads must return
            // rows in the same order.
            List<ImovelTiposCache> imovelTipos = Global.database.GetImovelTipos().ToList();
            tipoP.ItemsSource = imovelTipos;
            this.tipoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            //----IMOVEL TIPOLOGIA-----
            this.tipologiaP = new JALVIROPicker(AppResources.Tipologia);
            List<ImovelTipologiasCache> tipologias = Global.database.GetTipologias().ToList();
            tipologiaP.ItemsSource = tipologias;
            this.tipologiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            //----ESTADO-----
            this.estadoP = new JALVIROPicker(AppResources.Estado);
            List<EstadoCache> estados = Global.database.GetEstados().ToList();
            estadoP.ItemsSource = estados;
            this.estadoP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            //---- AREAS ---
            this.areautil = new Entry
            {
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                TextColor =Global.JALVIROBlueColor,
            };
            // The four area entries use the telephone keypad for digit input; their text is sent
            // as typed, with no parsing or range check on this page.
            this.areabruta = new Entry
            {
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
            };
            this.areaterreno = new Entry
            {
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor
            };
            this.areaprivada = new Entry
            {
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor
            };

            //----MORADAS-----
            this.local = new Entry
            {
                Placeholder= AppResources.Localidade,
                HeightRequest = 50,
                WidthRequest=150,
                TextColor = Global.JALVIROBlueColor,
            };
            this.morada = new Entry
            {
                Placeholder = AppResources.Morada,
                HeightRequest = 50,
                WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
            };
            // First part of the postal code; cp1 and cp2 go separately both to the address search
            // and to CriarImovelProspeccao.
            this.cp1 = new Entry
            {
                Placeholder = AppResources.CodigoPostal,
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                WidthRequest = 90,
                TextColor = Global.JALVIROBlueColor,
            };
            this.cp2 = new Entry
            {
                Placeholder = "",
                Keyboard = Keyboard.Telephone,
                HeightRequest = 50,
                WidthRequest = 70,
                TextColor = Global.JALVIROBlueColor,
            };
            // Only edits in cp2 update the search button, so after a cp1 edit the button keeps the
            // state set by the last cp2 change until the next one.
            cp2.TextChanged += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(cp1.Text) && !string.IsNullOrWhiteSpace(cp2.Text))
                {
                    codigoButton.IsEnabled = true;
                }
                else
                {
                    codigoButton.IsEnabled = false;
                }
            };
            // Postal code row: cp1, a dash label, cp2 and the search button side by side.
            var l = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    cp1,new Label{Text ="-",FontSize=11,TextColor=Color.Silver,VerticalTextAlignment=TextAlignment.Center },
                    cp2,codigoButton
                }
            };

            // Two equal star columns and two auto rows; each child is added as (view, column,
            // row), so useful and gross area fill the first row and land and private gross area
            // the second.
            Grid p = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                   new RowDefinition { Height = GridLength.Auto },
                   new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                },
                Children = {
                    {
                        new StackLayout
                        {
                            Children={
                                new Label{Text=AppResources.AreaUtil,FontSize=11,TextColor=Color.Silver},
                                areautil
                            }
                        }, 0, 0
                    },
                    {
                        new StackLayout
                        {
                            Children={
                                new Label{Text=AppResources.AreaBruta,FontSize=11,TextColor=Color.Silver},
                                areabruta
                            }
                        }, 1, 0
                    },
                    {
                        new StackLayout
                        {
                            Children={
                                new Label{Text=AppResources.AreaTerreno,FontSize=11,TextColor=Color.Silver},
                                areaterreno
                            }
                        }, 0, 1
                    },
                    {
                        new StackLayout
                        {
                            Children={
                                new Label{Text=AppResources.AreaBrutaPrivada,FontSize=11,TextColor=Color.Silver},
                                areaprivada
                            }
                        }, 1, 1
                    }
                }

            };
            // Wraps the area grid with padding so it sits inside the areas block.
            StackLayout carac = new StackLayout
           {
               Spacing = 10,
               Padding = new Thickness(10, 20, 10, 10),
               Children = { p }
           };

            // Starts off; CriarImovel sends its state as "1" when toggled and "0" otherwise.
            aplicarCarac = new Switch { IsToggled = false };
            // Attaches a platform effect looked up by its resolution name to colour the switch.
            aplicarCarac.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));

            StackLayout switchAplicar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new Label { Text = AppResources.AplicarCaracteristicasDaZona, FontSize = 11, TextColor = Color.Silver, VerticalTextAlignment = TextAlignment.Center }, aplicarCarac }
            };
                

            // Location controls in display order: cascade pickers, zone, locality, street address,
            // postal code row and the zone characteristics switch.
            List<View> boxLocalizacao = new List<View>
            {
                paisP, distritoP, concelhoP, freguesiaP, zonaP, local, morada, l, switchAplicar
            };
            JALVIROLayoutBlock blockLocalizacao = new JALVIROLayoutBlock(AppResources.Localizacao, boxLocalizacao);

            List<View> boxOutro = new List<View>
            {
                tipoP, tipologiaP, estadoP
            };
            // The type, typology and state block is built with an empty title.
            JALVIROLayoutBlock blockOutros = new JALVIROLayoutBlock("", boxOutro);
            

            List<View> boxCaracteristicas = new List<View>
            {
                carac
            };
            // The areas block holds only the padded grid.
            JALVIROLayoutBlock blockCaracteristicas = new JALVIROLayoutBlock(AppResources.Area, boxCaracteristicas);

            guardarButton = new Button
            {
                Text = AppResources.Criar,
                FontAttributes = FontAttributes.Bold,
                FontSize=18,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                HeightRequest = 50,
                Margin = new Thickness(20, 5),
            };
            // Saving goes through CriarImovel, which shows the overlay and posts the form.
            guardarButton.Clicked += (sender, e) =>
            {
                CriarImovel();
            };
            // Blocks appear in this order: type, typology and state first, then location, then
            // areas.
            StackLayout stackInsert = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                Spacing = 20,
                Children = { blockOutros, blockLocalizacao, blockCaracteristicas }
            };

            // The save button sits outside the ScrollView, so it stays below the scrolled form
            // rather than scrolling with it.
            StackLayout st = new StackLayout()
            {
                Spacing = 0,
                Children =
                    {
                        new ScrollView
                        {
                            Content = stackInsert
                        },
                        new StackLayout
                        {
                            Padding = 5,
                            Children = { guardarButton },
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }
                    }
            };

            // An alpha of 0 makes this layer's background fully transparent; only the centred
            // activity indicator is seen when it is visible.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };
            // Replaces the instance created by the field initializer; this is the one placed in
            // the overlay and toggled by the other methods.
            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);
            var layout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The form fills the whole parent at the origin.
            layout.Children.Add(st, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));
            // The overlay gets the same size and position and is added second, so it is laid over
            // the form.
            layout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));

            this.Content = layout;

            // Both postal code entries are still empty at this point, so this always leaves the
            // search button disabled until cp2 changes.
            if (!string.IsNullOrWhiteSpace(cp1.Text) && !string.IsNullOrWhiteSpace(cp2.Text))
            {
                codigoButton.IsEnabled = true;
            }
            else
            {
                codigoButton.IsEnabled = false;
            }
            // The overlay starts hidden; OnAppearing shows it before any loading.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        /// <summary>
        /// Runs on first display and again whenever the page becomes visible, such as after a page
        /// pushed from here is popped, so zones are reloaded on each visit.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            // GetZonas is async void and is not awaited; it hides the overlay itself when it
            // finishes.
            GetZonas();
            // When the flag is set, SetCampos runs at once in this call and clears the flag, so
            // later appearances do not refill the fields.
            if (Global.setupMorada)
            {
                loading.IsRunning = true;
                loadingLayout.IsVisible = true;
                SetCampos();
            }
            
        }

        /// <summary>
        /// Loads zones from the web only when the login check passes, binds them to the zone picker
        /// and hides the overlay on every path.
        /// </summary>
        public async void GetZonas()
        {
            if(await Global.CheckLogged())
            {
                // On success the zones are read from Global.zonas, the same list CriarImovel later
                // indexes with the zone picker position.
                bool sucesso = await webcalls.GetZonasFromWeb("");
                if (sucesso)
                {
                    // Zone rows are shown through their plain Nome property, with no language
                    // suffix.
                    zonaP.ItemsSource = Global.zonas;
                    zonaP.ItemDisplayBinding = new Binding("Nome");
                }
                else
                {
                    // The error alert is not awaited, so the overlay below is hidden while the
                    // alert is still open.
                    DisplayAlert(AppResources.TituloErroAlerta,AppResources.CorpoErroZonasAlerta,"Ok");
                }
            }
            // Reached also when CheckLogged returns false, so the overlay never stays up after a
            // failed login check.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

        /// <summary>
        /// Looks up addresses for the postal code, then selects the matching country, district,
        /// municipality and parish and fills the locality, with the same matching as SetCampos.
        /// </summary>
        public async void GetMoradas()
        {
            if (await Global.CheckLogged())
            {
                // Runs the postal code lookup on the two code parts; on success the result is read
                // back through Global.tempMorada, set to the first address found.
                bool sucesso = await webcalls.getMorada(cp1.Text, cp2.Text);
                if (sucesso)
                {
                    Global.tempMorada = Global.tempMoradas.FirstOrDefault();
                    // Selecting the matching country fires the country handler, which fills the
                    // district list; the loops below depend on that happening before they read it.
                    for (int i = 0; i < paisP.ItemsSource.Count; i++)
                    {
                        if (((PaisCache)paisP.ItemsSource[i]).PD == Global.tempMorada.Pais)
                        {
                            paisP.SelectedIndex = i;
                            break;
                        }
                    }
                    // The district list is still null when no country was ever selected, in which
                    // case this level is skipped.
                    if (distritoP.ItemsSource != null)
                    {
                        for (int i = 0; i < distritoP.ItemsSource.Count; i++)
                        {
                            DistritoCache dis = (DistritoCache)distritoP.ItemsSource[i];
                            // A district matches only when both its DD and its PD agree with the
                            // address.
                            if (dis.DD == Global.tempMorada.Distrito && dis.PD == Global.tempMorada.Pais)
                            {
                                distritoP.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    // Only reached with a list once a district selection has filled it through the
                    // district handler.
                    if (concelhoP.ItemsSource != null)
                    {
                        for (int i = 0; i < concelhoP.ItemsSource.Count; i++)
                        {
                            ConcelhoCache con = (ConcelhoCache)concelhoP.ItemsSource[i];
                            if (con.CC == Global.tempMorada.Concelho && con.DD == Global.tempMorada.Distrito)
                            {
                                concelhoP.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    // A parish matches only when FF, CC and DD all agree with the address.
                    if (freguesiaP.ItemsSource != null)
                    {
                        for (int i = 0; i < freguesiaP.ItemsSource.Count; i++)
                        {
                            FreguesiaCache fre = (FreguesiaCache)freguesiaP.ItemsSource[i];
                            if (fre.FF == Global.tempMorada.Freguesia && fre.CC == Global.tempMorada.Concelho && fre.DD == Global.tempMorada.Distrito)
                            {
                                freguesiaP.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    // Only the locality is copied here; the street address entry is left as it
                    // was.
                    local.Text = Global.tempMorada.Localidade;
                }
            }
        }

        /// <summary>
        /// Gathers the selected codes and ids as strings, leaving "" for any picker with no
        /// selection, posts them with the text fields and closes the page on success.
        /// </summary>
        public async void CriarImovel()
        {
            // The overlay stays up until the web call returns, success or not.
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            string p = "";
            string d = "";
            string c = "";
            string zona = "";
            string os = "";
            string freguesia = "";
            string tipo = "";
            string est = "";
            string t = "";
            // These explicit casts succeed only when each database getter returns a List instance.
            List<PaisCache> paises = (List<PaisCache>)Global.database.GetPaises();
            List<DistritoCache> distritos = (List<DistritoCache>)Global.database.GetDistritos();
            List<ConcelhoCache> concelho = (List<ConcelhoCache>)Global.database.GetConcelhos();
            List<FreguesiaCache> freguesias = (List<FreguesiaCache>)Global.database.GetFreguesias();
            List<ObjectivoCache> objectivos = (List<ObjectivoCache>)Global.database.GetObjectivos();
            List<EstadoCache> estados = (List<EstadoCache>)Global.database.GetEstados();
            List<ImovelTiposCache> tipos = (List<ImovelTiposCache>)Global.database.GetImovelTipos();
            List<ImovelTipologiasCache> tipologias = (List<ImovelTipologiasCache>)Global.database.GetTipologias();
            // SelectedIndex is -1 with nothing chosen, so p stays "" in that case.
            if (paisP.SelectedIndex >= 0)
            {
                foreach (PaisCache pais in paises)
                {
                    // The country is matched by its code against the selected item, since the
                    // picker displays "Nome" + Global.language rather than Nome.
                    if (pais.PD == ((PaisCache)paisP.SelectedItem).PD)
                    {
                        p = pais.PD;
                    }
                }
            }
            // For example, a selected district with DD "11" makes the loop set d to "11" from any
            // cached district with that code, so d ends up equal to the selected district's DD.
            if (distritoP.SelectedIndex >= 0)
            {
                foreach (DistritoCache dist in distritos)
                {
                    // The selected row is read from the picker's own list by its index.
                    DistritoCache actual = (DistritoCache)distritoP.ItemsSource[distritoP.SelectedIndex];
                    if (dist.DD == actual.DD)
                    {
                        d = dist.DD;
                    }
                }
            }
            if (concelhoP.SelectedIndex >= 0)
            {
                foreach (ConcelhoCache conc in concelho)
                {
                    // Both CC and DD are compared, but only the CC part is kept in c; the district
                    // code travels separately in d.
                    ConcelhoCache actual = (ConcelhoCache)concelhoP.ItemsSource[concelhoP.SelectedIndex];
                    if (conc.CC == actual.CC && conc.DD == actual.DD)
                    {
                        c = conc.CC;
                    }
                }
            }
            // The parish is matched on all three codes, and only its FF code is kept.
            if (freguesiaP.SelectedIndex >= 0)
            {
                foreach (FreguesiaCache freg in freguesias)
                {
                    FreguesiaCache actual = (FreguesiaCache)freguesiaP.ItemsSource[freguesiaP.SelectedIndex];
                    if (freg.CC == actual.CC && freg.DD == actual.DD && freg.FF == actual.FF)
                    {
                        // The parish code goes into freguesia and the zone id into zona, matching the
                        // argument order of CriarImovelProspeccao below.
                        freguesia = freg.FF;
                    }
                }
            }
            if (zonaP.SelectedIndex >= 0)
            {
                // The zone position indexes Global.zonas directly, which stays aligned with the
                // picker as long as Global.zonas is the list GetZonas bound.
                zona = Global.zonas[zonaP.SelectedIndex].MyId.ToString();
            }
            if (estadoP.SelectedIndex >= 0)
            {
                // The picker position indexes the freshly loaded estados list, e.g. the third
                // state shown (index 2) sends estados[2].MyId.
                est = estados[estadoP.SelectedIndex].MyId.ToString();
            }
            if (tipoP.SelectedIndex >= 0)
            {
                tipo = tipos[tipoP.SelectedIndex].MyId.ToString();
            }
            if (tipologiaP.SelectedIndex >= 0)
            {
                t = tipologias[tipologiaP.SelectedIndex].MyId.ToString();
            }

            // The switch state is sent as a string flag.
            string aplicarCaract = "0";
            if (aplicarCarac.IsToggled)
            {
                aplicarCaract = "1";
            }

            // os is still "" here; the postal code parts, address, locality and areas are sent as
            // the entries hold them.
            bool sucesso = await webcalls.CriarImovelProspeccao(p, d, c, freguesia, zona, cp1.Text, cp2.Text, morada.Text, local.Text, os, tipo, t, est, areautil.Text, areabruta.Text, areaprivada.Text, areaterreno.Text, aplicarCaract);
            if (sucesso)
            {
                // PopAsync is not awaited, so the overlay is hidden right after the navigation
                // starts.
                Navigation.PopAsync(true);
            }
            else
            {
                DisplayAlert("Erro", "Aconteceu algo ao tentar guardar o proprietário. Tente de novo", "Ok");
            }
            // Reached on both outcomes, so the overlay is always hidden once the call returns.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

        /// <summary>
        /// Applies Global.tempMorada to the location cascade and the locality and address entries,
        /// relying on each selection firing its handler to fill the next list, then clears
        /// Global.setupMorada and hides the overlay.
        /// </summary>
        public void SetCampos()
        {
            // Setting the country index fires the country handler, which loads the district list
            // read just below.
            for (int i = 0; i < paisP.ItemsSource.Count; i++)
            {
                if (((PaisCache)paisP.ItemsSource[i]).PD == Global.tempMorada.Pais)
                {
                    paisP.SelectedIndex = i;
                    break;
                }
            }
            // Skipped when no country matched and no district list was ever loaded.
            if (distritoP.ItemsSource != null)
            {
                for (int i = 0; i < distritoP.ItemsSource.Count; i++)
                {
                    DistritoCache dis = (DistritoCache)distritoP.ItemsSource[i];
                    if (dis.DD == Global.tempMorada.Distrito && dis.PD == Global.tempMorada.Pais)
                    {
                        distritoP.SelectedIndex = i;
                        break;
                    }
                }
            }
            if (concelhoP.ItemsSource != null)
            {
                for (int i = 0; i < concelhoP.ItemsSource.Count; i++)
                {
                    ConcelhoCache con = (ConcelhoCache)concelhoP.ItemsSource[i];
                    if (con.CC == Global.tempMorada.Concelho && con.DD == Global.tempMorada.Distrito)
                    {
                        concelhoP.SelectedIndex = i;
                        // Preselects the first parish right after the municipality handler fills
                        // the list; if no parish in the loop below matches, this first entry stays
                        // selected.
                        freguesiaP.SelectedIndex = 0;
                        break;
                    }
                }
            }
            // The final parish match overrides the first-entry preselection when the address codes
            // are found.
            if (freguesiaP.ItemsSource != null)
            {
                for (int i = 0; i < freguesiaP.ItemsSource.Count; i++)
                {
                    FreguesiaCache fre = (FreguesiaCache)freguesiaP.ItemsSource[i];
                    if (fre.FF == Global.tempMorada.Freguesia && fre.CC == Global.tempMorada.Concelho && fre.DD == Global.tempMorada.Distrito)
                    {
                        freguesiaP.SelectedIndex = i;
                        break;
                    }
                }
            }
            // Fills address fields from Global.tempMorada.Localidade and Morada.
            this.local.Text = Global.tempMorada.Localidade;
            this.morada.Text = Global.tempMorada.Morada;
            // Cleared so the next OnAppearing does not apply the same address again.
            Global.setupMorada = false;
            // Hides the overlay that OnAppearing showed for this step.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
