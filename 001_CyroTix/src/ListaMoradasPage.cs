/*
 * Shows the addresses found for a postal code given in two parts and hands the chosen one back
 * through Global. Each OnAppearing shows a spinner overlay and starts GetPostais, which checks
 * login, calls WebCalls.getMorada with both parts and, on success, binds the list to
 * Global.tempMoradas. Selecting a row stores it in Global.tempMorada, sets Global.setupMorada and
 * pops the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix
{
    public class ListaMoradasPage : ContentPage
    {
        StackLayout loadingLayout;

        List<Entidade> source;
        ListView listView;
        SearchBar searchBar;
        WebCalls webcalls;
        string idimovel;

        /// <summary>
        /// The two postal code parts, kept from the constructor and sent unchanged on every fetch.
        /// </summary>
        string cod1;
        string cod2;

        ActivityIndicator loading = new ActivityIndicator();

        public ListaMoradasPage(string cp1, string cp2)
        {


            webcalls = new WebCalls();

            cod1 = cp1;
            cod2 = cp2;

            listView = new ListView
            {
                RowHeight = 80,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new MoradaRow();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // source is never assigned in this class, so the list shows no rows until GetPostais
            // binds Global.tempMoradas.
            listView.ItemsSource = source;

            listView.ItemSelected += (sender, e) =>
            {
                // Rows are cast to Imovel here; setupMorada is set to true even when the cast
                // yields null.
                Global.tempMorada = e.SelectedItem as Imovel;
                Global.setupMorada = true;
                Navigation.PopAsync(true);
            };


            var content = new StackLayout
            {
                Spacing = 0,
                Children =
                        {
                            listView
                        }
            };


            // Overlay with zero alpha holding the spinner, stacked above content and sized to the
            // whole page by the RelativeLayout constraints below.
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

            // GetPostais is not awaited; every one of its branches hides the overlay again.
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            
            // Runs on every appearance, so the addresses are fetched again each time the page is
            // shown.
            GetPostais();
		}

        public async void GetPostais()
		{
			bool logged = await Global.CheckLogged();
			if (logged == true)
			{
			// A true result means the addresses are in Global.tempMoradas; false or no login
			// leaves the list as it was.
			bool ok = await webcalls.getMorada(cod1, cod2);

			if (ok == true)
			{
				listView.ItemsSource = Global.tempMoradas;
				loadingLayout.IsVisible = false;
				loading.IsRunning = false;
			}
			else
			{
				loading.IsRunning = false;
				loadingLayout.IsVisible = false;
			}
		}
			else
			{
				loadingLayout.IsVisible = false;
				loading.IsRunning = false;
			}
	}
}



}
