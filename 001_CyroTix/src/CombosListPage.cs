/*
 * Shows a paged, pull-to-refresh list of Combinacao items and opens a detail page when a row is
 * tapped. The rows come from the static combos list, and each fetch goes through GetCombinacoes,
 * which calls WebCalls.getCombos for Global.page and then rebinds the list. Paging state is shared
 * through Global: page is the page number, isLoadingList blocks overlapping fetches, and haMais
 * must be true for another page to be asked for. Showing the page, scrolling near the end and
 * pulling to refresh each set that state before calling GetCombinacoes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Messaging;

using Xamarin.Forms;

namespace CyroTix
{
    public class CombosListPage : ContentPage
    {
        WebCalls webcalls;
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        ListView listView;
        /// <summary>
        /// Static and rebound by reference, so every instance of this page reads the same list.
        /// </summary>
        public static List<Combinacao> combos;

        /// <summary>
        /// Index in combos that GetCombinacoes scrolls back to after rebinding, so appending a page
        /// does not jump the view to the top.
        /// </summary>
        int lastPosition;

        public CombosListPage()
        {
            Title = AppResources.Combinacoes;
            // Resets the shared paging and search state so that a new page instance starts from
            // page 1 with no filters.
            Global.page = 1;
            Global.isLoadingList = false;
            Global.xPage = this;
            Global.haMais = false;
            Global.CurrentPaisSearch = "";
            Global.CurrentDistritoSearch = "";
            Global.CurrentConcelhoSearch = "";
            Global.CurrentFreguesiaSearch = "";
            Global.CurrentTipoSearch = "";
            Global.CurrentEstadoProspSearch = "";
            Global.CurrentObjectivoSearch = "";
            Global.CurrentOrdenar = "3";
            Global.CurrentTipologiaSearch = "";
            Global.CurrentEstadoSearch = "";

            webcalls = new WebCalls();
            BackgroundColor = Color.White;

            listView = new ListView
            {
                RowHeight = 90,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new CombinacoesRow();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.ItemsSource = combos;
            listView.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem below raises ItemSelected again with null, which this
                // check ignores.
                if (e.SelectedItem != null)
                {
                    Navigation.PushAsync(new CombosDetalhePage(((e.SelectedItem as Combinacao).Id)));
                }
                // Clearing the selection lets the same row be tapped again later.
                listView.SelectedItem = null;
            };
            listView.IsPullToRefreshEnabled = true;
            listView.Refreshing += (sender, e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.page = 1;
                lastPosition = 0;
                // Set while the refresh fetch runs, so old rows appearing in the meantime do not
                // start a next-page fetch alongside page 1; GetCombinacoes clears it.
                Global.isLoadingList = true;
                combos = new List<Combinacao>();
                GetCombinacoes();
                // GetCombinacoes is async void and is not awaited, so the pull indicator stops at
                // once and the loadingLayout overlay shows progress instead.
                listView.EndRefresh();
            };

            listView.ItemAppearing += (sender, e) => {
                var item = (Combinacao)e.Item;

                var i = combos.IndexOf(item);

                // Fires for either of the last two rows: with 20 items, rows 18 and 19 qualify, so
                // lastPosition becomes 18 and the next page is fetched.
                if (combos.Count - 2 <= i && !Global.isLoadingList && Global.haMais)
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.isLoadingList = true;
                    lastPosition = combos.Count - 2;
                    Global.page += 1;
                    GetCombinacoes();
                }
            };

            StackLayout composed = new StackLayout
            {
                Spacing = 2,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    listView
                }
            };

            // A transparent overlay (alpha 0) that is given the same bounds as the list below and
            // is added after it, so it sits on top while loading.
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

            var layout = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layout.Children.Add(composed,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            layout.Children.Add(loadingLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            Content = layout;

            Global.ResetFields();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Every appearance, including a return from the detail page, reloads the list from
            // page 1.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                return new CombinacoesRow();
            });
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            combos = new List<Combinacao>();
            Global.page = 1;
            lastPosition = 0;
            GetCombinacoes();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Keeps ItemAppearing from starting fetches while the page is hidden. The reload in
            // OnAppearing clears it again through GetCombinacoes.
            Global.isLoadingList = true;
        }

        public async void GetCombinacoes()
        {
            if (await Global.CheckLogged())
            {
                if (await WebCalls.getCombos(Global.page.ToString()))
                {
                    // Setting null first makes the ListView read the list again, because assigning
                    // the same list reference would not change the property.
                    listView.ItemsSource = null;
                    listView.ItemsSource = combos;
                    if (lastPosition < combos.Count)
                    {
                        // ScrollToPosition.End puts the row that was near the bottom before the
                        // fetch back at the bottom of the view.
                        listView.ScrollTo(combos[lastPosition], ScrollToPosition.End, false);
                    }
                }
                else
                {
                    // A failed page is asked for again on the next scroll.
                    Global.page--;
                }
                Global.isLoadingList = false;
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
            listView.IsVisible = true;
            // Hides the list when the bound source has no items, for example when page 1 comes
            // back empty.
            if (listView.ItemsSource != null && Extensions.ToArray(listView.ItemsSource, typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;
            }
        }
    }
}
