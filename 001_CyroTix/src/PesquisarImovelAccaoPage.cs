/*
 * Lets the user search properties by text and pick one from a list. Submitting the search bar
 * shows a dimming overlay and runs GetImoveis. GetImoveis awaits Global.CheckLogged, asks WebCalls
 * for matches to the typed text, and then binds the list to Global.imoveis or shows an alert.
 * Tapping a row stores that row's Imovel and pops the page.
 */
using System;

using Xamarin.Forms;
using System.Collections.Generic;
using System.Net.Http;

namespace CyroTix
{
    /// <summary>
    /// Property search that returns the chosen property to the calling screen through Global.imovelEscolhido.
    /// </summary>
    public class PesquisarImovelAccaoPage : ContentPage
    {
        List<Imovel> source;
        ListView listView;
        SearchBar searchBar;
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        WebCalls webcalls;

        public PesquisarImovelAccaoPage()
        {
            this.Title = AppResources.TituloImoveis;
            this.BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");
            webcalls = new WebCalls();
            // Replacing the shared list with an empty one makes the page open blank instead of
            // showing results from an earlier search.
            Global.imoveis = new List<Imovel>();

            source = new List<Imovel>();
            // The list bound below is the same object as Global.imoveis.
            source = Global.imoveis;

            listView = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() => new ImoveisListRow2()),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                SeparatorColor = Color.Silver
            };
            listView.ItemsSource = source;

            // Selecting a row hands that row's Imovel back to the calling screen and closes this
            // page.
            listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // The caller reads Global.imovelEscolhido after this page is popped.
                    Global.imovelEscolhido = e.SelectedItem as Imovel;
                    Navigation.PopAsync(true);
                }
                // Clearing the selection raises ItemSelected again with a null item, which the
                // check above ignores. It also lets the same row be tapped again later.
                listView.SelectedItem = null;
            };

            searchBar = new SearchBar();
            searchBar.HeightRequest = 50;
            // The command runs when the user submits the search, not on each keystroke.
            searchBar.SearchCommand = new Command(() =>
            {
                loading.IsRunning = true;
                loadingLayout.IsVisible = true;
                GetImoveis();
            });
            searchBar.TextChanged += (sender, e) =>
         {
         };

            StackLayout stack = new StackLayout
            {
                Spacing = 0,
                Children = {
                     searchBar,
                     listView,
                }
            };

            var relative = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,


            };
            relative.Children.Add(stack,
                                 Constraint.Constant(0),
                                 Constraint.Constant(0),
                                 Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                  Constraint.RelativeToParent((parent) => { return parent.Height; })
                                 );
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 50),
                Children = { loading }
            };
            relative.Children.Add(loadingLayout,
                Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                   Constraint.RelativeToParent((parent) => { return parent.Height; })
                                 );
            // The overlay starts hidden and is raised only by the search command.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
            Content = relative;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

        }

        public async void GetImoveis()
        {

            // Awaited first, so the search request starts only after this call completes.
            await Global.CheckLogged();

            var response = await webcalls.getImoveisListPesquisa(this.searchBar.Text);
            if (response)
            {
                // The list is rebound to Global.imoveis after a successful search.
                listView.ItemsSource = Global.imoveis;
            }
            else
            {
                // After a failed search, ItemsSource keeps its previous list, which is the empty
                // list from the constructor if nothing has loaded yet.
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");

            }
            // Cleared after both outcomes so the overlay does not stay stuck over the list.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;


            // Counts the items currently bound. An empty result, from a search with no matches or
            // the initial empty list, hides the list view.
            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0)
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
