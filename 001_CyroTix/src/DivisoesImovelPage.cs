/*
 * Shows the divisions of one property in a list with a loading overlay, and lets the user add,
 * edit or delete them. DivisoesImovelPage builds the list, loads items through
 * WebCalls.GetDivisoesProspeccao into Global.divisaoList, and reloads them each time it appears.
 * Each row is a DivisaoRow that binds to a Divisao item and keeps a reference to the page. After a
 * successful delete, the row calls back into GetDivisoes on that page.
 * Global.thisImovel.AcedeFicha decides whether the delete icon, the edit navigation and the add
 * button are offered.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CyroTix
{
	/// <summary>
	/// A list cell whose labels bind by property name to the Divisao item that the ListView sets as
	/// its BindingContext.
	/// </summary>
	public class DivisaoRow : ViewCell
	{
		/// <summary>
		/// A hidden label bound to "Id", so the tap handler can read the bound item's id when it
		/// runs without keeping the item itself.
		/// </summary>
		Label fakeLabel;
		WebCalls webcalls;
		Image eliminarIcon;
		/// <summary>
		/// The property id passed in by the page, sent as the first argument of the delete call.
		/// </summary>
		string imo;
		/// <summary>
		/// The owning page, used to reload the list after a delete succeeds.
		/// </summary>
		DivisoesImovelPage page;
		public DivisaoRow(string idimovel, DivisoesImovelPage p)
		{
			imo = idimovel;
			page = p;
			// The Text values set here are placeholders that the bindings overwrite once the row
			// receives its item.
			Label Nome = new Label { Text = "Nome", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, };
			Nome.SetBinding(Label.TextProperty, "Nome");
			Label Area = new Label { Text = "Area", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, };
			Area.SetBinding(Label.TextProperty, "Area");
			Label Pavimentos = new Label { Text = "Pavimentos", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), };
			Pavimentos.SetBinding(Label.TextProperty, "Pavimentos");
			Label Paredes = new Label { Text = "Paredes", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.End, };
			Paredes.SetBinding(Label.TextProperty, "Paredes");
			Label Tectos = new Label { Text = "Tectos", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.End, };
			Tectos.SetBinding(Label.TextProperty, "Tectos");

			fakeLabel = new Label();
			fakeLabel.SetBinding(Label.TextProperty, "Id");
			fakeLabel.IsVisible = false;

			eliminarIcon = new Image {
				Source = "Eliminar.png",
				WidthRequest = 30,
				HeightRequest = 30,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var tapGestureRecognizer1 = new TapGestureRecognizer();
			// webcalls is created here, on tap, rather than in the constructor, so EliminarDivisao
			// relies on this line (or OnButtonClicked_eliminar) having run first.
			tapGestureRecognizer1.Tapped += (s, e) => {
				webcalls = new WebCalls();
				EliminarDivisao(imo, fakeLabel.Text);
			};

			this.eliminarIcon.GestureRecognizers.Add(tapGestureRecognizer1);


			// Only the exact value "0" hides the icon; the page's edit and add actions need
			// exactly "1", so any other value shows the icon without allowing edits.
			if(Global.thisImovel.AcedeFicha== "0") {
				eliminarIcon.IsVisible = false;
			}

			// Area, Pavimentos, Paredes and Tectos sit side by side in one row under the bold
			// name.
			StackLayout plainStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Horizontal,
				Padding = 5,
				Spacing = 5,
				Children =
				{
					Area,
					Pavimentos,
					Paredes,
					Tectos
				}
			};

			StackLayout view = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					Nome,
					plainStack
				}
			};

			// fakeLabel is a child only so its binding resolves; because it is invisible, it takes
			// no space.
			StackLayout finalLayout = new StackLayout
			{
				Orientation= StackOrientation.Horizontal,
				Children =
				{
					view,
					eliminarIcon,
					fakeLabel
				}
			};

			View = finalLayout;
			View.VerticalOptions = LayoutOptions.FillAndExpand;
		}


		/// <summary>
		/// Builds a layout with no delete icon, so imo, page and webcalls are never assigned here.
		/// </summary>
		public DivisaoRow()
		{
			Label Nome = new Label { Text = "Nome", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, };
			Nome.SetBinding(Label.TextProperty, "Nome");
			Label Area = new Label { Text = "Area", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, };
			Area.SetBinding(Label.TextProperty, "Area");
			Label Pavimentos = new Label { Text = "Pavimentos", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), };
			Pavimentos.SetBinding(Label.TextProperty, "Pavimentos");
			Label Paredes = new Label { Text = "Paredes", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.End, };
			Paredes.SetBinding(Label.TextProperty, "Paredes");
			Label Tectos = new Label { Text = "Tectos", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), VerticalTextAlignment = TextAlignment.End, };
			Tectos.SetBinding(Label.TextProperty, "Tectos");


			StackLayout plainStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					Paredes,
					Tectos
				}
			};

			StackLayout view = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					Nome,
					Area,
					Pavimentos
				}
			};

			StackLayout finalLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children =
				{
					view,
					plainStack
				}
			};

			View = finalLayout;
			View.VerticalOptions = LayoutOptions.FillAndExpand;
		}

		/// <summary>
		/// Nothing happens unless CheckLogged returns true. The "2" delete goes to the server, and
		/// on success the owning page refetches, so the deleted row disappears.
		/// </summary>
		public async void EliminarDivisao(string imo, string divisao)
		{
			if (await Global.CheckLogged())
			{
				// The "2" argument selects deletion in setDivisaoDetails; the empty strings fill the
				// name, area and other fields that a delete does not use.
				if (await webcalls.setDivisaoDetails(imo, divisao, "", "", "", "", "", "2"))
				{
					page.GetDivisoes();
				}
				else
				{
					Application.Current.MainPage.DisplayAlert("Erro", "Aconteceu algo ao tentar guardar o proprietário. Tente de novo", "Ok");
				}
			}
		}

		/// <summary>
		/// Does the same as the tap handler: it creates a fresh WebCalls and then deletes the id
		/// held in fakeLabel.
		/// </summary>
		void OnButtonClicked_eliminar(object sender, EventArgs args)
		{
			webcalls = new WebCalls();
			EliminarDivisao(imo, fakeLabel.Text);
		}
	}

	/// <summary>
	/// The page content is a RelativeLayout that stacks the list and a full-size loading overlay.
	/// The list's items come from the server each time the page appears.
	/// </summary>
	public class DivisoesImovelPage : ContentPage
	{
		WebCalls webcalls;
		ActivityIndicator loading = new ActivityIndicator();
		StackLayout loadingLayout;
		/// <summary>
		/// An empty list bound at construction, so the ListView has a source before the first
		/// fetch; GetDivisoes later replaces it.
		/// </summary>
		List<Divisao> source;
		ListView listView;
		SearchBar searchBar;
		string idimovel;

		public DivisoesImovelPage(string id)
		{
			Title = AppResources.Divisoes;
			idimovel = id;
			webcalls = new WebCalls();
			BackgroundColor = Color.White;
			NavigationPage.SetBackButtonTitle(this, "");
			source = new List<Divisao>();

			// Each cell gets its own DivisaoRow that holds idimovel and this page, so any row can
			// delete and then trigger a refresh.
			listView = new ListView
			{
				RowHeight=70,
				ItemTemplate = new DataTemplate(() => {
					return new DivisaoRow(idimovel, this);
				}),
				SeparatorColor=Color.Silver,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			listView.ItemsSource = source;
			// Opens the edit page only when AcedeFicha is "1". The Area text has "m2" removed
			// first, so "25m2" is passed as "25".
			listView.ItemSelected += ((sender, e) =>
			{
				if (Global.thisImovel.AcedeFicha == "1")
				{
					if (e.SelectedItem != null)
					{
						var divisao = e.SelectedItem as Divisao;

						var page = new EditDivisaoPage(idimovel, divisao.Nome, divisao.Id,divisao.Area.Replace("m2", ""), divisao.Pavimentos, divisao.Paredes, divisao.Tectos, divisao.Obs);
						Navigation.PushAsync(page);
					}
				}
				// Clearing the selection lets the same row be tapped again. The clear itself
				// raises ItemSelected with a null item, which the null check handles.
				listView.SelectedItem = null;
			});

			var internalStack = new StackLayout
			{
				Spacing = 2,
				Padding = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					listView
				}
			};

			// The alpha of 0 makes the overlay's background fully transparent, so only the spinner
			// shows.
			loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(100, 100, 100, 0),
			};


			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			loadingLayout.Children.Add(loading);

			var finalLayout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Both children are pinned at (0,0) and sized to the parent. loadingLayout is added
			// second, so it draws over the list.
			finalLayout.Children.Add(
				internalStack,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; }));
			finalLayout.Children.Add(
				loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; }));

			this.Content = finalLayout;

			// The add button is created only when AcedeFicha is "1"; the page does not re-check it
			// later.
			if (Global.thisImovel.AcedeFicha == "1")
			{
				ToolbarItems.Add(new ToolbarItem
				{
					Icon = "Mais.png",
					Name = "Adicionar",
					Command = new Command(() =>
					{
						Navigation.PushAsync(new AddDivisoesPage(idimovel));
					})

				});
			}

			// The overlay starts hidden; OnAppearing shows it again before the fetch.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}


		/// <summary>
		/// Runs on every appearance, including a return from the add or edit pages, so changes made
		/// there show up in the list.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			GetDivisoes();
		}

		/// <summary>
		/// Unlike the row's delete, a success here pops this page instead of reloading the list.
		/// The overlay is hidden afterwards in every case that returns normally.
		/// </summary>
		public async void EliminarDivisao(string id)
		{
			
			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			if (await Global.CheckLogged())
			{
				if (await webcalls.setDivisaoDetails(idimovel, id, "", "", "", "", "", "2"))
				{
					Navigation.PopAsync(true);
				}
				else
				{
					await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");
				}
			}
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
			
		}

		/// <summary>
		/// When CheckLogged or GetDivisoesProspeccao returns false, the list keeps its previous
		/// items and only the overlay is hidden.
		/// </summary>
		public async void GetDivisoes()
		{
			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			if (await Global.CheckLogged())
			{
				if (await webcalls.GetDivisoesProspeccao(idimovel))
				{
					// Points the list at the shared global list, which the shown code reads after
					// the fetch returns true; the local source list is not used again.
					listView.ItemsSource = Global.divisaoList;
				}
			}
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}
	}
}
