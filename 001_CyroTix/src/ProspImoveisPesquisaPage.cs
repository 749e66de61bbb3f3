/*
 * A search-filter form page that collects property-search or contact-search criteria and stores
 * them in static fields on Global before popping itself off the navigation stack. The isItImoveis
 * string passed to the constructor chooses which sections are shown and which save routine the
 * search button runs. Country, district, concelho and freguesia pickers cascade: each selection
 * reloads the next picker's list from Global.database and empties the ones below it. On every
 * appearance SetFields reads the Global values back and reselects the matching items, so reopening
 * the page shows the last search. A transparent overlay holding an ActivityIndicator is shown
 * while a search is being saved.
 */
namespace CyroTix {
	using System;
	using System.Collections.Generic;
	using Xamarin.Forms;
	using System.Linq;
	
	
	public class ProspImoveisPesquisaPage : ContentPage {
		
		/// <summary>
		/// Its items are added by hand in a fixed order, and the selected index itself, not an id,
		/// is what gets stored as the prospecting-state filter.
		/// </summary>
		private JALVIROPicker estadoProspeccaoP;
		
		/// <summary>
		/// Top of the location cascade: choosing a country fills distritoP, and choosing a district
		/// fills concelhoP, which in turn fills freguesiaP.
		/// </summary>
		private JALVIROPicker paisP;
		
		private JALVIROPicker distritoP;
		
		private JALVIROPicker concelhoP;
		
		private JALVIROPicker freguesiaP;
		
		private JALVIROPicker objectivoP;
		
		private JALVIROPicker tipoP;
		
		private JALVIROPicker tipologiaP;
		
		private JALVIROPicker estadoP;

		private JALVIROPicker agenciaP;

		private JALVIROPicker proprietarioP;

		/// <summary>
		/// Its item order maps to the stored sort value, which is SelectedIndex + 1.
		/// </summary>
		private JALVIROPicker ordenar;

		private Entry nome;

		private Entry contacto;

		private Entry minPreco;

		private Entry maxPreco;

		private Entry bi;

		private Entry contribuinte;

		/// <summary>
		/// Replaced by a new instance in the constructor before it is added to loadingLayout.
		/// </summary>
		private ActivityIndicator loading = new ActivityIndicator();

		private Switch foto;

        /// <summary>
        /// Full-page overlay stacked above the form; it is visible only while a save routine runs.
        /// </summary>
        private StackLayout loadingLayout;

        private WebCalls webcalls;

