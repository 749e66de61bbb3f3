/*
 * Lets the user pick a property owner from a list and returns the pick to
 * ImoveDetalheProspeccaoPage by writing its static proprietarioEscolhido field before popping
 * back. The constructor builds the list, a search button and a spinner overlay stacked over the
 * content. Each OnAppearing shows the overlay and starts GetProprietarios, which checks login,
 * asks WebCalls for owner choices using the Global.Current* search fields and, on success, rebinds
 * the list to Global.entidades. Every branch of the fetch hides the overlay again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix
{
	/// <summary>
	/// Lists candidate owners for a property and hands the chosen one back to the prospecting
	/// screen through the static ImoveDetalheProspeccaoPage.proprietarioEscolhido.
	/// </summary>
	public class ListaEscolhaProprietarioPage : ContentPage
	{
        GlobalSideMenuLayout _layout;
        StackLayout loadingLayout;

        /// <summary>
        /// Initial rows only; a successful fetch rebinds ItemsSource to Global.entidades instead of
        /// filling this list.
        /// </summary>
        List<Entidade> source;
        ListView listView;
        SearchBar searchBar;
        WebCalls webcalls;
        string idimovel;

        Button openButton;
	    ActivityIndicator loading = new ActivityIndicator();

        public ListaEscolhaProprietarioPage(string id)
		{

            Title = AppResources.Proprietario;

            webcalls = new WebCalls();
            idimovel = id;

            // Runs at construction, before the first OnAppearing fetch reads Global.CurrentNome,
            // CurrentContacto, CurrentBI and CurrentContri.
            Global.ResetFields();

            BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");

            source = new List<Entidade>();

            // Three fixed owners, shown while the first fetch runs or if it fails.
            source.Add(new Entidade("rui", "1","", "1000001"));
            source.Add(new Entidade("marta", "1", "", "10000002"));
            source.Add(new Entidade("sofia", "1", "", "10000003"));

            listView = new ListView
            {
                RowHeight = 80,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new ContactListRow();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            listView.ItemsSource = source;

            listView.ItemSelected += (sender, e) =>
            {
                // The as-cast gives null for any item that is not an Entidade, and that null is
                // stored and the page pops all the same.
                ImoveDetalheProspeccaoPage.proprietarioEscolhido = e.SelectedItem as Entidade;

                Navigation.PopAsync(true);
            };

            openButton = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.Transparent,
                Image = "PesquisarDark.png",
                WidthRequest = 40
            };

            openButton.Clicked += (sender, args) =>
            {
                // When the search page is popped, OnAppearing runs here again and re-fetches with
                // the Global.Current* values as they stand then.
                Navigation.PushAsync(new ProspImoveisPesquisaPage("1"));
            };

            var toolbar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 10,
                Children = { openButton }
            };

            var content = new StackLayout
            {
                Spacing = 0,
                Children =
                        {
                            toolbar,listView
                        }
            };
        
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0)

            };
           

            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);

            // Both children sit at 0,0 with the parent's full size, and loadingLayout is added
            // second, so it is drawn over the toolbar and list.
            Content = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                        {
                            {
                            	content,
                            	Constraint.Constant(0),
                            	Constraint.Constant(0),
                            	Constraint.RelativeToParent((parent) => {
                            		return parent.Width;
                            	}),
                            	Constraint.RelativeToParent((parent) => {
                                 return parent.Height;
                            	})

                            },
                            {
                            	loadingLayout,
                            	Constraint.Constant(0),
                            	Constraint.Constant(0),
                            	Constraint.RelativeToParent((parent) => {
                                 return parent.Width;
                            	}),
                            	Constraint.RelativeToParent((parent) => {
                                 return parent.Height;
                            	})

                            }
                        }

            };

            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

        }

		protected override void OnAppearing()
		{
            
            base.OnAppearing();

            // GetProprietarios is not awaited, so OnAppearing returns at once and the overlay
            // stays up until that method hides it.
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            
            GetProprietarios();
		}

        public async void GetProprietarios()
		{
			// Without a login nothing is requested and the outer else only hides the overlay,
			// leaving the current rows.
			bool logged = await Global.CheckLogged();
			if (logged == true)
			{
			// A true result means the owners are in Global.entidades; the last argument is passed
			// as the literal "1".
			bool ok = await webcalls.GetEscolhasProprietariosProspeccao(Global.CurrentNome, Global.CurrentContacto, Global.CurrentBI, Global.CurrentContri, "1");

			if (ok == true)
			{
				listView.ItemsSource = Global.entidades;
				loading.IsRunning = false;
				loadingLayout.IsVisible = false;
			}
			else
			{
				// On failure the list keeps whatever it had bound, the fixed rows or an earlier
				// result.
				loading.IsRunning = false;
				loadingLayout.IsVisible = false;
			}
		}
			else
			{
				loading.IsRunning = false;
				loadingLayout.IsVisible = false;
			}
	}
}


}
