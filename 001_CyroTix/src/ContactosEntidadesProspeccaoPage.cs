/*
 * Shows the contact list of one prospect entity. The constructor builds a full-page list with a
 * loading overlay stacked above it in a RelativeLayout. Each time the page appears, the overlay is
 * shown and GetProprietarios checks the login and asks WebCalls for the entity's detail. On
 * success it binds the list to the Contactos of EntidadeDetalheProspeccaoPage.thisProprietario, a
 * static shared with that page. The overlay is hidden after the awaits whether or not the login
 * check or the request succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace CyroTix
{
	public class ContactosEntidadesProspeccaoPage : ContentPage
	{
		StackLayout loadingLayout;
		ActivityIndicator loading = new ActivityIndicator();
		List<Entidade> source;
		ListView listView;
		SearchBar searchBar;
		WebCalls webcalls;
		string identidade;

		public ContactosEntidadesProspeccaoPage (string id,string canedit)
		{
			this.Title = AppResources.Contacto;
			webcalls = new WebCalls ();
			identidade = id;
			Global.ResetFields ();

			this.BackgroundColor = Color.White;

			NavigationPage.SetBackButtonTitle (this, ""); 
			source = new List<Entidade> ();



			listView = new ListView {
				RowHeight = 80,
				ItemTemplate = new DataTemplate (() => new EntidadeContactoRow ()),
				SeparatorColor = Color.Silver,			
				HasUnevenRows = false,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			listView.ItemsSource = source;


			StackLayout mainLayout = new StackLayout {
				Spacing =0,
				Children = { listView }
			};

			// Alpha is 0, so the overlay is transparent and only the spinner shows; being added to
			// Container after mainLayout, it sits on top of the list while visible.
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

			// The add button appears only when canedit is exactly the string "1"; any other value,
			// including null, leaves the toolbar empty.
			if (canedit=="1") {
				this.ToolbarItems.Add(new ToolbarItem() {
					Icon = "Mais.png",
					Name= "Adicionar",
					Command = new Command (() => {
						Navigation.PushAsync(new AddContactoProprietarioPage(identidade));
					})
				});
			}

			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}
		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			loading.IsRunning = true;
			loadingLayout.IsVisible = true;
			GetProprietarios ();
		}



		public async void GetContactos()
		{
			if (await Global.CheckLogged ())
			{
				listView.ItemsSource = EntidadeDetalheProspeccaoPage.thisProprietario.Contactos;


			} 
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;

			// ItemsSource is whatever the login check left, either the shared Contactos or the
			// empty list set in the constructor, and an empty source hides the list.
			if(listView.ItemsSource.ToArray(typeof(object)).Length<=0){
				listView.IsVisible = false;
			}
			else
			{
				listView.IsVisible = true;
			}

		}

		public async void GetProprietarios()
		{
			if (await Global.CheckLogged ())
			{
				// When this call returns false the list keeps its previous source, which on the
				// first load is the empty list from the constructor.
				if (await webcalls.GetClienteProspeccaoDetalhe(identidade,"1")) {
					listView.ItemsSource = EntidadeDetalheProspeccaoPage.thisProprietario.Contactos;
				}
					
				} 
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}
	}
}