        /// <summary>
        /// Mode flag kept from the constructor; the search button and the section visibility both
        /// branch on its value.
        /// </summary>
        private String isImovel;

		
		/// <summary>
		/// Builds every control, fills the static pickers from the local database, lays out the
		/// sections, then hides or shows them according to isItImoveis. The ordering picker gets
		/// its items only at the end, through AddOrdenar.
		/// </summary>
		public ProspImoveisPesquisaPage(string isItImoveis) {
            isImovel = isItImoveis;
            webcalls = new WebCalls();
            BackgroundColor = Color.White;
            Title = AppResources.PesquisaAvancada;

            // These four items have no ids behind them, so their order is what SavePesquisaImovel
            // stores and SetFields parses back.
            estadoProspeccaoP = new JALVIROPicker(AppResources.EstadoProspecao);
            estadoProspeccaoP.Items.Add(AppResources.NaoContactado);
            estadoProspeccaoP.Items.Add(AppResources.ProspeccaoEmCurso);
            estadoProspeccaoP.Items.Add(AppResources.PendenteDeAngariacao);
            estadoProspeccaoP.Items.Add(AppResources.Arquivado);

            paisP = new JALVIROPicker(AppResources.Pais);

            // ItemsSource is assigned before the SelectedIndexChanged handler is attached, so
            // filling the list does not run the cascade.
            List<PaisCache> listaP = Global.database.GetPaises().ToList();
            paisP.ItemsSource = listaP;
            // The displayed property name is built at runtime from "Nome" plus Global.language, so
            // the cached types need a property with that composed name for the current language.
            paisP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            // The handler reads distritoP, concelhoP and freguesiaP through the fields when it
            // fires, so it still works although those pickers are created further down.
            paisP.SelectedIndexChanged += (sender, e) => {
                PaisCache item = paisP.SelectedItem as PaisCache;
                if (item != null)
                {
                    // Districts are looked up by the selected country's PD code.
                    List<DistritoCache> listaD = Global.database.GetDistritos(item.PD).ToList();
                    distritoP.ItemsSource = listaD;
                    // Clearing the two lower lists stops a concelho or freguesia from the previous
                    // country staying selectable under the new one.
                    concelhoP.ItemsSource = null;
                    freguesiaP.ItemsSource = null;
                }
            };
            
            distritoP = new JALVIROPicker(AppResources.Distrito);
            distritoP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            distritoP.SelectedIndexChanged += (sender, e) => {
                DistritoCache item = distritoP.SelectedItem as DistritoCache;
                if (item != null)
                {
                    // Concelhos are looked up by the selected district's DD code; freguesiaP is
                    // emptied because its list belonged to the old concelho.
                    List<ConcelhoCache> listaC = Global.database.GetConcelhos(item.DD).ToList();
                    concelhoP.ItemsSource = listaC;
                    freguesiaP.ItemsSource = null;
                }
            };

            concelhoP = new JALVIROPicker(AppResources.Concelho);
            concelhoP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            concelhoP.SelectedIndexChanged += (sender, e) => {
                ConcelhoCache item = concelhoP.SelectedItem as ConcelhoCache;
                if (item != null)
                {
                    // Freguesias are looked up by the concelho code together with its district
                    // code, because the CC code alone is matched with DD everywhere else in this
                    // page.
                    List<FreguesiaCache> listaF = Global.database.GetFreguesias(item.CC,item.DD).ToList();
                    freguesiaP.ItemsSource = listaF;
                }
            };
            
            freguesiaP = new JALVIROPicker(AppResources.Freguesia);
            freguesiaP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            
            tipoP = new JALVIROPicker(AppResources.TipoImovel);

            List<ImovelTiposCache> listaT = Global.database.GetImovelTipos().ToList();
            tipoP.ItemsSource = listaT;
            tipoP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            
            tipologiaP = new JALVIROPicker(AppResources.Tipologia);

            List<ImovelTipologiasCache> listaTi = Global.database.GetTipologias().ToList();
            tipologiaP.ItemsSource = listaTi;
            tipologiaP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            
            estadoP = new JALVIROPicker(AppResources.Estado);

            List<EstadoCache> listaE = Global.database.GetEstados().ToList();
            estadoP.ItemsSource = listaE;
            estadoP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            
            objectivoP = new JALVIROPicker(AppResources.Objectivo);

            List<ObjectivoCache> listaO = Global.database.GetObjectivos().ToList();
            objectivoP.ItemsSource = listaO;
            objectivoP.ItemDisplayBinding = new Binding("Nome" + Global.language, BindingMode.OneWay, null, null, null, null);
            
            // The telephone keyboard gives a numeric-style keypad, but the text is still stored
            // exactly as typed.
            minPreco = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
				Keyboard = Keyboard.Telephone,
			};
			
			maxPreco = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
				Keyboard = Keyboard.Telephone,
			};
			
