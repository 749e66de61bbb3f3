/*
 * Shows a searchable, paged list of prospection entidades, fetched by
 * WebCalls.GetClientesProspeccao and displayed from the shared Global.entidades list. Paging state
 * lives in static Global fields. Global.page is the page number to request, Global.isLoadingList
 * blocks overlapping scroll loads, and Global.haMais must be true before scrolling fetches another
 * page. Construction, OnAppearing, pull-to-refresh, search and scrolling near the end all reset or
 * advance Global.page and then call GetProprietarios. GetProprietarios covers the page with a
 * loading overlay during the call and hides the list when it has no items. Tapping a row opens the
 * detail page for that entidade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
namespace CyroTix
{
    public class ProspeccaoEntidadesListPage : ContentPage
    {
        GlobalSideMenuLayout _layout;
        StackLayout loadingLayout;
        ActivityIndicator loading = new ActivityIndicator();
        List<Entidade> source;
        ListView listView;
        SearchBar searchBar;
        WebCalls webcalls;

        public ProspeccaoEntidadesListPage()
        {
            Title = AppResources.TituloEntidadesProspecao;
            webcalls = new WebCalls();
            Global.ResetFields();
            // Global state is reset here because other code shares it; page 1 is the first page
            // requested.
            Global.entidades = new List<Entidade>();
            Global.page = 1;
            Global.isLoadingList = false;
            BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");
            source = new List<Entidade>();


            listView = new ListView
            {
                RowHeight = 80,
                ItemTemplate = new DataTemplate(typeof(ContactListRow)),
                SeparatorColor = Color.Silver,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The list starts bound to an empty local list, and the first successful load rebinds
            // it to Global.entidades.
            listView.ItemsSource = source;


            listView.ItemTapped += (sender, e) =>
            {
                // Taps that leave no selection are ignored. The selection is cleared again in
                // OnAppearing.
                if (((ListView)sender).SelectedItem == null)
                    return;

                var entidade = e.Item as Entidade;

                string id = "";
                string edit = "";

                id = entidade.Id;
                edit = entidade.Edit;

                Navigation.PushAsync(new EntidadeDetalheProspeccaoPage(id, edit));
            };

            listView.ItemAppearing += (sender, e) =>
            {
                var entidade = (Entidade)e.Item;
                var index = Global.entidades.IndexOf(entidade);
                // The next page is requested when one of the last two items appears. For example,
                // with 20 items loaded, index 18 or 19 triggers it. The flag is set before the
                // call so that rows appearing during the load do not request a page again.
                if (Global.entidades.Count - 2 <= index && !Global.isLoadingList && Global.haMais)
                {

                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;

                    // Indicar que se está a carregar a tabela para não chamar em outro trhead
                    Global.isLoadingList = true;
                    Global.page++;

                    GetProprietarios();


                }
            };



            listView.IsPullToRefreshEnabled = true;
            listView.Refreshing += (sender, e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                // Refresh drops the loaded items and restarts at page 1. The flag stays set until
                // page 1 is in, so old rows appearing meanwhile do not request a next page.
                Global.entidades = new List<Entidade>();
                Global.page = 1;
                Global.isLoadingList = true;

                GetProprietarios();

                // GetProprietarios is async void and returns at its first await, so the pull
                // spinner stops at once. The loading overlay takes its place until the data
                // arrives.
                listView.EndRefresh();
            };


            searchBar = new SearchBar()
            { HeightRequest = 50, };
            // A search restarts paging at page 1, using the search bar text as the filter.
            searchBar.SearchCommand = new Command(() =>
            {
                Global.page = 1;
                Global.entidades = new List<Entidade>();


                GetProprietarios();
            });

            searchBar.TextChanged += (sender, e) =>
            {
                // Only clearing the text reloads the list; other edits wait for the search
                // command.
                if (searchBar.Text == "")
                {
                    Global.page = 1;
                    Global.entidades = new List<Entidade>();

                    GetProprietarios();

                }
            };

            var stack = new StackLayout { Spacing = 0 };

            stack.Children.Add(searchBar);

            stack.Children.Add(listView);



            // This overlay is added after the list in the RelativeLayout, so it lies on top of it.
            // Its background has zero alpha, so only the indicator is visible.
            loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100, 100, 100, 0) };
            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };


            loadingLayout.Children.Add(loading);

            // Page content


            var relativeLayout = new RelativeLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };



            relativeLayout.Children.Add(stack, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            }), Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            }));



            relativeLayout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            }), Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            }));




            Content = relativeLayout;




            // The add button is shown only when the prospection permission string is "1".
            if (WebCalls.PermissaoProspeccao == "1")
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "Mais.png",
                    Name = "Adicionar",
                    Command = new Command(() =>
                    {
                        Navigation.PushAsync(new AdicionarEntidadeProspeccaoPage());
                    })
                   
                 });
            }


            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            listView.SelectedItem = null;
            // The list reloads from page 1 every time the page appears, including on return from the
            // detail or add pages.
            Global.page = 1;
            GetProprietarios();
        }
       

        /// <summary>
        /// Requests Global.page using the search text and the Global contact, BI and contributor
        /// filters. On success, the list is rebound to Global.entidades and given a new template so
        /// that the rows show the current items.
        /// </summary>
        public async void  GetProprietarios()
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            if (await Global.CheckLogged())
            {
                if (await webcalls.GetClientesProspeccao(searchBar.Text, Global.CurrentContacto, Global.CurrentBI, Global.CurrentContri, Global.page.ToString()))
                {
                    listView.ItemsSource = Global.entidades;
                    listView.ItemTemplate = new DataTemplate(typeof(ContactListRow));


                }
                else
                {
                    // A failed page is asked for again on the next scroll.
                    Global.page--;
                }

                // This flag is cleared only after a logged-in attempt, whether or not it
                // succeeded.
                Global.isLoadingList = false;
            }

            loading.IsRunning = false;
            loadingLayout.IsVisible = false;

            // The list is hidden when the bound source has no items, leaving only the search bar.
            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0)
                listView.IsVisible = false;
            else
                listView.IsVisible = true;

        }


    }
}
