/*
 * Shows one owner record from prospecting and lets the user edit it on a Xamarin.Forms page. The
 * constructor builds the form, including four linked pickers for country, district, municipality
 * and parish, plus a loading overlay that starts out visible. Each time the page appears,
 * GetProprietarios checks the login, asks WebCalls for the record and fills the form from the
 * static thisProprietario. Selecting each picker in turn fills the next one's list before that one
 * is matched. The save button sends the chosen codes and the field texts back through
 * UpdateProprietario.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
	/// <summary>
	/// Page for one entity, identified by the id string given to the constructor; whether it can be
	/// edited depends on the editable flag.
	/// </summary>
	public class EntidadeDetalheProspeccaoPage : ContentPage
	{
		private JALVIROPicker paisP;
		private JALVIROPicker distritoP;
		private JALVIROPicker concelhoP;
		private JALVIROPicker freguesiaP;

		private Label titleNome;
		private Entry nome;
		private Entry contacto;
		private Entry local;
		private Entry morada;
		private Entry cp1;
		private Entry cp2;
		private Editor obsPub;

		private Button guardarButton;
		private Image imoveisButton;
		private Image contactosButton;

		private ActivityIndicator loading;
		private StackLayout loadingLayout;

		private StackLayout imovelLayout;
		private StackLayout contactLayout;

        private WebCalls webcalls;

		/// <summary>
		/// Static, so every instance of this page shares it. The page reads it only after
		/// GetClienteProspeccaoDetalhe returns true.
		/// </summary>
		public static Entidade thisProprietario;
		private string identidade;
        /// <summary>
        /// The value "0" makes the loaded form read-only and hides the save button. Any other value
        /// leaves the form editable. It is also passed on to the contacts page.
        /// </summary>
        private string edit;

        /// <summary>
        /// Only builds the UI. No data is loaded here; that happens in OnAppearing.
        /// </summary>
        public EntidadeDetalheProspeccaoPage(string ident, string editable)
		{
            edit = editable;
			Title = AppResources.Proprietario;

			webcalls = new WebCalls();

			BackgroundColor = Color.White;

            identidade = ident;

			titleNome = new Label() {
				Text = AppResources.Proprietario,
				TextColor = Color.White,
				FontAttributes = FontAttributes.Bold,
				FontSize = 20,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};

					nome = new Entry 
							{
									FontSize = 20,
									BackgroundColor = Color.Transparent,
									Placeholder = AppResources.Nome,
									PlaceholderColor = Color.Silver,
									HeightRequest = 50,
									HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.Black
					};	
					contacto = new Entry { 
					HeightRequest = 50, 
					HorizontalOptions = LayoutOptions.FillAndExpand,
					TextColor = Global.JALVIROBlueColor,
					Keyboard = Keyboard.Telephone
			};
			var titleLayout = new StackLayout()
			{
					BackgroundColor = Global.JALVIROBlueColor,
				Spacing = 10,
					Padding = new Thickness(15,20,15,20),
					Children = {
						titleNome
					}
			};

			paisP = new JALVIROPicker(AppResources.Pais);
			paisP.ItemsSource = Global.database.GetPaises().ToList();
			// The displayed property name depends on the language. For example, if Global.language
			// were "EN", the picker would show each item's NomeEN property.
			paisP.ItemDisplayBinding = new Binding("Nome" + Global.language);
			// Picking a country replaces the district list with the districts for that country's
			// PD and empties the municipality and parish lists.
			paisP.SelectedIndexChanged += (sender, e) => {
				PaisCache pc = paisP.SelectedItem as PaisCache;
				if (pc == null)
					return;
				// distritoP is created further down this constructor. That works because the
				// handler reads the field only when a selection changes, after construction has
				// finished.
				distritoP.ItemsSource = Global.database.GetDistritos(pc.PD).ToList();
				concelhoP.ItemsSource = null;
				freguesiaP.ItemsSource = null;
			};

			distritoP = new JALVIROPicker(AppResources.Distrito);
			distritoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
			// Changing the district reloads the municipalities for its DD and empties the parish
			// list, the same way as the country handler one level up.
			distritoP.SelectedIndexChanged += (sender, e) => {
				DistritoCache dc = distritoP.SelectedItem as DistritoCache;
				if (dc == null)
					return;
				concelhoP.ItemsSource = Global.database.GetConcelhos(dc.DD).ToList();
				freguesiaP.ItemsSource = null;
			};

			concelhoP = new JALVIROPicker(AppResources.Concelho);
			concelhoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
			concelhoP.SelectedIndexChanged += (sender, e) => {
				ConcelhoCache cc = concelhoP.SelectedItem as ConcelhoCache;
				if (cc == null)
					return;
				// Parishes are looked up by both the municipality's CC and its DD, so a CC alone
				// is not enough to pick the list.
				freguesiaP.ItemsSource = Global.database.GetFreguesias(cc.CC, cc.DD).ToList();
			};
			freguesiaP = new JALVIROPicker(AppResources.Freguesia);
			freguesiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

			local = new Entry { Placeholder = AppResources.Localidade,
					HeightRequest = 50,
					WidthRequest = 150,
					TextColor = Global.JALVIROBlueColor
			};
			morada = new Entry()
			{
					HeightRequest = 50,
					WidthRequest = 150,
					TextColor = Global.JALVIROBlueColor
			};
			// The postal code is split into two entries, cp1 and cp2, shown with a "-" between
			// them. Each is saved as its own field.
			cp1 = new Entry { Placeholder = AppResources.CodigoPostal,
					HeightRequest = 50,
					WidthRequest = 90,
					TextColor = Global.JALVIROBlueColor,
					Keyboard = Keyboard.Telephone
			};
			cp2 = new Entry { Placeholder = "",
					HeightRequest = 50,
					WidthRequest = 70,
					TextColor = Global.JALVIROBlueColor,
					Keyboard = Keyboard.Telephone
			};
			obsPub = new Editor
			{
				HeightRequest = 100,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Global.JALVIROBlueColor,
				BackgroundColor = Color.FromRgb(240,240,240)
			};

			var obsLayout = new StackLayout()
		{
				Children =
				{
					obsPub
				}
			};

			var codigoPostalLayout = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					cp1,
					new Label()
					{
						Text="-",
						FontSize=11,
						TextColor=Color.Silver,
						VerticalTextAlignment = TextAlignment.Center
					},
					cp2
				},
			};


			JALVIROLayoutBlock identidadeLayout = new JALVIROLayoutBlock(AppResources.Nome, new System.Collections.Generic.List<View>
			{
				nome
			});

			JALVIROLayoutBlock localizacaoLayout = new JALVIROLayoutBlock(AppResources.Localizacao, new System.Collections.Generic.List<View>
			{
				paisP,
				distritoP,
				concelhoP,
				freguesiaP,
				local,
				codigoPostalLayout
			});

			JALVIROLayoutBlock obsvLayout = new JALVIROLayoutBlock(AppResources.Observacoes, new System.Collections.Generic.List<View>
			{
				obsLayout
			});

			// The image acts as a button through a tap recognizer. Tapping it opens the property
			// list for this entity's id.
			imoveisButton = new Image
			{
				Source = "icon_acesso_imoveis.png",
				WidthRequest=40
			};

			// The navigation push is not awaited, so the tap handler returns at once.
			TapGestureRecognizer imoveisRecognizer = new TapGestureRecognizer();
			imoveisRecognizer.Tapped += (s, e) =>
			{
				Navigation.PushAsync(new ImovelListEntidadeProspPage(identidade));
			};
					imoveisButton.GestureRecognizers.Add(imoveisRecognizer);

			contactosButton = new Image
			{
				Source = "icon_call_blue.png",
				WidthRequest = 40
			};

			TapGestureRecognizer contactosRecognizer = new TapGestureRecognizer();
			contactosRecognizer.Tapped += (s, e) =>
			{
				Navigation.PushAsync(new ContactosEntidadesProspeccaoPage(identidade, edit));
			};
			contactosButton.GestureRecognizers.Add(contactosRecognizer);

			guardarButton = new Button
			{
				Text = AppResources.Guardar,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White,
				FontSize = 18,
				BackgroundColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 60
			};
			guardarButton.Clicked += (sender, e) =>
			{
				UpdateProprietario();
			};

			StackLayout buttonLayout = new StackLayout
			{
				Padding = 10,
				Children = {
					guardarButton
				}
			};

			contactLayout = new StackLayout
			{
				Padding = 0,
				Children = { contactosButton }
			};

					// The blue header holds the title label and the contacts and properties icons
					// side by side.
					StackLayout mainBlock = new StackLayout
						{
								BackgroundColor = Global.JALVIROBlueColor,
							Padding = 15,
							Spacing = 0,
						Children = {
							titleLayout,
							new StackLayout
							{
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								Orientation = StackOrientation.Horizontal,
								Spacing = 10,
								Children =
								{
									contactosButton,
									imoveisButton
								}
							}
						}
					};

					StackLayout contentlayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 0,
				Spacing = 20,
				Children = { mainBlock, identidadeLayout , localizacaoLayout, obsvLayout}
			};

			var layoutContentScroll = new ScrollView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = contentlayout
			};

			StackLayout layoutContent = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Children = { layoutContentScroll, buttonLayout }
			};

			// The overlay's colour has an alpha of 0, so the form stays visible behind the
			// spinner.
			loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(100,100,100,0)
			};
			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			loadingLayout.Children.Add(loading);



			RelativeLayout relativeLayout = new RelativeLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Both children fill the whole parent. Because loadingLayout is added second, it is
			// drawn on top of the content.
			relativeLayout.Children.Add(layoutContent,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);
			relativeLayout.Children.Add(loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			Content = relativeLayout;

			// The spinner stays on from construction until GetProprietarios finishes.
			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// This runs every time the page appears, including when the user comes back from the
			// contacts or properties page. The form is then reloaded from the server, replacing
			// any unsaved edits.
			GetProprietarios();
		}

		/// <summary>
		/// If the user is not logged in or the fetch returns false, no field is touched; only the
		/// overlay is hidden at the end.
		/// </summary>
		public async void GetProprietarios()
		{
            if(await Global.CheckLogged())
            { 
                if(await webcalls.GetClienteProspeccaoDetalhe(identidade, "1"))
                {
				    // Setting SelectedIndex fires the country handler, which fills distritoP right
				    // away. The district loop below depends on that, and each later level depends
				    // on the one before it in the same way.
				    for (int i =0;i < paisP.ItemsSource.Count;i++)
				    {
					    // If no country's PD matches, the index is left as it was. On a first load
					    // the district list then stays empty and its loop is skipped.
					    if(((PaisCache)paisP.ItemsSource[i]).PD == thisProprietario.Pais)
					    {
						    paisP.SelectedIndex = i;
						    break;
					    }
				    }
				    // This guard skips the search when no district list has been loaded.
				    if(distritoP.Items.Count > 0)
				    { 
				    for (int i = 0; i < distritoP.ItemsSource.Count; i++)
				    {
					    if (((DistritoCache)distritoP.ItemsSource[i]).DD == thisProprietario.Distrito)
					    {
						    distritoP.SelectedIndex = i;
						    break;
					    }
				    }
				    }
				    if(concelhoP.Items.Count > 0)
				    { 
				    for (int i = 0; i < concelhoP.ItemsSource.Count; i++)
				    {
					    // Only CC is compared here. That is enough because the list already holds
					    // just the municipalities of the selected district.
					    if (((ConcelhoCache)concelhoP.ItemsSource[i]).CC == thisProprietario.Concelho)
					    {
						    concelhoP.SelectedIndex = i;
						    break;
					    }
				    }
				    }
				    if (freguesiaP.Items.Count > 0)
				    { 
				    for (int i = 0; i < freguesiaP.ItemsSource.Count; i++)
				    {
					    if (((FreguesiaCache)freguesiaP.ItemsSource[i]).FF == thisProprietario.Freguesia)
					    {
						    freguesiaP.SelectedIndex = i;
						    break;
					    }
				    }
				    }
				    cp1.Text = thisProprietario.CP1;
				    cp2.Text = thisProprietario.CP2;
				    local.Text = thisProprietario.Localidade;
				    morada.Text = thisProprietario.Morada;
				    // The header title and the name entry both start with the loaded name. After a
				    // successful save, UpdateProprietario sets the title again.
				    titleNome.Text = thisProprietario.Nome;
				    nome.Text = thisProprietario.Nome;
				    obsPub.Text = thisProprietario.Observacoes;

                    // Read-only mode disables every input and hides both the contacts layout and
                    // the save button.
                    if(edit == "0")
                    {
                        nome.IsEnabled = false;
                        nome.TextColor = Color.White;
                        local.IsEnabled = false;
                        morada.IsEnabled = false;
                        cp1.IsEnabled = false;
                        cp2.IsEnabled = false;
                        paisP.IsEnabled = false;
                        distritoP.IsEnabled = false;
                        concelhoP.IsEnabled = false;
                        freguesiaP.IsEnabled = false;
                        contactLayout.IsVisible = false;
                        obsPub.IsEnabled = false;
                        guardarButton.IsVisible = false;
                    }
			    }
			
            }

			// The overlay is hidden whichever path was taken above.
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}

		/// <summary>
		/// Shows the overlay, sends the current form state, and on success copies the new name into
		/// the header.
		/// </summary>
		public async void UpdateProprietario()
		{
			loading.IsRunning = true;
			loadingLayout.IsVisible = true;

			// An empty string is sent for any level left unselected (SelectedIndex -1).
			string pais = "";
			string distrito = "";
			string concelho = "";
			string freguesia = "";

			// Each code is taken from the item selected in its picker.
			if (paisP.SelectedIndex >= 0)
			{
				// The casts assume each picker holds items of its cache type, as set by the
				// handlers in the constructor.
				pais = ((PaisCache)paisP.SelectedItem).PD;
			}
			if (distritoP.SelectedIndex >= 0)
			{
				distrito = ((DistritoCache)distritoP.SelectedItem).DD;
			}

			if(concelhoP.SelectedIndex >= 0)
			{ 
				concelho = ((ConcelhoCache)concelhoP.SelectedItem).CC;
			}
			if(freguesiaP.SelectedIndex >= 0)
			{ 
				freguesia = ((FreguesiaCache)freguesiaP.SelectedItem).FF;
			}
			// The arguments follow a fixed order: name, the four location codes, both postal code
			// parts, address, locality, id and notes. An unselected level sends "", and a field
			// never typed in may send null.
			if(await webcalls.EditProprietarioProspeccao(nome.Text, pais, distrito, concelho, freguesia, cp1.Text, cp2.Text, morada.Text, local.Text, identidade, obsPub.Text))
			{
							titleNome.Text = nome.Text;
			}
			else
			{
				// The alert is not awaited, so the overlay below is hidden while the alert is
				// still on screen.
				DisplayAlert("Erro", "Aconteceu algo ao tentar guardar o proprietário. Tente de novo", "Ok");
			}
                                                
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}
	}
}
