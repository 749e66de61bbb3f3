/*
 * Shows a paged, pull-to-refresh list of prospecting properties that is filtered by search values
 * held in the static Global class. The constructor clears those filters and the paging flags,
 * builds the list, a state picker, map and search buttons and a loading overlay. Each time the
 * page appears, and whenever the picker changes or the user pulls to refresh, the list is emptied
 * and GetImoveis asks for page 1. Scrolling near the end asks for the next page. Global.page,
 * Global.isLoadingList and Global.haMais are shared with the web call and together decide when
 * another page is requested.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
    public class ProspeccaoImoveisListPage : ContentPage
    {
        WebCalls webcalls;
        StackLayout loadingLayout;
        ActivityIndicator loading = new ActivityIndicator();
        /// <summary>
        /// Never filled here, so the list starts with a null ItemsSource until GetImoveis assigns
        /// Global.imoveis.
        /// </summary>
        List<Imovel> source;
        ListView listView;
        /// <summary>
        /// Index of the row that GetImoveis scrolls back to after the ItemsSource is replaced, so
        /// that loading a new page keeps the reader near where they were.
        /// </summary>
        int lastPosition;
        SearchBar searchBar;
        public ProspeccaoImoveisListPage()
        {
            Title = AppResources.TituloImoveisProspecao;
            // Filters and paging start from an empty, first-page state each time this page is
            // built. Later pages read the Current*Search values when they call GetImoveis.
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
            NavigationPage.SetBackButtonTitle(this, "");
            listView = new ListView
            {
                RowHeight = 90,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow2();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            listView.ItemsSource = source;

            // Clearing SelectedItem at the end raises this event again with a null item, which the
            // null check skips. It also lets the same row be tapped twice in a row.
            listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var element = e.SelectedItem as Imovel;
                    var page = new ImoveDetalheProspeccaoPage(element.Id, element.AcedeFicha);
                    Navigation.PushAsync(page);
                    
                }

                listView.SelectedItem = null;
            };

            listView.IsPullToRefreshEnabled = true;
            listView.Refreshing += (sender, e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.imoveis = new List<Imovel>();
                Global.page = 1;
                // With position 0 the reload scrolls to the first item instead of the old paging
                // point. The flag stays set until page 1 is in, so old rows appearing meanwhile do
                // not request a next page.
                this.lastPosition = 0;
                Global.isLoadingList = true;
                Global.imoveis = new List<Imovel>();
                GetImoveis();
                listView.EndRefresh();
            };

            listView.ItemAppearing += (sender, e) =>
            {
                Imovel obj = (Imovel)e.Item;
                int position = Global.imoveis.IndexOf(obj);
                // A new page is asked for when one of the last two rows appears, no load is
                // running and the server reported more rows. For example, with 20 rows loaded, row
                // 18 appearing asks for page 2 and sets lastPosition to 18.
                if (position >= Global.imoveis.Count - 2 && !Global.isLoadingList && Global.haMais)
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.isLoadingList = true;
                    this.lastPosition = (Global.imoveis.Count - 2);
                    Global.page++;
                    GetImoveis();
                }

            };

            var searchButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                Image = "PesquisarDark.png",
                BackgroundColor = Color.Transparent,
                WidthRequest = 40
            };
            searchButton.Clicked += (sender, e) =>
            {
                Navigation.PushAsync(new ProspImoveisPesquisaPage("0"));
            };

            var mapButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                Image = "BarraLateralLocalizacao.png",
                BackgroundColor = Color.Transparent,
                WidthRequest = 40
            };
            mapButton.Clicked += (sender, e) =>
            {
                Navigation.PushAsync(new MapImoveisProspeccaoPage("", "", "", "", true, false));
            };

            var estadoPicker = new Picker
            {
                Title = AppResources.Estado,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            estadoPicker.Items.Add(AppResources.NaoContactado);
            estadoPicker.Items.Add(AppResources.ProspeccaoEmCurso);
            estadoPicker.Items.Add(AppResources.PendenteDeAngariacao);
            estadoPicker.Items.Add(AppResources.Arquivado);

            // The filter value is the picker index as text, so the order of the four items added
            // above decides which value each state sends ("0" for the first item, up to "3").
            estadoPicker.SelectedIndexChanged += (sender, e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.CurrentEstadoProspSearch = estadoPicker.SelectedIndex.ToString();
                Global.page = 1;
                this.lastPosition = 0;
                Global.imoveis = new List<Imovel>();
                GetImoveis();
            };

            var pickerLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 10,
                Children = { estadoPicker, mapButton, searchButton }
            };

            var imovelLayout = new StackLayout
            {
                Spacing = 2,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { pickerLayout, listView }
            };

            // The overlay is added to mainLayout after imovelLayout and covers the same full area,
            // so it sits on top while loading. Its alpha of 0 makes it transparent, so only the
            // spinner shows.
            loadingLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };

            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);

            RelativeLayout mainLayout = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            mainLayout.Children.Add(imovelLayout, Constraint.Constant(0),
                                   Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => {
                                      return parent.Width;
                                  }),
                                 Constraint.RelativeToParent((parent) => {
                                     return parent.Height;
                                 }));

            mainLayout.Children.Add(loadingLayout, Constraint.Constant(0),
                                   Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => {
                                      return parent.Width;
                                  }),
                                 Constraint.RelativeToParent((parent) => {
                                     return parent.Height;
                                 }));

            Content = mainLayout;

            // The add button is shown only when the permission value is exactly "1".
            if (WebCalls.PermissaoProspeccao == "1")
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Icon = "Mais.png",
                    Name = "Adicionar",
                    Command = new Command(() =>
                    {
                        Navigation.PushAsync(new AdicionarImovelProspecccaoPage());
                    })
                });
            }

            // The page is left with the spinner running, so it shows as loading until
            // OnAppearing's fetch ends.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
            Global.ResetFields();
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            listView.ItemTemplate = new DataTemplate(() =>
            {
                return new ImoveisListRow2();
            });
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            Global.imoveis = new List<Imovel>();
            // Each time the page appears, the list is emptied and fetched again from page 1 with
            // the current filters.
            Global.page = 1;
            this.lastPosition = 0;
            GetImoveis();

        }

        /// <summary>
        /// Setting the flag blocks ItemAppearing from asking for more pages while the page is
        /// hidden. It is cleared again only when a GetImoveis call ends for a logged-in user.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Global.isLoadingList = true;
        }

        /// <summary>
        /// Sends every current filter and the page number to the web call. On success the list is
        /// rebound to Global.imoveis. Setting ItemsSource to null first forces the ListView to take
        /// the list again even when the reference has not changed.
        /// </summary>
        public async void GetImoveis()
        {
            if (await Global.CheckLogged())
            {
                if (await webcalls.getDadosImoveis(Global.CurrentEstadoProspSearch,Global.CurrentPaisSearch, Global.CurrentDistritoSearch, Global.CurrentConcelhoSearch, Global.CurrentFreguesiaSearch, Global.CurrentObjectivoSearch, Global.CurrentTipoSearch, Global.CurrentTipologiaSearch, Global.CurrentEstadoSearch, Global.CurrentMinPreco, Global.CurrentMaxPreco, Global.CurrentOrdenar, Global.CurrentFotoOrNot, Global.page.ToString()))
                {
                    listView.ItemsSource = null;
                    listView.ItemsSource = Global.imoveis;

                    // The guard stops an out-of-range index when the reload holds no more rows
                    // than lastPosition. For example, lastPosition 18 with only 10 rows skips the
                    // scroll.
                    if (lastPosition < Global.imoveis.Count)
                    {
                        listView.ScrollTo(Global.imoveis[lastPosition], ScrollToPosition.End, false);
                    }
                }
                else
                {
                    // A failed page is asked for again on the next scroll.
                    Global.page--;
                }
                // Cleared after both success and failure, so scrolling can ask again. If the login
                // check fails the flag keeps its old value.
                Global.isLoadingList = false;
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
            listView.IsVisible = true;

            // When the bound list holds no rows, the ListView is hidden so an empty result leaves
            // a blank page instead of empty separators.
            if (listView.ItemsSource != null)
            {
                if (Extensions.ToArray(listView.ItemsSource, typeof(object)).Length <= 0)
                {
                    listView.IsVisible = false;
                }
            }
        }


    }
}