			nome = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			
			contacto = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
				Keyboard = Keyboard.Telephone,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			
			bi = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
				Keyboard = Keyboard.Telephone,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			
			contribuinte = new Entry {
				HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			
			ordenar = new JALVIROPicker(AppResources.Ordenar);
			
            // Two star columns of 0.5 each split the row evenly, placing minimum and maximum price
            // side by side.
            Grid grid2C1R = new Grid
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                            {
                                new RowDefinition{Height = GridLength.Auto},
                            },
                    ColumnDefinitions =
                            {
                                new ColumnDefinition{ Width = new GridLength(0.5, GridUnitType.Star)},
                                new ColumnDefinition{ Width = new GridLength(0.5, GridUnitType.Star)},
                            },

                    Children =
                          {
                              {
                                    new StackLayout{Children={
                                        new Label() { Text=AppResources.PriceMin,FontSize=11,TextColor= Color.Silver},
                                        minPreco
                                    }},0,0
                              },
                              {
                                    new StackLayout{Children={
                                        new Label() { Text=AppResources.PriceMax,FontSize=11,TextColor= Color.Silver},
                                        maxPreco
                                    }},1,0
                              }
                          }

                };
			// The price section is one of the blocks hidden in contact mode.
			StackLayout Preco = new StackLayout {Spacing=10,Padding=new Thickness(10,20,10,10),Children = {
				new Label() { Text=AppResources.Preco,FontSize=20,FontAttributes=FontAttributes.Bold},
				grid2C1R
			}};
			// Personal-data fields are read only by SavePesquisaContacto, and this section is
			// visible only in contact mode.
			StackLayout Dados = new StackLayout {Spacing=10,Padding=10,Children = {
				new Label() { Text=AppResources.DadosPessoais,FontSize=20,FontAttributes=FontAttributes.Bold},
				new StackLayout {  Children = {
                    new StackLayout {Children={
                        new Label() { Text=AppResources.Nome,FontSize=11,TextColor= Color.Silver},
                        nome
                    }},
                    new StackLayout {Children={
                        new Label() { Text=AppResources.Contacto,FontSize=11,TextColor= Color.Silver},
                        contacto
                    }},
                }},
                new StackLayout {  Children = {
                    new StackLayout { Spacing=10,Children={
                        new Label() { Text=AppResources.BI,FontSize=11,TextColor= Color.Silver},
                        bi
                    }},
                    new StackLayout { Spacing=10,Children={
                        new Label() { Text=AppResources.Contribuinte,FontSize=11,TextColor= Color.Silver},
                        contribuinte
                    }}
                }}
            }};
			
			StackLayout Outros = new StackLayout {Spacing=20,Padding=new Thickness(15,20,15,10),HorizontalOptions=LayoutOptions.FillAndExpand,Children = {
				new Label() { Text= AppResources.Ordenar,FontSize=11,TextColor=Global.JALVIROSilverColor,FontAttributes=FontAttributes.Bold,HorizontalOptions=LayoutOptions.StartAndExpand,VerticalTextAlignment=TextAlignment.Center},
				ordenar
			}};
			
