/*
 * Builds a property search form: a grid of property-type tiles, cascading country, district,
 * council and parish pickers filled from the local database, pickers for purpose, condition,
 * business state and sort order, min/max text entries and two switches. Choosing a country,
 * district or council reloads the picker below it and empties and disables the deeper ones. On
 * search, GetImoveis turns each control's state into strings in static fields of Global, passes
 * them to the web service, and pushes ImoveisListPage only when both the call and the login check
 * return true. A transparent overlay with a spinner sits over the form while data loads.
 */
using System;
using Xamarin.Forms;
using System.Linq;
using System.Collections.Generic;

namespace CyroTix
{
	public class ImoveisSearchPage : ContentPage
	{
		/// <summary>
		/// Replaced in the constructor by a centred indicator, which is the instance placed on the
		/// overlay.
		/// </summary>
		ActivityIndicator loading = new ActivityIndicator();

		GlobalSideMenuLayout _layout;
		/// <summary>
		/// Service client whose getImoveisLista2VS call performs the search in GetImoveis.
		/// </summary>
		WebCalls webcalls = new WebCalls();

		Grid tipoGrid;
		/// <summary>
		/// Tiles in the order they were added, which is also their grid order; ClearGrid walks this
		/// list.
		/// </summary>
		public List<TipoImovel> tipoButtons;

		/// <summary>
		/// Static, so one value is shared by every instance of the page; each tile is built with a
		/// reference to this page, and GetImoveis copies the value into Global.CurrentTipoSearch.
		/// </summary>
		public static string tipoId;
		StackLayout loadingLayout;

		public static List<ConcelhoCache> concelhos;
		public static List<FreguesiaCache> freguesias;
		Picker pais, distrito, concelho, freguesia, objectivo, estadonegocio, estado, tipo, ordenar;
		Entry referencia, minpreco, maxpreco, minarea, maxarea, minquarto, maxquarto;
		Switch fotos, online;

		public ImoveisSearchPage()
		{
			Title = AppResources.TituloImoveis;
			BackgroundColor = Color.White;
			NavigationPage.SetBackButtonTitle(this, "");

			// Cleared here because the static field would otherwise carry a type chosen on an
			// earlier instance.
			tipoId = "";
			tipoGrid = new Grid();
			tipoButtons = new List<TipoImovel>();

			// Must run after tipoGrid and tipoButtons are created, since AddToGrid clears the list
			// and adds to the grid.
			AddToGrid();
			StackLayout tipoSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(8, 20, 8, 10),
				Children = {
					new Label { Text= AppResources.TipoImovel, FontSize=20, FontAttributes=FontAttributes.Bold },
					tipoGrid
				}
			};

			pais = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Pais,
				Title = AppResources.Pais,
				HeightRequest = 50
			};
			List<PaisCache> paises = Global.database.GetPaises().ToList();
			pais.ItemsSource = paises;
			// The bound property name is built from the language code, e.g. "NomePT" when
			// Global.language is "PT" and "Nome" when it is empty, the same names AddObjectivos
			// reads directly.
			pais.ItemDisplayBinding = new Binding("Nome" + Global.language);

			// The handler uses the distrito, concelho and freguesia fields, which are only
			// assigned further down; nothing in the constructor changes the country selection, so
			// it first runs once the page is built.
			pais.SelectedIndexChanged += (sender, e) =>
			{
				// A district picked under the previous country no longer applies, so its filter is
				// emptied before the new list loads.
				Global.CurrentDistritoSearch = "";
				PaisCache pc = pais.SelectedItem as PaisCache;
				distrito.SelectedIndex = 0;
				concelho.SelectedIndex = 0;
				freguesia.SelectedIndex = 0;
				// pc is null when the selection is cleared to -1 (as ResetFilters does), and then
				// the lower pickers keep their current items.
				if (pc != null)
				{
					// Districts are fetched by the country code PD, so the picker lists only that
					// country's districts.
					List<DistritoCache> dists = Global.database.GetDistritos(pc.PD).ToList();
					distrito.ItemsSource = dists;
					distrito.IsEnabled = true;
					// Council and parish stay empty and disabled until a district is chosen,
					// keeping the chain filled top-down.
					concelho.ItemsSource = null;
					concelho.IsEnabled = false;
					freguesia.ItemsSource = null;
					freguesia.IsEnabled = false;

				}
			};

