/*
 * Shows a list of rooms read from Global.database and, when one is tapped, adds it to the property
 * whose id the page was built with by calling the web service. The constructor builds the list
 * under a see-through overlay that holds a spinner. AddDivisao shows that overlay while it checks
 * the login and sends the request. It then shows a success toast or an error alert and hides the
 * overlay again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace CyroTix
{
    public class AddDivisoesPage : ContentPage
    {
        WebCalls webcalls;
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        List<Divisao> source;
        ListView listView;
        SearchBar searchBar;
        /// <summary>
        /// Id of the property that every selected room is added to, set once from the constructor
        /// argument.
        /// </summary>
        string idimovel;

        public AddDivisoesPage(string id)
        {
            this.Title = AppResources.AdicionarDivisoes;

            idimovel = id;

            webcalls = new WebCalls();
            this.BackgroundColor = Color.White;

            //Back style
            NavigationPage.SetBackButtonTitle(this, "");
            source = new List<Divisao>();

            listView = new ListView
            {
                RowHeight = 50,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                    {
                        return new DivisaoRow();
                    }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            //List layout
            var listLayout = new StackLayout()
            {
                Spacing = 2,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    listView
                }
            };
            // The list is filled once here when the page is built; OnAppearing does not reload it.
            listView.ItemsSource = Global.database.GetDivisoes();

            listView.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem below raises this event again with a null item, which this
                // check skips; clearing also lets the same row be tapped a second time.
                if (e.SelectedItem != null)
                {
                    DivisaoCache divisao = e.SelectedItem as DivisaoCache;
                    AddDivisao(divisao.MyId);
                }
                listView.SelectedItem = null;
            };

            // Full-page layer for the spinner; its alpha of 0 keeps it see-through, so only the
            // spinner shows while it is visible.
            var overlay = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),

            };

            this.loadingLayout = overlay;

            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            overlay.Children.Add(loading);

            var layout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            layout.Children.Add(listLayout
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            // Added after the list so that the overlay is drawn on top of it.
            layout.Children.Add(overlay
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            this.Content = layout;
            // The overlay starts hidden and is shown only while AddDivisao runs.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Runs from the tap handler without being awaited. If the login check fails, no request is
        /// sent and no message is shown. The overlay is still hidden at the end, just as it is
        /// after success or failure.
        /// </summary>
        public async void AddDivisao(string idDivisao)
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            if (await Global.CheckLogged())
            {
                // Adds the room with empty measures and notes; the last argument is "1" here
                // and "0" when an edit is saved.
                if (await webcalls.setDivisaoDetails(idimovel, idDivisao, "", "", "", "", "", "1"))
                {
                    UserDialogs.Instance.ShowSuccess(AppResources.CorpoDIvisaoAdicionadaSucessoAlerta, 2000);
                }
                else
                {
                    this.DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");
                }
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
