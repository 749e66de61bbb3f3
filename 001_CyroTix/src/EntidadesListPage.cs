/*
 * Builds a page that lists entities in three groups, with search, pull to refresh and more pages
 * loaded as the last rows scroll into view. Each path that loads data first adjusts Global.page
 * and then calls GetClientes, GetProprietarios or GetPromotores, picked by currentTipo. These
 * methods check the login, send the search text and page number to a web call and bind the list to
 * Global.entidades. Global.isLoadingList is the shared flag that blocks a second page request
 * while one is running, and each fetch clears it when it ends. A grey overlay with a spinner
 * covers the content while a group loads, and a toolbar action opens a page for creating an entity
 * of an allowed kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
    public class EntidadesListPage : ContentPage
    {
        private GlobalSideMenuLayout _layout;

        /// <summary>
        /// Used only by the three fetch methods for their list requests.
        /// </summary>
        WebCalls webcalls = new WebCalls();

        StackLayout loadingLayout;

        ActivityIndicator loading;

        /// <summary>
        /// Empty list bound as the first ItemsSource, so the ListView has a source before any
        /// request returns; the first finished fetch replaces it with Global.entidades.
        /// </summary>
        List<Entidade> source;

        ListView listView;

        SearchBar searchBar;

        /// <summary>
        /// Group on screen: "0" goes with GetClientes, "1" with GetProprietarios and "2" with
        /// GetPromotores. Every handler branches on this value to choose the fetch, and each fetch
        /// sets it again once its request has finished.
        /// </summary>
        string currentTipo = "0";

        /// <summary>
        /// tipocomecar picks the starting group with the same "0", "1", "2" codes as currentTipo.
        /// </summary>
        public EntidadesListPage(string tipocomecar)
        {
            Title = AppResources.TituloEntidades;
            NavigationPage.SetBackButtonTitle(this, "");

            // Paging state is kept on Global rather than on the page, so it is reset here before
            // any handler or fetch can read it.
            Global.page = 1;
            Global.isLoadingList = false;

            BackgroundColor = Color.White;

            source = new List<Entidade>();

            listView = new ListView
            {
                SeparatorColor = Color.Silver,
                RowHeight = 80,
                ItemTemplate = new DataTemplate(() => { return new ContactListRow(); }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
                
            listView.IsPullToRefreshEnabled = true;

            // Pull to refresh starts again from page 1 of the current group with an empty list.
            // The fetch methods are async void and return at their first await, so EndRefresh runs
            // straight away and the overlay is not used here. As for a search, isLoadingList is set
            // so old rows appearing during the reload do not also request a next page.
            listView.Refreshing += (object sender, EventArgs e) =>
            {
                Global.isLoadingList = true;
                Global.entidades = new List<Entidade>();
                Global.page = 1;
                if (currentTipo == "0")
                {
                    GetClientes();
                }
                else if (currentTipo == "1")
                {
                    GetProprietarios();
                }
                else if (currentTipo == "2")
                {
                    GetPromotores();
                }

                listView.EndRefresh();
            };

            listView.ItemsSource = source;

            // Opens the detail page with the row's Id, its Edit value and the current group. The
            // null check is needed because OnAppearing clears SelectedItem, which raises this
            // event again with no item.
            listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    Entidade ent = e.SelectedItem as Entidade;

                    EntidadeDetailPage detailsPage = new EntidadeDetailPage(ent.Id, ent.Edit, currentTipo);
                    Navigation.PushAsync(detailsPage);
                }
            };

            // Loads the next page once one of the last two rows appears. Example: with 20 rows,
            // row index 18 gives 20 - 2 <= 18, so page 2 is requested unless a load is running or
            // Global.haMais is false.
            listView.ItemAppearing += (sender, e) =>
            {
                var item = (Entidade)e.Item;

                // IndexOf gives -1 for a row that is not in Global.entidades; with one row or
                // none, Count - 2 is at most -1, so the test passes for any row.
                var index = Global.entidades.IndexOf(item);
                if ((Global.entidades.Count - 2) <= index && !Global.isLoadingList && (Global.haMais))
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    // The flag is set before the request so rows that appear while it runs do not
                    // start the same page again.
                    Global.isLoadingList = true;
                    // The page number is raised before the call because the fetch reads
                    // Global.page to build its request.
                    Global.page++;
                    if (currentTipo == "0")
                    {
                        GetClientes();
                    }
                    if (currentTipo == "1")
                    {
                        GetProprietarios();
                    }
                    if (currentTipo == "2")
                    {
                        GetPromotores();
                    }
                }
            };

            searchBar = new SearchBar()
            {
                HeightRequest = 50
            };

            // A submitted search restarts the current group at page 1 with an empty list; the
            // fetch sends searchBar.Text as the filter.
            searchBar.SearchCommand = new Command(() => 
            {
                Global.isLoadingList = true;
                Global.entidades = new List<Entidade>();
                Global.page = 1;
                if (currentTipo == "0")
                {
                    GetClientes();
                }
                if (currentTipo == "1")
                {
                    GetProprietarios();
                }
                if (currentTipo == "2")
                {
                    GetPromotores();
                }
            });

            // Only when the box becomes exactly "" is the current group reloaded, which brings
            // back the unfiltered list after the text is cleared; other edits wait for a submitted
            // search.
            searchBar.TextChanged += (sender, e) =>
            {
                if (searchBar.Text == "")
                {
                    Global.isLoadingList = true;
                    Global.page = 1;
                    Global.entidades = new List<Entidade>();
                    if (currentTipo == "0")
                    {
                        GetClientes();
                    }
                    if (currentTipo == "1")
                    {
                        GetProprietarios();
                    }
                    if (currentTipo == "2")
                    {
                        GetPromotores();
                    }
                }
            };

                Button clientesButton = new Button
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderRadius = 0,
                    WidthRequest = 70,
                    Text = AppResources.Clientes,
                    FontSize = 11,
                    BackgroundColor = Global.HighlightColor,
                    TextColor = Color.Black
                };
                Button propButton = new Button
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderRadius = 0,
                    Text = AppResources.Proprietarios,
                    FontSize = 11,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Black
                };
                Button promButton = new Button
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderRadius = 0,
                    Text = AppResources.Promotor,
                    FontSize = 11,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Black
                };

                // Each group button shows the overlay, restarts at page 1, marks itself with
                // Global.HighlightColor and greys the other two before fetching its group.
                clientesButton.Clicked += (sender, e) =>
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.page = 1;
                    currentTipo = "0";
                    // The scroll runs only when there are rows, since First() throws on an empty
                    // sequence.
                    if (Global.entidades.Count > 0) 
                    {
                        var firstItem = listView.ItemsSource.Cast<object>().First();
                        listView.ScrollTo(firstItem, ScrollToPosition.Start, false);
                    }
                    clientesButton.BackgroundColor = Global.HighlightColor;
                    propButton.BackgroundColor = Color.White;
                    promButton.BackgroundColor = Color.White;
                    GetClientes();
                };

                propButton.Clicked += (sender, e) =>
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.page = 1;
                    currentTipo = "1";
                    if (Global.entidades.Count > 0) 
                    {
                        var firstItem = listView.ItemsSource.Cast<object>().First();
                        listView.ScrollTo(firstItem, ScrollToPosition.Start, false);
                    }
                    clientesButton.BackgroundColor = Color.White;
                    propButton.BackgroundColor = Global.HighlightColor;
                    promButton.BackgroundColor = Color.White;
                    GetProprietarios();
                };

                promButton.Clicked += (sender, e) =>
                {
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.page = 1;
                    currentTipo = "2";
                    if (Global.entidades.Count > 0) 
                    {
                        var firstItem = listView.ItemsSource.Cast<object>().First();
                        listView.ScrollTo(firstItem, ScrollToPosition.Start, false);
                    }
                    clientesButton.BackgroundColor = Color.White;
                    propButton.BackgroundColor = Color.White;
                    promButton.BackgroundColor = Global.HighlightColor;
                    GetPromotores();
                };
                // Three group buttons in one row, split by 1-unit grey BoxViews.
                StackLayout BotoesStackLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = 
                    {
                        clientesButton,
                        new BoxView
                        {
                            WidthRequest =  1,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Color = Global.LightGrayColor
                        },
                        propButton,
                        new BoxView
                        {
                            WidthRequest =  1,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Color = Global.LightGrayColor
                        },
                        promButton
                    },
                    Padding = 0
                };
            Frame frame = new Frame()
            {
                Content = BotoesStackLayout,
                HasShadow = false,
                Padding = 0,
                OutlineColor = Global.GrayColor,
                CornerRadius = 0
            };

            // The add button is offered only when the user may create at least one kind of entity.
            if (WebCalls.PermissaoCliente == "1" || WebCalls.PermissaoProprietario == "1" || WebCalls.PermissaoPromotor == "1")
            {
                this.ToolbarItems.Add(new ToolbarItem()
                {
                    Icon = "Mais.png",
                    Command = new Command(async () =>
                     {
                         // The action sheet lists only the kinds whose permission flag is "1".
                         var possibilidades = new List<string>();
                         if (WebCalls.PermissaoCliente == "1")
                         {
                             possibilidades.Add(AppResources.Cliente);	
                         }
                         if (WebCalls.PermissaoProprietario == "1")
                         {
                             possibilidades.Add(AppResources.Proprietario);
                         }
                         if (WebCalls.PermissaoPromotor == "1")
                         {
                             possibilidades.Add(AppResources.Promotor);
                         }
                         loadingLayout.IsVisible = true;
                         // DisplayActionSheet returns the text of the chosen option, so the tests
                         // below compare against the same resource strings; cancelling matches
                         // none of them.
                         var action = await DisplayActionSheet(AppResources.CriarEntidade, AppResources.Cancelar, null, possibilidades.ToArray());
                         // The creation page uses its own codes, "1" to "3", which are not the "0"
                         // to "2" codes of currentTipo.
                         if (action == AppResources.Cliente)
                             Navigation.PushAsync(new CriarEntidadePage("1"));

                         if (action == AppResources.Proprietario)
                             Navigation.PushAsync(new CriarEntidadePage("2"));

                         if (action == AppResources.Promotor)
                             Navigation.PushAsync(new CriarEntidadePage("3"));

                        // PushAsync is not awaited, so the overlay is hidden as soon as navigation
                        // starts.
                        loadingLayout.IsVisible = false;
                     })
                });
            }

            // Buttons, search bar, frame and list, stacked top to bottom with no gap.
            StackLayout mainStackLayout = new StackLayout(){ Spacing = 0 };
            mainStackLayout.Children.Add(BotoesStackLayout);
            mainStackLayout.Children.Add(searchBar);
            mainStackLayout.Children.Add(frame);
            mainStackLayout.Children.Add(listView);

            ContentView contentView = new ContentView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = mainStackLayout
            };

            // Half-transparent grey layer that covers the page while loading.
            loadingLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(200, 200, 200, 150)
            };

            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);

            RelativeLayout RllayoutStack = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Both children fill the whole RelativeLayout from its top left corner; the overlay is
            // added second, so it is drawn over the content.
            RllayoutStack.Children.Add(mainStackLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));
            RllayoutStack.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => { return parent.Width; }), Constraint.RelativeToParent(parent => { return parent.Height; }));

            this.Content = RllayoutStack;

            // Each menu flag set to "0" disables that group's button, so that group can only be
            // shown if it is the starting group.
            if (WebCalls.MenuCli == "0")
            {
                clientesButton.IsEnabled = false;
            }
            if (WebCalls.MenuProp == "0")
            {
                propButton.IsEnabled = false;
            }
            if (WebCalls.MenuProm == "0")
            {
                promButton.IsEnabled = false;
            }

            loadingLayout.IsVisible = true;
            loading.IsRunning = true;
            Global.page = 1;

            // currentTipo starts as "1"; any tipocomecar other than "0", "1" or "2" leaves it
            // there and starts no request in the constructor.
            currentTipo = "1";
            if (tipocomecar == "0")
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.page = 1;
                currentTipo = "0";
                clientesButton.BackgroundColor = Global.HighlightColor;
                propButton.BackgroundColor = Color.White;
                promButton.BackgroundColor = Color.White;
                GetClientes();
            }
            else if (tipocomecar == "1")
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.page = 1;
                currentTipo = "1";
                clientesButton.BackgroundColor = Color.White;
                propButton.BackgroundColor = Global.HighlightColor;
                promButton.BackgroundColor = Color.White;
                GetProprietarios();
            }
            else if (tipocomecar == "2")
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                Global.page = 1;
                currentTipo = "2";
                clientesButton.BackgroundColor = Color.White;
                propButton.BackgroundColor = Color.White;
                promButton.BackgroundColor = Global.HighlightColor;
                GetPromotores();
            }
        }

        /// <summary>
        /// Clearing the selection lets the same row be tapped again after returning from its detail
        /// page, since ItemSelected fires only when the selection changes.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            listView.SelectedItem = null;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so it does not close this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Loads one page of the "0" group. Being async void, it returns to its caller at the first
        /// await, and callers cannot wait for it; Global.isLoadingList is how the paging handler
        /// knows it has finished.
        /// </summary>
        public async void GetClientes()
        {
            // The login check runs before the request so the call is made with a checked session.
            await Global.CheckLogged();
            // Only the search text and the page number vary here; the other filters are sent as
            // empty strings.
            if (await webcalls.getClientesLista2VSdataService("", searchBar.Text, "", "", "", "", Global.page.ToString()))
            {
                listView.ItemsSource = Global.entidades;
                // ItemsSource is bound to Global.entidades again after each successful page so the
                // ListView picks up its current contents.
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); }); //força a refazer o template, caso contrário metia as checkboxes marcadas
            }
            else
            {
                // A failed or false result empties the whole list, including rows loaded for
                // earlier pages.
                Global.entidades.Clear();
                listView.ItemsSource = Global.entidades;
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); });
            }
            // The flag is cleared whatever the result, so scrolling can request pages again.
            Global.isLoadingList = false;

            currentTipo = "0";

            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // An empty result hides the ListView instead of showing an empty list.
            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;
            }
            else
            {
                listView.IsVisible = true;
            }
        }

        /// <summary>
        /// Same steps as GetClientes for the "1" group, using the owners list call.
        /// </summary>
        public async void GetProprietarios()
        {
            await Global.CheckLogged();
            if (await webcalls.getProprietariosLista2VSdataService("", searchBar.Text, "", "", "", "", Global.page.ToString()))
            {
                listView.ItemsSource = Global.entidades;
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); });
            }
            else
            {
                Global.entidades.Clear();
                listView.ItemsSource = Global.entidades;
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); });
            }

            // Setting currentTipo here, after the request, means the last fetch to finish decides
            // which group later handlers reload.
            currentTipo = "1";

            Global.isLoadingList = false;

            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;
            }
            else
            {
                listView.IsVisible = true;
            }
        }

        /// <summary>
        /// Same steps as GetClientes for the "2" group, using the promoters list call.
        /// </summary>
        public async void GetPromotores()
        {
            await Global.CheckLogged();
            if (await webcalls.getPromotoresLista2VSdataService("", searchBar.Text, "", "", "", "", Global.page.ToString()))
            {
                listView.ItemsSource = Global.entidades;
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); });
            }
            else
            {
                Global.entidades.Clear();
                listView.ItemsSource = Global.entidades;
                listView.ItemTemplate = new DataTemplate(() => { return new ContactListRow(); });
            }

            currentTipo = "2";

            Global.isLoadingList = false;

            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // As in the other fetches, the list is shown only when the bound collection holds at
            // least one item.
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
