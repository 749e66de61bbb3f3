/*
 * Lists the properties of one prospect entity and opens a property's detail page when its row is
 * tapped. Each time the page appears, GetImoveis checks the login and asks WebCalls for the
 * properties of the id given to the constructor. On success it binds the list to the Imoveis of
 * the static EntidadeDetalheProspeccaoPage.thisProprietario, then hides the list if it has no
 * rows. The loading overlay sits above the list in the same RelativeLayout, but OnAppearing does
 * not turn it on, so it stays hidden.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using ModernHttpClient;
using Xamarin.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Acr.UserDialogs;
using System.Linq;

namespace CyroTix
{
	public class ImovelListEntidadeProspPage : ContentPage
	{
		StackLayout loadingLayout;
		ActivityIndicator loading = new ActivityIndicator();
		List<Imovel> source;
		ListView listView;
		SearchBar searchBar;
		WebCalls webcalls;
		string id;

		public ImovelListEntidadeProspPage (string id)
		{
			this.Title = AppResources.TituloImoveis;

			webcalls = new WebCalls ();
			this.id = id;

			Global.ResetFields ();

			this.BackgroundColor = Color.White;

			NavigationPage.SetBackButtonTitle (this, ""); 
			source = new List<Imovel> ();



			listView = new ListView {
				RowHeight = 90,
				ItemTemplate = new DataTemplate (() => new ImoveisListRow2()),
				SeparatorColor = Color.Silver,			
				HasUnevenRows = false,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// Clearing SelectedItem at the end of the handler raises ItemSelected again with a
			// null item; the null check turns that second call into a no-op, so only one detail
			// page is pushed per tap.
			listView.ItemSelected += (object sender, SelectedItemChangedEventArgs e) => {
				if (e.SelectedItem != null) {
					Imovel imovel = e.SelectedItem as Imovel;
					// The detail page is built from the selected row's own Id and AcedeFicha
					// values.
					ImoveDetalheProspeccaoPage page = new ImoveDetalheProspeccaoPage (imovel.Id,imovel.AcedeFicha);

					this.Navigation.PushAsync (page);

				}
				listView.SelectedItem = null; // De-selects the row
			};


			StackLayout mainLayout = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing =0,
				Children = { listView }
			};

			loadingLayout= new StackLayout(){HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor= Color.FromRgba(100,100,100,0)
			};

			loading = new ActivityIndicator () {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};


			loadingLayout.Children.Add (loading);

			RelativeLayout Container = new RelativeLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			Container.Children.Add(mainLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) =>{ return parent.Width; }),
				Constraint.RelativeToParent((parent) =>{ return parent.Height; }));

			Container.Children.Add(loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) =>{ return parent.Width; }),
				Constraint.RelativeToParent((parent) =>{ return parent.Height; }));

			Content = Container;

			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// This runs on every appearance, including a return from a detail page, so the request
			// and the rebinding are repeated each time.
			GetImoveis ();
		}



		public async void GetImoveis()
		{
			if (await Global.CheckLogged ())
			{
				// On a false result ItemsSource keeps its previous value, which is null until some
				// load succeeds, because the constructor never assigns source to the list.
				if (await webcalls.GetImoveisProprietario(id,"1")) {
					listView.ItemsSource = EntidadeDetalheProspeccaoPage.thisProprietario.Imoveis;
				}
			} 
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;


			// With no items the list is hidden, leaving only the white background; so is it while
			// ItemsSource is still null, for example after a failed login or request on the first
			// load.
			if(listView.ItemsSource == null || listView.ItemsSource.ToArray(typeof(object)).Length<=0){
				listView.IsVisible = false;
			}
			else
			{
				listView.IsVisible = true;
			}

		}
	}
}