			// Starts off, so by default photos are not required.
			foto = new Switch{HorizontalOptions=LayoutOptions.EndAndExpand,IsToggled=false };
            // Effect.Resolve looks the effect up by its registered group-and-name id; the switch
            // still works without the styling if none is registered.
            foto.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));
			StackLayout ComFotos = new StackLayout {Spacing=20,Orientation = StackOrientation.Horizontal,Padding=new Thickness(15,20,15,10),HorizontalOptions=LayoutOptions.FillAndExpand,Children = {
				new Label() { Text= AppResources.ComFotos,FontSize=18,FontAttributes=FontAttributes.Bold,HorizontalOptions=LayoutOptions.StartAndExpand,VerticalTextAlignment=TextAlignment.Center},
				foto
			}};


            // Each JALVIROLayoutBlock groups a titled set of views; block1 and block2 are hidden
            // in contact mode.
            List<View> list1 = new List<View>()
                { estadoProspeccaoP};
            var block1 = new JALVIROLayoutBlock(AppResources.EmProspecao, list1);

            List<View> list2 = new List<View>()
                { paisP, distritoP, concelhoP, freguesiaP};
            var block2 = new JALVIROLayoutBlock(AppResources.Localizacao, list2);
            

            List<View> list3 = new List<View>()
                { objectivoP, estadoP};
            var block3 = new JALVIROLayoutBlock(AppResources.Objectivo, list3);

            List<View> list4 = new List<View>()
                { tipoP, tipologiaP};
            var block4 = new JALVIROLayoutBlock(AppResources.TipoImovel, list4);

            // estadoP is also listed in block3, so it is handed to two layout blocks.
            List<View> list6 = new List<View>()
                { estadoP};
            var block6 = new JALVIROLayoutBlock(AppResources.Estado, list6);

            var btnPesquisar = new Button
            {
                Text = AppResources.Pesquisar,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5)
            };
            // Only the exact string "0" runs the property search; any other value, null included,
            // saves the contact fields instead.
            btnPesquisar.Clicked += (sender, e) => {
                if (isImovel == "0")
                {
                    SavePesquisaImovel();
                } else
                {
                    SavePesquisaContacto();
                }

                
            };

            var btnLimpar = new Button
            {
                Text = AppResources.Limpar,
                BackgroundColor = Color.FromRgb(250,250,250),
                TextColor = Color.Gray,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 5, 5, 5)
            };
            // Resets the controls and the matching Global search values, so the next property
            // search starts unfiltered from page 1 when the user searches again.
            btnLimpar.Clicked += (sender, e) => {
                objectivoP.SelectedItem = -1;
                tipoP.SelectedIndex = -1;
                tipologiaP.SelectedIndex = -1;
                minPreco.Text = "";
                maxPreco.Text = "";
                estadoProspeccaoP.SelectedIndex = -1;
                estadoP.SelectedIndex = -1;
                paisP.SelectedIndex = -1;
                distritoP.SelectedIndex = -1;
                concelhoP.SelectedIndex = -1;
                freguesiaP.SelectedIndex = -1;
                // The dependent lists are emptied because their contents depended on the
                // now-cleared country, district and concelho.
                distritoP.ItemsSource = null;
                concelhoP.ItemsSource = null;
                freguesiaP.ItemsSource = null;
                foto.IsToggled = false;
                // Index 0 is the first sort option, which corresponds to the stored value "1" set
                // below.
                ordenar.SelectedIndex = 0;
                if (foto.IsToggled == true)
                {
                    Global.CurrentFotoOrNot = "1";
                }
                Global.CurrentOrdenar = "1";
                ordenar.SelectedIndex = 0;
                // Resetting page, isLoadingList and haMais restarts the paging state kept on
                // Global.
                Global.page = 1;
                Global.isLoadingList = false;
                Global.haMais = false;
                Global.CurrentPaisSearch = "";
                Global.CurrentDistritoSearch = "";
                Global.CurrentConcelhoSearch = "";
                Global.CurrentFreguesiaSearch = "";
                Global.CurrentTipoSearch = "";
                Global.CurrentEstadoProspSearch = "";
                Global.CurrentObjectivoSearch = "";
                Global.CurrentOrdenar = "1";
                Global.CurrentTipologiaSearch = "";
                Global.CurrentEstadoSearch = "";
                Global.CurrentFotoOrNot = "0";
                Global.CurrentMinPreco = "";
                Global.CurrentMaxPreco = "";
            };
			
			// The section order here is the order they appear in the scroll view.
			var Base = new StackLayout {HorizontalOptions = LayoutOptions.FillAndExpand,Padding=10,
                Spacing=20,
                Children = { Dados, block1, block2, block3, block4, block6, Preco, ComFotos, Outros}
            };

            // The scrolling form and the button row share one stack, so Limpar and Pesquisar stay
            // below the scrolled content.
            StackLayout Base2 = new StackLayout {Spacing=0,Children={
                new ScrollView {Content=Base},
                new StackLayout {Padding=5,Spacing=2, Orientation = StackOrientation.Horizontal,Children={
                    btnLimpar, btnPesquisar
                }, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand}}};

            // An alpha of 0 makes the overlay background fully transparent; only the indicator
            // shows.
            loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100, 100, 100, 0) };
            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
            loadingLayout.Children.Add(loading);

            RelativeLayout relative = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            // Both children are pinned at 0,0 and sized to the parent's width and height, so they
            // overlap exactly.
            relative.Children.Add(Base2,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                })
                );
            // Being added second puts the overlay above the form.
            relative.Children.Add(loadingLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return parent.Height;
                }));
            Content = relative;

            // Only "1" shows the personal-data section and hides the prospecting, location,
            // objective, price and photo sections; every other value does the reverse.
            if (isImovel == "1")
            {
                Dados.IsVisible = true;
                estadoProspeccaoP.IsVisible = false;
                block2.IsVisible = false;
                block3.IsVisible = false;
                Preco.IsVisible = false;
                ComFotos.IsVisible = false;
                block1.IsVisible = false;
            } else
            {
                Dados.IsVisible = false;
                estadoProspeccaoP.IsVisible = true;
                block2.IsVisible = true;
                block3.IsVisible = true;
                Preco.IsVisible = true;
                ComFotos.IsVisible = true;
                block1.IsVisible = true;
            }

            // Called after layout so the sort picker gets its four items and index 0 before the
            // page first appears.
            AddOrdenar(ordenar);

            // The overlay starts hidden and is turned on only inside the save routines.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }
		
		/// <summary>
		/// Runs each time the page is shown, so returning to it restores the last saved filters
		/// from Global.
		/// </summary>
		protected override void OnAppearing (){
			base.OnAppearing ();
			
			SetFields();
		}
		
		/// <summary>
		/// async void, so the caller cannot await it and an exception after the await is not
		/// returned to the click handler. The overlay is shown, the selected filters are written to
		/// Global, the paging state is reset, and the page is popped.
		/// </summary>
		public async void SavePesquisaImovel()
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            // Every cached list is loaded in full, including all districts, concelhos and
            // freguesias regardless of the current country.
            List<PaisCache> listaPais = Global.database.GetPaises().ToList();
            List<DistritoCache> listaDistrito = Global.database.GetDistritos().ToList();
            List<ObjectivoCache> listaObjectivo = Global.database.GetObjectivos().ToList();
            List<EstadoCache> listaEstado = Global.database.GetEstados().ToList();
            List<ConcelhoCache> listaConcelhos = Global.database.GetConcelhos().ToList();
            List<FreguesiaCache> listaFreguesias = Global.database.GetFreguesias().ToList();
            List<ImovelTiposCache> listaTipo = Global.database.GetImovelTipos().ToList();
            List<ImovelTipologiasCache> listaTipologia = Global.database.GetTipologias().ToList();

            // Filters whose picker has no selection (index -1) are not written, so Global keeps
            // whatever value they held before.
            if (paisP.SelectedIndex >= 0) {
                foreach (var pais in listaPais)
                {
                    // Compares the country's code with the selected item's, since the picker
                    // displays "Nome" + Global.language rather than Nome.
                    if (pais.PD == ((PaisCache)paisP.SelectedItem).PD)
                    {
                        Global.CurrentPaisSearch = pais.PD;

                    }
                }
            }
            if (distritoP.SelectedIndex >= 0)
            {
                foreach (var distrito in listaDistrito)
                {
                    // The selected district is read from the picker's own ItemsSource, because the
                    // cascade filled it from a filtered query and its indexes do not match
                    // listaDistrito.
                    DistritoCache distritoL = (DistritoCache)distritoP.ItemsSource[distritoP.SelectedIndex];
                    if (distrito.DD == distritoL.DD)
                    {
                        Global.CurrentDistritoSearch = distrito.DD;

                    }
                }
            }
            // A concelho matches only when both CC and DD agree, which picks out the one concelho
            // of the selected district.
            if (concelhoP.SelectedIndex >= 0)
            {
                foreach (var concelho in listaConcelhos)
                {
                    ConcelhoCache concelhoL = (ConcelhoCache)concelhoP.ItemsSource[concelhoP.SelectedIndex];

                    if (concelho.CC == concelhoL.CC && concelho.DD == concelhoL.DD)
                    {
                        Global.CurrentConcelhoSearch = concelho.CC;
                    }
                }
            }
            // A freguesia needs CC, DD and FF to agree, but only its FF code is stored.
            if (freguesiaP.SelectedIndex >= 0)
            {
                foreach (var freguesia in listaFreguesias)
                {
                    FreguesiaCache freguesiaL = (FreguesiaCache)freguesiaP.ItemsSource[freguesiaP.SelectedIndex];

                    if (freguesia.CC == freguesiaL.CC && freguesia.DD == freguesiaL.DD && freguesia.FF == freguesiaL.FF)
                    {
                        Global.CurrentFreguesiaSearch = freguesia.FF;
                    }
                }
            }
            // Indexing the freshly loaded list depends on GetObjectivos returning items in the
            // same order as when the picker was filled in the constructor; the same holds for the
            // estado, tipo and tipologia lists below.
            if (objectivoP.SelectedIndex >= 0)
            {
                Global.CurrentObjectivoSearch = listaObjectivo[objectivoP.SelectedIndex].MyId.ToString();
            }
            if (estadoP.SelectedIndex >= 0)
            {
                Global.CurrentEstadoSearch = listaEstado[estadoP.SelectedIndex].MyId.ToString();
            }
            // The index itself is the stored value: for example, choosing the fourth item
            // (Arquivado) stores "3".
            if (estadoProspeccaoP.SelectedIndex >= 0)
            {
                Global.CurrentEstadoProspSearch = estadoProspeccaoP.SelectedIndex.ToString();
            }
            if (tipoP.SelectedIndex >= 0)
            {
                Global.CurrentTipoSearch = listaTipo[tipoP.SelectedIndex].MyId.ToString();
            }
            if (tipologiaP.SelectedIndex >= 0)
            {
                Global.CurrentTipologiaSearch = listaTipologia[tipologiaP.SelectedIndex].MyId.ToString();
            }
            // Prices are copied as raw text, so an empty entry stores "" and an entry never edited
            // may store null.
            Global.CurrentMinPreco = minPreco.Text;
            Global.CurrentMaxPreco = maxPreco.Text;
            Global.CurrentOrdenar = "1";
            // The sort value is one-based: the first option (index 0) stores "1" and the fourth
            // (MaisAntigo, index 3) stores "4".
            Global.CurrentOrdenar = (ordenar.SelectedIndex + 1).ToString();
            // The photo switch is saved as the string "1" when on and "0" when off.
            if (foto.IsToggled == true)
            {
                Global.CurrentFotoOrNot = "1";
            } else
            {
                Global.CurrentFotoOrNot = "0";
            }
            // Paging starts again from page 1 for the new criteria.
            Global.page = 1;
            Global.haMais = false;

            // Global is fully written before the page is popped; the overlay is turned off only
            // after the pop animation finishes.
            await Navigation.PopAsync(true);

            loading.IsRunning = false;
            loadingLayout.IsVisible = false;

        }

        /// <summary>
        /// Contact mode stores only the four personal-data texts; the property filters on Global
        /// are left as they were.
        /// </summary>
        public async void SavePesquisaContacto()
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            Global.CurrentNome = nome.Text;
            Global.CurrentContacto = contacto.Text;
            Global.CurrentBI = bi.Text;
            Global.CurrentContri = contribuinte.Text;

            await Navigation.PopAsync(true);

            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

		/// <summary>
		/// Fills the sort picker in the order that SavePesquisaImovel maps to 1 through 4; calling
		/// it twice would add the four items again.
		/// </summary>
		public void AddOrdenar(Picker picker){
			picker.Items.Add(AppResources.MenorPreco);
			picker.Items.Add(AppResources.MaiorPreco);
			picker.Items.Add(AppResources.MaisRecente);
			picker.Items.Add(AppResources.MaisAntigo);
			
			// Selecting index 0 makes the lowest-price option the default sort.
			picker.SelectedIndex = 0;
		}
		
		/// <summary>
		/// Reselects every picker whose item matches the value saved on Global, running from top to
		/// bottom so the cascade can refill the lists below.
		/// </summary>
		public void SetFields(){
			// Setting paisP.SelectedItem raises SelectedIndexChanged, which loads distritoP, so
			// the district loop below then has a list to search. Example: a saved country PD fills
			// districts, a saved DD then fills concelhos, and so on down to freguesia.
			if (paisP.ItemsSource != null)
            {
                foreach (var item in paisP.ItemsSource)
                {
                    
                    // The loop does not stop at the first match, so if several items share the
                    // code the last one is selected.
                    if (Global.CurrentPaisSearch == ((PaisCache)item).PD)
                    {
                        paisP.SelectedItem = item;
                    }
                }
            }
            if (distritoP.ItemsSource != null)
            {
                foreach (var item in distritoP.ItemsSource)
                {
                    if (Global.CurrentDistritoSearch == ((DistritoCache)item).DD)
                    {
                        distritoP.SelectedItem = item;
                    }
                }
            }
            if (concelhoP.ItemsSource != null)
            {
                foreach (var item in concelhoP.ItemsSource)
                {
                    // Only CC is compared here, so the concelho is found among the current list,
                    // which the district selection above has already narrowed to one district.
                    if (Global.CurrentConcelhoSearch == ((ConcelhoCache)item).CC)
                    {
                        concelhoP.SelectedItem = item;
                    }
                }
            }
            if (freguesiaP.ItemsSource != null)
            {
                foreach (var item in freguesiaP.ItemsSource)
                {
                    if (Global.CurrentFreguesiaSearch == ((FreguesiaCache)item).FF)
                    {
                        freguesiaP.SelectedItem = item;
                    }
                }
            }
            // Ids are compared as strings because Global holds every filter as text; an empty
            // saved value matches no item and leaves the picker unchanged.
            if (objectivoP.ItemsSource != null)
            {
                foreach (var item in objectivoP.ItemsSource)
                {
                    if (Global.CurrentObjectivoSearch == ((ObjectivoCache)item).MyId.ToString())
                    {
                        objectivoP.SelectedItem = item;
                    }
                }
            }
            if (estadoP.ItemsSource != null)
            {
                foreach (var item in estadoP.ItemsSource)
                {
                    if (Global.CurrentEstadoSearch == ((EstadoCache)item).MyId.ToString())
                    {
                        estadoP.SelectedItem = item;
                    }
                }
            }
            if (tipoP.ItemsSource != null)
            {
                foreach (var item in tipoP.ItemsSource)
                {
                    if (Global.CurrentTipoSearch == ((ImovelTiposCache)item).MyId.ToString())
                    {
                        tipoP.SelectedItem = item;
                    }
                }
            }
            if (tipologiaP.ItemsSource != null)
            {
                foreach (var item in tipologiaP.ItemsSource)
                {
                    if (Global.CurrentTipologiaSearch == ((ImovelTipologiasCache)item).MyId.ToString())
                    {
                        tipologiaP.SelectedItem = item;
                    }
                }
            }
            // The saved value is the index written by SavePesquisaImovel, parsed back to an int.
            // For example, "2" reselects PendenteDeAngariacao; blank or whitespace skips the
            // restore.
            if (estadoProspeccaoP.Items != null && !string.IsNullOrWhiteSpace(Global.CurrentEstadoProspSearch))
            {
                estadoProspeccaoP.SelectedIndex = int.Parse(Global.CurrentEstadoProspSearch);
            }
        }

		
	}
}
