/*
 * Page listing the angariadores of one property, identified by the id passed to the constructor.
 * The constructor builds a list of AngariadorImovelRow2 cells under a full-page loading overlay in
 * a relative layout. It also adds a toolbar button leading to AddAngariadorPage when
 * Global.thisImovel.AcedeFicha is "1". Each time the page appears, OnAppearing shows the overlay
 * and starts GetAngariadores, which checks the login, asks WebCalls to load the list, binds
 * Global.angList, hides the overlay and hides the list when it has no items.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using FFImageLoading.Forms;




namespace CyroTix {
    public class ListAngariadoresPage : ContentPage {
        ActivityIndicator loading = new ActivityIndicator ();
        StackLayout loadingLayout;
        /// <summary>
        /// Empty list bound at construction; GetAngariadores replaces ItemsSource with
        /// Global.angList rather than filling this one.
        /// </summary>
        List<Angariador> source;
        ListView listView;
        SearchBar searchBar;

        WebCalls webcalls;
        string idimovel;
        public ListAngariadoresPage (string id) {
            Title = AppResources.Angariadores;
            webcalls = new WebCalls ();
            idimovel = id;

            Global.ResetFields ();

            BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle (this, "");

            source = new List<Angariador> ();

            listView = new ListView {
                ItemTemplate = new DataTemplate (() => {
                    return new AngariadorImovelRow2 ();
                }),
                RowHeight = 80, SeparatorColor = Color.Silver,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.ItemsSource = source;

            var StackMain = new StackLayout {
                Children = { listView },
                Spacing = 0
            };

            // Alpha 0 background: the overlay itself is transparent and only the centred spinner
            // is visible.
            loadingLayout = new StackLayout () {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba (100, 100, 100, 0),
            };

            // Replaces the indicator created by the field initializer; this instance is the one
            // placed in the overlay and toggled.
            loading = new ActivityIndicator {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add (loading);

            var MainLayout = new RelativeLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            MainLayout.Children.Add (StackMain,
                Constraint.Constant (0),
                Constraint.Constant (0),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Width;
                }),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Height;
                })
            );

            // Added after StackMain, so it is drawn above the list and covers it with the parent's
            // full size.
            MainLayout.Children.Add (loadingLayout,
                Constraint.Constant (0),
                Constraint.Constant (0),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Width;
                }),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Height;
                })
            );

            this.Content = MainLayout;

            // <Adicionar>
            if (Global.thisImovel.AcedeFicha == "1") 
            {
                this.ToolbarItems.Add (
                    new ToolbarItem {
                        Icon = "Mais.png",
                        Name = "Adicionar",
                        Command = new Command ( () => {
                            // Returning from AddAngariadorPage fires OnAppearing again, which
                            // reloads the list.
                            this.Navigation.PushAsync(new AddAngariadorPage(idimovel));
                        }
                    )
                    }
                );
            }
            // </Adicionar>

            loadingLayout.IsVisible = false;
            // The page starts with the overlay hidden; OnAppearing shows it right away.
            loading.IsRunning = false;
        }

        protected override void OnAppearing () {
            base.OnAppearing ();

            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            // Not awaited: OnAppearing returns at once and the overlay stays up until
            // GetAngariadores finishes.
            GetAngariadores ();
        }



        async public void GetAngariadores () {
            var logged = await Global.CheckLogged ();
            // When not logged in, nothing is loaded and no alert is shown, but the overlay is
            // still hidden below.
            if (logged) {
                if (await webcalls.getAngariadoresImovel(idimovel)) {
                    listView.ItemsSource = Global.angList;
                } else {
                    this.DisplayAlert ("Erro", "Aconteceu algo ao tentar carregar os angariadores.", "Ok");
                }
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
            // Hides the list when the bound source yields no items; for example, a failed first
            // load keeps the empty source list, so the list stays hidden.
            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0) {
                listView.IsVisible = false;
            } else {
                listView.IsVisible = true;
            }
        }


    }
}