			distrito = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Distrito,
				Title = AppResources.Distrito,
				HeightRequest = 50
			};
			distrito.ItemDisplayBinding = new Binding("Nome" + Global.language);
			distrito.SelectedIndexChanged += (sender, e) =>
			{
				Global.CurrentConcelhoSearch = "";
				DistritoCache dc = distrito.SelectedItem as DistritoCache;
				concelho.SelectedIndex = 0;
				freguesia.SelectedIndex = 0;
				if (dc != null)
				{
					// Councils are fetched by the district code DD of the chosen district.
					List<ConcelhoCache> concs = Global.database.GetConcelhos(dc.DD).ToList();
					concelho.ItemsSource = concs;
					freguesia.ItemsSource = null;
					freguesia.IsEnabled = false;
					concelho.IsEnabled = true;
				}
			};

			// Starts disabled; only the district handler enables it, after loading that district's
			// councils.
			concelho = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = false,
				SelectedItem = AppResources.Concelho,
				Title = AppResources.Concelho,
				HeightRequest = 50
			};

			concelho.ItemDisplayBinding = new Binding("Nome" + Global.language);
			concelho.SelectedIndexChanged += (sender, e) =>
			{
				Global.CurrentFreguesiaSearch = "";
				ConcelhoCache cc = concelho.SelectedItem as ConcelhoCache;
				freguesia.SelectedIndex = 0;
				if (cc != null)
				{
					// Parishes are looked up by council code and district code together, the same
					// pair GetImoveis matches on.
					List<FreguesiaCache> freg = Global.database.GetFreguesias(cc.CC, cc.DD).ToList();
					freguesia.ItemsSource = freg;
					freguesia.IsEnabled = true;
				}

			};

			// Starts disabled; only the council handler enables it, after loading that council's
			// parishes.
			freguesia = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsEnabled = false,
				SelectedItem = AppResources.Freguesia,
				Title = AppResources.Freguesia,
				HeightRequest = 50
			};

			freguesia.ItemDisplayBinding = new Binding("Nome" + Global.language);
			StackLayout localizacaoSection = new StackLayout
			{
				Spacing = 20, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Localizacao, FontSize=20, FontAttributes=FontAttributes.Bold },
					pais, distrito, concelho, freguesia
				}
			};

			// Filled by AddObjectivos in LoadData; item 0 is a heading that stands for no filter.
			objectivo = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Objectivo,
				Title = AppResources.Objectivo,
				HeightRequest = 50
			};
			StackLayout objectivoSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text = AppResources.Objectivo, FontSize=20, FontAttributes=FontAttributes.Bold },
					objectivo
				}
			};

			referencia = new Entry { HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };
			StackLayout referenciaSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Referencia, FontSize=20, FontAttributes=FontAttributes.Bold },
					new StackLayout {
						Children = { referencia }
					}
				}
			};

			// A telephone keypad gives digit entry, but the text is not parsed here: GetImoveis
			// passes it to the service as typed.
			minpreco = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			maxpreco = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			// Two equal star columns place the minimum on the left and the maximum on the right;
			// the area and bedroom grids below follow the same layout.
			Grid gridPreco = new Grid
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {					
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
				},
				Children =
				{
					{ new StackLayout{ Children = { new Label { Text = AppResources.PriceMin, FontSize = 11, TextColor=Color.Silver }, minpreco} },0, 0 },
					{ new StackLayout{ Children = { new Label { Text = AppResources.PriceMax, FontSize = 11, TextColor=Color.Silver }, maxpreco} },1, 0 }
				}
			};
			StackLayout precoSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Preco, FontSize=20, FontAttributes=FontAttributes.Bold },
					gridPreco
				}
			};

			minarea = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			maxarea = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			Grid gridArea = new Grid
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
				},
				Children =
				{
					{ new StackLayout{ Children = { new Label { Text = AppResources.AreaMin, FontSize = 11, TextColor=Color.Silver }, minarea} },0, 0 },
					{ new StackLayout{ Children = { new Label { Text = AppResources.AreaMax, FontSize = 11, TextColor=Color.Silver }, maxarea} },1, 0 }
				}
			};
			StackLayout areaSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Area, FontSize=20, FontAttributes=FontAttributes.Bold },
					gridArea
				}
			};

			minquarto = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			maxquarto = new Entry { HeightRequest = 50, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
			Grid gridQuarto = new Grid
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions = {					
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
				},
				Children =
				{
					{ new StackLayout{ Children = { new Label { Text = AppResources.MinQuartos, FontSize = 11, TextColor=Color.Silver }, minquarto} },0, 0 },
					{ new StackLayout{ Children = { new Label { Text = AppResources.MaxQuartos, FontSize = 11, TextColor=Color.Silver }, maxquarto} },1, 0 }
				}
			};
			StackLayout tipologiaSection = new StackLayout
			{
				Spacing = 10, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Tipologia, FontSize=20, FontAttributes=FontAttributes.Bold },
					gridQuarto
				}
			};

			fotos = new Switch { IsToggled = false };
			// The effect is resolved by its group-qualified name, the form under which a platform
			// effect is exported.
			fotos.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));
			online = new Switch { IsToggled = false };
			online.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));

			// Unlike the other pickers, AddNegocios selects item 1 by default, so a business state
			// filter is active from the start.
			estadonegocio = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.EstadoNegocio,
				Title = AppResources.EstadoNegocio,
				HeightRequest = 50
			};

			estado = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Estado,
				Title = AppResources.Estado,
				HeightRequest = 50
			};

			// Filled by AddOrdenar; the selected position i becomes sort code i + 1 in GetImoveis.
			ordenar = new Picker
			{
				TextColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectedItem = AppResources.Ordenar,
				Title = AppResources.Ordenar,
				HeightRequest = 50
			};

			StackLayout opcoesSection = new StackLayout
			{
				Spacing = 20, Padding = new Thickness(10, 20, 10, 10),
				Children = {
					new Label { Text= AppResources.Opcoes, FontSize=20, FontAttributes=FontAttributes.Bold },
					estadonegocio, estado,
					new MyLineSeparator(),
					CreateRow(AppResources.Fotos, fotos),
					new MyLineSeparator(),
					CreateRow(AppResources.Online, online),
					new MyLineSeparator(),
					ordenar
				}
			};
			// Order of the sections as they appear top to bottom inside the scrolling area.
			StackLayout detail = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 10,
				Spacing = 20,
				Children = {
					referenciaSection,
					new MyLineSeparator(),
					tipoSection,
					localizacaoSection,
					objectivoSection,
					tipologiaSection,
					precoSection,
					areaSection,
					opcoesSection
 				}
			};

			Button buttonClear = new Button
			{
				Text = AppResources.Limpar,
				FontAttributes = FontAttributes.Bold,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgb(250, 250, 250),
				TextColor = Color.Gray,
				HeightRequest = 60,
				Margin = new Thickness(5, 5),
			};

			Button bt = new Button
			{
				Text = AppResources.Pesquisar,
				FontAttributes = FontAttributes.Bold,
				FontSize = 14,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White,
				HeightRequest = 60,
				Margin = new Thickness(5, 5),
			};

			// The form scrolls while the Clear and Search bar stays below it, outside the
			// ScrollView.
			StackLayout layout = new StackLayout { Spacing = 0 };
			layout.Children.Add(new MyLineSeparator());
			layout.Children.Add(new ScrollView { Content = detail });
			layout.Children.Add(new StackLayout
			{
				Padding = 5,
				Spacing = 2,
				Orientation = StackOrientation.Horizontal,
				Children = {
					buttonClear,
					bt,
				},
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			});

			// Alpha 0 makes the overlay background fully transparent, so only the spinner is seen.
			loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(100, 100, 100, 0),
			};
			loading = new ActivityIndicator() { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
			loadingLayout.Children.Add(loading);


			// Both children fill the parent; loadingLayout is added second, so it is drawn over
			// the form.
			var stack = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			stack.Children.Add(layout, Constraint.Constant(0), Constraint.Constant(0), //X, Y
									   Constraint.RelativeToParent((parent) => parent.Width), //Width constraint
									   Constraint.RelativeToParent((parent) => parent.Height)); //Height constraint

			stack.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), //X, Y
									   Constraint.RelativeToParent((parent) => parent.Width), //Width constraint
									  Constraint.RelativeToParent((parent) => parent.Height)); //Height constraint


			Content = stack;

			buttonClear.Clicked += (sender, e) =>
			{
				ResetFilters();
			};

			bt.Clicked += (sender, e) =>
			{
				GetImoveis();
			};

			// LoadData runs synchronously, so the overlay shown here is hidden again before the
			// constructor returns.
			loadingLayout.IsVisible = true;
			loading.IsRunning = true;

			LoadData();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}


		/// <summary>
		/// Places the label on the left and pushes the given view to the right edge; the passed
		/// view's HorizontalOptions is overwritten.
		/// </summary>
		StackLayout CreateRow(string nome, View view)
		{
			view.HorizontalOptions = LayoutOptions.EndAndExpand;
			StackLayout sl = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new Label {Text=nome, FontSize=12, HorizontalOptions=LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Center},
					view
				}
			};
			return sl;
		}

		/// <summary>
		/// Fills the four item-based pickers, each of which selects its own default index, and then
		/// hides the overlay.
		/// </summary>
		public void LoadData()
		{
			AddObjectivos(objectivo);
			AddEstados(estado);
			AddNegocios(estadonegocio);
			AddOrdenar(ordenar);

			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// async void, so callers cannot await it; the overlay shows from the start of the search
		/// until the awaited calls finish.
		/// </summary>
		public async void GetImoveis()
		{
			// Cleared before the request so results from a previous search are not still held in
			// Global.imoveis.
			Global.imoveis = new List<Imovel>();

			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			// All reference tables are loaded unfiltered so the codes of the selected items can be
			// looked up in them.
			List<PaisCache> paises = Global.database.GetPaises().ToList();
			List<DistritoCache> distritos = Global.database.GetDistritos().ToList();
			List<ObjectivoCache> objectivos = Global.database.GetObjectivos().ToList();
			List<EstadoCache> estados = Global.database.GetEstados().ToList();
			List<ConcelhoCache> concelhos = Global.database.GetConcelhos().ToList();
			List<FreguesiaCache> freguesias = Global.database.GetFreguesias().ToList();
			List<ImovelTiposCache> imoveltipos = Global.database.GetImovelTipos().ToList();
			List<NegocioCache> negocios = Global.database.GetNegocios().ToList();

			// The location filters start empty on each search, so a level left unselected is not
			// sent with the value of an earlier search.
			Global.CurrentPaisSearch = Global.CurrentDistritoSearch = Global.CurrentConcelhoSearch = Global.CurrentFreguesiaSearch = "";
			// SelectedIndex is -1 when nothing is chosen, which leaves the country filter empty.
			if (pais.SelectedIndex >= 0)
			{
				foreach (PaisCache i in paises)
				{
					// Matched by the code of the selected item, since the picker shows the name in
					// the app's language.
					if (i.PD == ((PaisCache)pais.SelectedItem).PD)
					{
						Global.CurrentPaisSearch = i.PD;
					}
				}
			}

			if (distrito.SelectedIndex >= 0)
			{
				foreach (DistritoCache i in distritos)
				{
					// Reading ItemsSource at SelectedIndex gives the same object as SelectedItem,
					// the district shown in the picker.
					DistritoCache p = (DistritoCache)distrito.ItemsSource[distrito.SelectedIndex];
					if (i.DD == p.DD)
					{
						Global.CurrentDistritoSearch = i.DD;
					}
				}
			}

			if (concelho.SelectedIndex >= 0)
			{
				foreach (ConcelhoCache i in concelhos)
				{
					ConcelhoCache p = (ConcelhoCache)concelho.ItemsSource[concelho.SelectedIndex];
					// A council is matched on both its code and its district's code, but only CC
					// is stored; the district travels in its own filter.
					if (i.CC == p.CC && i.DD == p.DD)
					{
						Global.CurrentConcelhoSearch = i.CC;
					}
				}
			}

			if (freguesia.SelectedIndex >= 0)
			{
				foreach (FreguesiaCache i in freguesias)
				{
					FreguesiaCache p = (FreguesiaCache)freguesia.ItemsSource[freguesia.SelectedIndex];
					// Matched on all three codes, storing only the parish code FF.
					if (i.CC == p.CC && i.DD == p.DD && i.FF == p.FF)
					{
						Global.CurrentFreguesiaSearch = i.FF;
					}
				}
			}

			// Item 0 is the heading added by AddObjectivos, so item n maps to objectivos[n - 1];
			// e.g. index 2 gives objectivos[1].MyId. The offset holds when both lists come from
			// GetObjectivos in the same order and Global.language is "", "PT" or "EN", the only
			// values for which AddObjectivos adds one item per record.
			if (objectivo.SelectedIndex > 0)
			{
				Global.CurrentObjectivoSearch = objectivos[objectivo.SelectedIndex - 1].MyId + "";

			}
			else
			{
				Global.CurrentObjectivoSearch = "";
			}
			if (estado.SelectedIndex > 0)
			{
				Global.CurrentEstadoSearch = estados[estado.SelectedIndex - 1].MyId + "";
			}
			else
			{
				Global.CurrentEstadoSearch = "";
			}
			// The default index 1 set by AddNegocios maps to negocios[0], so the first business
			// state is sent unless the user picks the heading.
			if (estadonegocio.SelectedIndex > 0)
			{
				Global.CurrentEstadoNegSearch = negocios[estadonegocio.SelectedIndex - 1].MyId + "";
			}
			else
			{
				Global.CurrentEstadoNegSearch = "";
			}

			Global.CurrentTipoSearch = tipoId;
			// Price, bedroom and area bounds are sent exactly as typed, with no parsing or range
			// check.
			Global.CurrentMinPreco = minpreco.Text;
			Global.CurrentMaxPreco = maxpreco.Text;
			Global.CurrentMinQuarto = minquarto.Text;
			Global.CurrentMaxQuarto = maxquarto.Text;
			Global.CurrentMaxArea = maxarea.Text;
			Global.CurrentMinArea = minarea.Text;
			// Switches are sent as "1" when on and "0" when off.
			if (fotos.IsToggled)
			{
				Global.CurrentFotoOrNot = "1";
			}
			else
			{
				Global.CurrentFotoOrNot = "0";
			}
			if (online.IsToggled)
			{
				Global.CurrentOnlineOrNot = "1";
			}
			else
			{
				Global.CurrentOnlineOrNot = "0";
			}

			Global.CurrentOrdenar = "1";
			// Position 0 to 3 becomes "1" to "4"; e.g. MaisRecente at index 2 gives "3".
			Global.CurrentOrdenar = (ordenar.SelectedIndex + 1) + "";


			Global.CurrentRefSearch = referencia.Text;

			// Arguments are positional, so their order must match the parameter list of
			// getImoveisLista2VS.
			bool ok = await webcalls.getImoveisLista2VS(Global.CurrentRefSearch, Global.CurrentPaisSearch, Global.CurrentDistritoSearch, Global.CurrentConcelhoSearch, Global.CurrentFreguesiaSearch, Global.CurrentObjectivoSearch, Global.CurrentEstadoNegSearch, Global.CurrentTipoSearch, Global.CurrentMinQuarto, Global.CurrentMaxQuarto, Global.CurrentEstadoSearch, Global.CurrentMinPreco, Global.CurrentMaxPreco, Global.CurrentMinArea, Global.CurrentMaxArea, Global.CurrentFotoOrNot, Global.CurrentOnlineOrNot, Global.CurrentOrdenar, "", "1");
			// The login check runs after the search returns, and the list page opens only when
			// both results are true.
			bool logged = await Global.CheckLogged();
			if (ok && logged)
			{
				// PushAsync is not awaited, so the overlay is hidden while the navigation is still
				// under way.
				Navigation.PushAsync(new ImoveisListPage());
			}
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}

		/// <summary>
		/// Returns each control to its default and clears the matching Global filters, leaving the
		/// type tiles unselected.
		/// </summary>
		public void ResetFilters()
		{
			tipoId = "";
			ClearGrid();
			objectivo.SelectedIndex = 0;
			referencia.Text = "";
			minpreco.Text = "";
			maxpreco.Text = "";
			minarea.Text = "";
			maxarea.Text = "";
			minquarto.Text = "";
			maxquarto.Text = "";

			// Setting 0 and then -1 runs the country handler twice: the first run loads the first
			// country's districts into distrito and enables it, the second finds no selection and
			// leaves that list in place.
			pais.SelectedIndex = 0;
			// Index 1 is the same default that AddNegocios selects.
			estadonegocio.SelectedIndex = 1;
			estado.SelectedIndex = 0;

			pais.SelectedIndex = -1;
			Global.CurrentPaisSearch = "";
			// Clearing the district runs its handler with no selection, which empties
			// CurrentConcelhoSearch without reloading councils.
			distrito.SelectedIndex = -1;
			concelho.SelectedIndex = 0;
			freguesia.SelectedIndex = 0;
			concelho.ItemsSource = null;
			concelho.IsEnabled = false;
			freguesia.ItemsSource = null;
			freguesia.IsEnabled = false;
			fotos.IsToggled = false;
			online.IsToggled = false;
			if (fotos.IsToggled)
			{
				Global.CurrentFotoOrNot = "1";
			}
			if (online.IsToggled)
			{
				Global.CurrentOnlineOrNot = "1";
			}

			// "1" matches ordenar index 0, the lowest-price order selected on the next line.
			Global.CurrentOrdenar = "1";
			ordenar.SelectedIndex = 0;
		}

		/// <summary>
		/// The picker holds plain strings in Items rather than objects in ItemsSource, which is why
		/// GetImoveis maps the chosen index back to a record with a one-item offset.
		/// </summary>
		public void AddObjectivos(Picker picker)
		{
			List<ObjectivoCache> estos = Global.database.GetObjectivos().ToList();
			picker.Items.Add(AppResources.Objectivo);
			for (int i = 0; i < estos.Count; i++)
			{
				// Each record adds an item only for language "", "PT" or "EN"; any other value
				// leaves just the heading.
				if (Global.language == "")
				{
					picker.Items.Add(estos[i].Nome);
				}
				else if (Global.language == "PT")
				{
					picker.Items.Add(estos[i].NomePT);
				}
				else if (Global.language == "EN")
				{
					picker.Items.Add(estos[i].NomeEN);
				}
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Same pattern as AddObjectivos for the condition picker, ending on heading item 0,
		/// meaning no filter.
		/// </summary>
		public void AddEstados(Picker picker)
		{
			List<EstadoCache> estos = Global.database.GetEstados().ToList();
			picker.Items.Add(AppResources.Estado);
			for (int i = 0; i < estos.Count; i++)
			{
				if (Global.language == "")
				{
					picker.Items.Add(estos[i].Nome);
				}
				else if (Global.language == "PT")
				{
					picker.Items.Add(estos[i].NomePT);
				}
				else if (Global.language == "EN")
				{
					picker.Items.Add(estos[i].NomeEN);
				}
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Same pattern, but ends on index 1, the first real business state, rather than on the
		/// heading.
		/// </summary>
		public void AddNegocios(Picker picker)
		{
			List<NegocioCache> estos = Global.database.GetNegocios().ToList();
			picker.Items.Add(AppResources.EstadoNegocio);
			for (int i = 0; i < estos.Count; i++)
			{
				if (Global.language == "")
				{
					picker.Items.Add(estos[i].Nome);
				}
				else if (Global.language == "PT")
				{
					picker.Items.Add(estos[i].NomePT);
				}
				else if (Global.language == "EN")
				{
					picker.Items.Add(estos[i].NomeEN);
				}
			}
			picker.SelectedIndex = 1;
		}

		/// <summary>
		/// Same heading-plus-names pattern for property types, read from GetImovelTipos.
		/// </summary>
		public void AddTipos(Picker picker)
		{
			List<ImovelTiposCache> estos = Global.database.GetImovelTipos().ToList();
			picker.Items.Add(AppResources.TipoImovel);
			for (int i = 0; i < estos.Count; i++)
			{
				if (Global.language == "")
				{
					picker.Items.Add(estos[i].Nome);
				}
				else if (Global.language == "PT")
				{
					picker.Items.Add(estos[i].NomePT);
				}
				else if (Global.language == "EN")
				{
					picker.Items.Add(estos[i].NomeEN);
				}
			}
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Order matters: positions 0 to 3 become sort codes "1" to "4" in GetImoveis.
		/// </summary>
		public void AddOrdenar(Picker picker)
		{
			picker.Items.Add(AppResources.MenorPreco);
			picker.Items.Add(AppResources.MaiorPreco);
			picker.Items.Add(AppResources.MaisRecente);
			picker.Items.Add(AppResources.MaisAntigo);
			picker.SelectedIndex = 0;
		}

		/// <summary>
		/// Maps a group id from "1" to "11" to a list of estado ids; groups "6", "8", "9" and "11"
		/// and any other string give an empty list. E.g. "3" gives 6, 4, 5, 7, 8, 9, 10, 11.
		/// </summary>
		public List<int> FilterEstados(string id_grupo)
		{
			List<int> list = new List<int>();
			string vender = "1,2,3,4,5";
			string arrendar = "1,2,3,4,5";
			string vendido = "6,4,5,7,8,9,10,11";
			switch (id_grupo)
			{
				case "1":
					list = vender.Split(',').Select(int.Parse).ToList();
					break;
				case "2":
					list = vender.Split(',').Select(int.Parse).ToList();
					break;
				case "3":
					list = vendido.Split(',').Select(int.Parse).ToList();
					break;
				case "4":
					list = arrendar.Split(',').Select(int.Parse).ToList();
					break;
				case "5":
					list = vendido.Split(',').Select(int.Parse).ToList();
					break;
				case "6":
					list = new List<int>();
					break;
				case "7":
					list = arrendar.Split(',').Select(int.Parse).ToList();
					break;
				case "8":
					list = new List<int>();
					break;
				case "9":
					list = new List<int>();
					break;
				case "10":
					list = arrendar.Split(',').Select(int.Parse).ToList();
					break;
				case "11":
					list = new List<int>();
					break;
			}
			return list;
		}

		/// <summary>
		/// Calls LimparSelecao on each tile in tipoButtons.
		/// </summary>
		public void ClearGrid()
		{
			foreach (TipoImovel tipo in tipoButtons)
			{
				tipo.LimparSelecao();
			}
		}

		/// <summary>
		/// Creates the eleven type tiles with ids "1" to "11" and places them three per row.
		/// </summary>
		public void AddToGrid()
		{
			tipoButtons.Clear();
			int x = 0;
			int y = 0;

			tipoButtons.Add(new TipoImovel("1", "apartamentos.png", "apartamentos_on.png", AppResources.Apartamentos, this));
			tipoButtons.Add(new TipoImovel("2", "moradias.png", "moradias_on.png", AppResources.Moradia, this));
			tipoButtons.Add(new TipoImovel("3", "terrenos.png", "terrenos_on.png", AppResources.Terrenos, this));
			tipoButtons.Add(new TipoImovel("4", "lojas.png", "loja_on.png", AppResources.Lojas, this));
			tipoButtons.Add(new TipoImovel("5", "quintas.png", "quintas_on.png", AppResources.QuintasHerdades, this));
			tipoButtons.Add(new TipoImovel("6", "escritorios.png", "escritorio_on.png", AppResources.Escritorios, this));
			tipoButtons.Add(new TipoImovel("7", "armazens.png", "armazens_on.png", AppResources.Armazens, this));
			tipoButtons.Add(new TipoImovel("8", "apartamentos.png", "apartamentos_on.png", AppResources.Predios, this));
			tipoButtons.Add(new TipoImovel("9", "garagens.png", "garagen_on.png", AppResources.Garagens, this));
			tipoButtons.Add(new TipoImovel("10", "escritorios.png", "escritorio_on.png", AppResources.ImoveisNegocio, this));
			tipoButtons.Add(new TipoImovel("11", "quartos.png", "quarto_on.png", AppResources.Quarto, this));

			for (int i = 0; i < tipoButtons.Count; i++)
			{
				tipoGrid.Children.Add(tipoButtons[i], x, y);
				// x runs 0, 1, 2 and then wraps, so tile i sits at column i % 3, row i / 3; the
				// eleven tiles fill rows 0 to 3, with ids "10" and "11" in row 3.
				if (x >= 2)
				{
					x = 0;
					y++;
					// A star-height row is added each time a row fills, after the 3rd, 6th and 9th
					// tiles.
					tipoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				}
				else
				{
					x++;
				}
			}
		}
	}
}
