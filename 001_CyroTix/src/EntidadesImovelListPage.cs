/*
 * Shows a client's property list, loaded through WebCalls into shared Global state, with a
 * transparent overlay holding a spinner while a load runs. The constructor resets the shared
 * paging flags, registers this page in Global.xPage, and builds the list and the overlay.
 * OnAppearing starts GetImoveis. When both the login check and the web call succeed, GetImoveis
 * swaps the list source for Global.entidade.Imoveis. Scrolling near the end of Global.imoveis
 * bumps Global.page and calls GetImoveis again, guarded by Global.isLoadingList and Global.haMais.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using FFImageLoading.Forms;

namespace CyroTix
{
    public class EntidadesImovelListPage : ContentPage
    {

        WebCalls webcalls;
        StackLayout loadingLayout;
        List<Imovel> source;

        ListView listView;
        SearchBar searchBar;

        int lastPosition;

        string idcli;

        ActivityIndicator loading = new ActivityIndicator();

        public EntidadesImovelListPage(string idCliente)
        {
            // Paging state lives in Global, so each new instance restarts from page 0 with loading
            // unblocked.
            Global.page = 0;
            Global.isLoadingList = false;
            Global.xPage = this;

            idcli = idCliente;

            Title = AppResources.TituloImoveis;
            BackgroundColor = Color.White;

            //Volta 
            NavigationPage.SetBackButtonTitle(this, "");


            webcalls = new WebCalls();


            BackgroundColor = Color.White;

            //Volta 
            NavigationPage.SetBackButtonTitle(this, "");

            // The list starts with this empty source, which it keeps if the first load does not
            // replace it.
            source = new List<Imovel>();


            listView = new ListView
            {
                RowHeight = 90,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow2();
                }),




                VerticalOptions = LayoutOptions.FillAndExpand,

                SeparatorColor = Color.Silver



            };

            listView.ItemsSource = source;

            listView.ItemSelected += (sender, e) =>
            {

                // Clearing SelectedItem below raises this event again with a null item, which this
                // check ignores.
                if (e.SelectedItem != null)
                {
                    Imovel imovel = e.SelectedItem as Imovel;

                    var nextPage = new ImovelDetalhePage(imovel.Id, imovel.AcedeFicha);
                    Navigation.PushAsync(nextPage);
                }

                // Resetting the selection lets the same row be tapped again to reopen its detail
                // page.
                listView.SelectedItem = null;



            };



            // The handler reads loadingLayout and loading only when it fires, so it uses the
            // instances assigned further down in the constructor.
            listView.ItemAppearing += async (sender, e) =>
            {
                var item = (Imovel)e.Item;
                int index = Global.imoveis.IndexOf(item);

                // Fires when the shown item is one of the last two in Global.imoveis; with 20
                // items, index 18 or 19 qualifies, while isLoadingList blocks a second request and
                // haMais stops paging once nothing more is available.
                if ((Global.imoveis.Count - 2 <= index) && (!Global.isLoadingList) && (Global.haMais))
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.isLoadingList = true;

                    lastPosition = Global.imoveis.Count - 2;
                    Global.page++;
                    GetImoveis();
                }
            };


            var stack = new StackLayout
            {

                Spacing = 2,
                Padding = 5,

                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children = 
                {
                    listView,

                }
            };


            // Added to the RelativeLayout after the list with the same full-size constraints, so
            // it is drawn over the list; alpha 0 keeps its background transparent.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0)
            };

            // Replaces the indicator created at the field; this one is added to the overlay and is
            // the one toggled by the other methods.
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            loadingLayout.Children.Add(loading);



            var relalayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };


            relalayout.Children.Add(
                stack,
                Constraint.Constant(0),

                 Constraint.Constant(0),
                 Constraint.RelativeToParent((parent) => { return parent.Width; }),
                 Constraint.RelativeToParent((parent) => { return parent.Height; })
                );


            relalayout.Children.Add(
                loadingLayout,
                Constraint.Constant(0),

                 Constraint.Constant(0),
                 Constraint.RelativeToParent((parent) => { return parent.Width; }),
                 Constraint.RelativeToParent((parent) => { return parent.Height; })
                );




            Content = relalayout;

            // The overlay starts hidden; OnAppearing shows it before loading.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            GetImoveis();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Setting the flag while the page is hidden makes the ItemAppearing check refuse
            // further page loads.
            Global.isLoadingList = true;
        }


        public async void GetImoveis()
        {

            if (await Global.CheckLogged())
            {

                if (await webcalls.GetImoveisProprietario(idcli, "0"))
                {
                    listView.ItemsSource = Global.entidade.Imoveis;
                }

            }
            // Runs whether or not the login check and web call succeeded, so the spinner is always
            // dismissed; on failure the list keeps its previous source.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;

            // A source with no items hides the list entirely instead of showing an empty one.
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
