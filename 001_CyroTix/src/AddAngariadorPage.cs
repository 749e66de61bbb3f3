/*
 * Lists cached angariadores so the user can pick one to link to the property whose id the page was
 * opened with. Each time the page appears, it shows a loading overlay and checks the login. If the
 * user is logged in, it loads the cached list from the local database and drops every entry whose
 * id is already in Global.angList. Tapping a row sends the link to the server through WebCalls.
 * The page closes on success or shows an error alert otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace CyroTix {
    public class AddAngariadorPage : ContentPage {

        SearchBar procurarAng;
        ListView listView;
        List<Angariador> source;
        WebCalls webcalls;
        /// <summary>
        /// Property id passed to the constructor and sent with every link request.
        /// </summary>
        string idimovel;

        StackLayout loadingLayout;
        ActivityIndicator loading = new ActivityIndicator();

        public AddAngariadorPage(string id) {

            Title = AppResources.Angariadores;
            webcalls = new WebCalls();
            idimovel = id;

            Global.ResetFields();

            BackgroundColor = Color.White;

            NavigationPage.SetBackButtonTitle(this, "");

            procurarAng = new SearchBar() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
            };

            listView = new ListView {
                RowHeight = 80,
                ItemTemplate = new DataTemplate(() => { return new AngariadorImovelRow2(); }),
                SeparatorColor = Color.Silver,

                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            listView.ItemSelected += (sender, e) => {
                AngariadorCache selected = e.SelectedItem as AngariadorCache;
                if (selected == null)
                    return;
                // Clearing SelectedItem lets the same row be tapped again; that reset raises
                // ItemSelected once more with a null item, which the check above ignores.
                listView.SelectedItem = null;
                SetAngariador(selected);
            };

            StackLayout page = new StackLayout {
                Children = { listView },

                Padding = 0,
                Spacing = 0
            };

            loadingLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };

            loading = new ActivityIndicator {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);

            RelativeLayout relLayout = new RelativeLayout() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            relLayout.Children.Add(page, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            // Added after the page, so the loading overlay lies over the list at the same full
            // size.
            relLayout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            Content = relLayout;
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            // GetAngariadores is not awaited; it hides the overlay itself when it finishes,
            // whether or not the login check passed.
            GetAngariadores();
        }

        public async void SetAngariador(AngariadorCache angariador) {
            // The angariador is identified by its MyId as a string, with "1" as the third
            // argument; on success the page is popped, on failure it stays open so another row can
            // be chosen.
            bool success = await webcalls.setAngariadorImovel(idimovel, angariador.MyId.ToString(), "1");

            if (success) {
                Navigation.PopAsync(true);
            } else {
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroAngariacaoAlerta, "Ok");
            }
        }

        public async void GetAngariadores() {
            bool logged = await Global.CheckLogged();
            if (logged) {
                List<AngariadorCache> angCache = Global.database.GetAngariadores().ToList();

                foreach (Angariador ang in Global.angList) {
                    // With cached ids 1, 2 and 3 and an Id of 2 in Global.angList, only 1 and 3
                    // remain in the list.
                    angCache.RemoveAll(x => x.MyId == ang.Id);
                }

                // When the login check fails this is skipped, so the list keeps whatever source it
                // had before.
                listView.ItemsSource = angCache;
            }

            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
