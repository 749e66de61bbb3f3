/*
 * Shows a property's characteristics as a grouped list that can be filtered by type, with a button
 * that opens its divisions page. The constructor builds the layout: a picker and button row above
 * the list, plus a transparent loading overlay stacked on top in a RelativeLayout. OnAppearing
 * shows the overlay and calls GetCaracteristica, and each picker change calls it again. After a
 * successful fetch, GetCaracteristica reads Global.caracteristicaList, groups it by
 * CaracteristicasGrupo and binds the groups to the list. It then hides the overlay, and hides the
 * list when nothing is bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
	public class CaracteristicasImovelProspeccaoPage : ContentPage
	{		
		StackLayout loadingLayout;
		ActivityIndicator loading = new ActivityIndicator();
		List<Caracteristica> source;
		ListView listView;
		SearchBar searchBar;
		Picker tipoCaracteristicaPicker;
		WebCalls webcalls ;
		string idimovel;
		bool isProsp; 

		public CaracteristicasImovelProspeccaoPage(string id, bool prospeccao)
		{
			// Set our title

			Title = AppResources.Caracteristicas;
			isProsp = prospeccao;

			// Initialize our WebCalls class
			webcalls = new WebCalls();
			idimovel = id;
			// The id is written to Global.accaoImovel before Global.ResetFields runs.
			Global.accaoImovel = id;
			Global.ResetFields ();

			// background color
			BackgroundColor = Color.White;

			//no title back button
			NavigationPage.SetBackButtonTitle(this, "");

			//create source
			source = new List<Caracteristica>();			

			// ListView
			listView = new ListView()
			{
				RowHeight = 50,
				SeparatorColor = Color.Silver,
				ItemTemplate = new DataTemplate (() => 
					{
						return new CaracteristicaImovelRow();
					}),
				GroupHeaderTemplate = new DataTemplate (typeof(CaracteristicaImovelHeaderRow)),
				VerticalOptions = LayoutOptions.FillAndExpand,  
			};

			// Set our ListView attributes
			listView.RowHeight = 60;
			listView.SeparatorColor = Global.lineSeparatorColor;
			listView.HasUnevenRows = true;
			listView.IsGroupingEnabled = true;
			// The list starts bound to this empty list and is rebound to the grouped collection
			// after a successful fetch.
			listView.ItemsSource = source; 
			//set filter type of caracteristicas
			tipoCaracteristicaPicker = new Picker
			{
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.Start
			};

			// Item order matters because GetCaracteristica sends the index plus one as the type
			// code. Caracteristicas sends "1" and Energias at index 4 sends "5". Seleccionados at
			// index 5 sends "-2" instead.
			tipoCaracteristicaPicker.Items.Add(AppResources.Caracteristicas);
			tipoCaracteristicaPicker.Items.Add(AppResources.Facilidades);
			tipoCaracteristicaPicker.Items.Add(AppResources.MeioEnvolvente);
			tipoCaracteristicaPicker.Items.Add(AppResources.Domotica);
			tipoCaracteristicaPicker.Items.Add(AppResources.Energias);
			tipoCaracteristicaPicker.Items.Add(AppResources.Seleccionados);
			// The index is set before the handler is attached, so building the page does not start
			// a fetch.
			tipoCaracteristicaPicker.SelectedIndex = 0; 

			// Fetches started here do not show the overlay, because only OnAppearing turns it on.
			tipoCaracteristicaPicker.SelectedIndexChanged += (sender, e) => 
			{ 
				GetCaracteristica();
			}; 

			var divBtn = new Button()
			{ 
				Text = AppResources.Divisoes,
				WidthRequest = 100,
				FontAttributes = FontAttributes.Bold,
				TextColor = Color.White,
				FontSize = 16,
				BackgroundColor = Global.JALVIROGreenColor,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			divBtn.Clicked += (object sender, EventArgs e) => 
			{
				this.Navigation.PushAsync(new DivisoesImovelPage(idimovel));
			};

			var stack1 = new StackLayout 
			{
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 10,
				Spacing = 10,
				Children = { tipoCaracteristicaPicker, divBtn }
			};

			var stack = new StackLayout { Spacing = 0, Children={stack1, listView}};

			// Loading INdicator layout
			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};
			loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor =  Color.FromRgba(100, 100, 100, 0),
			};
			loadingLayout.Children.Add(loading);
			// Create a RelativeLayout so we can hide a loading layout over all elements
			var rootLayout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			rootLayout.Children.Add(stack,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			// The overlay is added after the main stack, so it is drawn above it and covers the
			// whole page.
			rootLayout.Children.Add(loadingLayout,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			Content = rootLayout;

			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
			// Outside prospecção the picker is hidden, and every fetch uses "-2" because isProsp
			// is false.
			if (!isProsp) 
			{ 
				tipoCaracteristicaPicker.IsVisible = false;
			}

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			loading.IsRunning = true;
			loadingLayout.IsVisible = true;

			//Load Grupos
			GetCaracteristica();  

		}

		public async void GetCaracteristica()
		{

			if (await Global.CheckLogged())
			{
				var sucesso = false;

				if (tipoCaracteristicaPicker.SelectedIndex != 5 && isProsp == true)
				{
					sucesso = await webcalls.GetCaracteristicas(idimovel, (tipoCaracteristicaPicker.SelectedIndex + 1).ToString());
				}
				else 
				{
					// This branch covers both the Seleccionados entry and pages that are not
					// prospecção.
					sucesso = await webcalls.GetCaracteristicas(idimovel, "-2");
				}

				if (sucesso)
				{
					// GroupBy keeps first-appearance order. For example, items in groups A, B, A
					// become group A with two items, followed by group B with one.
					var grouping = new ObservableCollection<Grouping<string, Caracteristica>>(Global.caracteristicaList.GroupBy(caracteristica => caracteristica.CaracteristicasGrupo).Select(grupo => new Grouping<string, Caracteristica>(grupo.Key, grupo)));
					listView.ItemsSource = grouping;  					 
				}
			}
			// The overlay is cleared on every path, including when login fails or the call is
			// unsuccessful.
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;

			// For a grouped source this counts groups. After a failed first fetch, the empty
			// initial source gives 0, so the list is hidden.
			if (Extensions.ToArray(listView.ItemsSource, typeof(object)).Length <= 0) 
			{
				listView.IsVisible = false;
			}
			else
			{
				listView.IsVisible = true;
			}
		}
	}
}
