/*
 * Shows a paged list of leads stored in Global.leads and loads more pages as the user scrolls. The
 * constructor resets the shared paging state, builds the list with a loading overlay on top, and
 * starts the first GetLeads. ItemAppearing starts the next page when one of the last two rows
 * appears. Global.isLoadingList blocks overlapping fetches, and Global.haMais stops fetching.
 * GetLeads hands the page number to WebCalls.getLeadsLista2Vs, rebinds the list, and hides the
 * overlay. Selecting a row opens LeadsDetalhePage and marks that lead through MarcarLido.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Plugin.Media.Abstractions;
using Plugin.Media;
using FFImageLoading.Forms;
using Plugin.Share;
using Plugin.Geolocator;

namespace CyroTix
{
    public class LeadsListPage : ContentPage
    {
        StackLayout loadingLayout;

        ListView pedidosList;
        GlobalSideMenuLayout _layout;
        ActivityIndicator loading = new ActivityIndicator();
        DateTime today;
        /// <summary>
        /// Instance used only for MarkAsRead; the list fetch goes through the static
        /// getLeadsLista2Vs.
        /// </summary>
        WebCalls webcalls = new WebCalls();

        public LeadsListPage()
        {
            Title = AppResources.TituloLeads;
            NavigationPage.SetBackButtonTitle(this, "");
            // Global.page is static, so each new instance of this page restarts paging, and the
            // first fetch requests page "1".
            Global.page = 1;
            Global.isLoadingList = false;

            pedidosList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(PedidoListRow)),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = Global.lineSeparatorColor,
                RowHeight = 80
                
            };

            pedidosList.ItemSelected += (sender, e) =>
            {
                // The null check is needed because OnAppearing sets SelectedItem to null, which
                // raises this event again.
                if (e.SelectedItem != null )
                {
          
                    Lead selectedPedido = e.SelectedItem as Lead;
                    LeadsDetalhePage leadsDetalhePage = new LeadsDetalhePage(selectedPedido);
                    // MarcarLido is async void and is not awaited, so navigation happens at once
                    // while the request is still running.
                    MarcarLido(selectedPedido.Id);
                    Navigation.PushAsync(leadsDetalhePage);

                }

            };

            pedidosList.ItemAppearing += (sender, e) => {
                Lead item = (Lead)e.Item;
                var index = Global.leads.IndexOf(item);
                // With 20 leads, any row with index 18 or 19 triggers the next fetch, provided no
                // fetch is running and Global.haMais is true.
                if (Global.leads.Count-2 <= index && !Global.isLoadingList && Global.haMais)
                {
                    // The flag is set before the fetch starts, so rows that appear during the
                    // fetch do not raise Global.page a second time.
                    Global.isLoadingList = true;
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    Global.page = Global.page + 1;
                    GetLeads();

                }
            };

            var listLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    pedidosList,
                }
            };

            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
                Children =
                {
                }
            };

            loading = new ActivityIndicator()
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


            // Both children fill the whole layout from the origin; loadingLayout is added later,
            // so it is drawn over the list.
            layout.Children.Add(listLayout,
                            Constraint.Constant(0),
                        Constraint.Constant(0),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return layout.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return layout.Height;
                            })
                        );

            

            layout.Children.Add(loadingLayout,
                            Constraint.Constant(0),
                        Constraint.Constant(0),
                           Constraint.RelativeToParent((parent) =>
                            {
                                return layout.Width;
                            }),
                            Constraint.RelativeToParent((parent) =>
                            {
                                return layout.Height;
                            })
                        );
            this.Content = layout;



       

            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "Mais.png",
                Name = "Criar Lead",
                Command = new Command(() =>
                {
                    Navigation.PushAsync(new CriarLeadPage());
                })

            });

            




            {
                // Starts from an empty shared list. WebCalls.getLeadsLista2Vs is expected to fill
                // Global.leads, since that list is bound directly as the ItemsSource.
                Global.leads = new List<Lead>();
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                GetLeads();
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing the selection lets the same row raise ItemSelected again when it is tapped
            // after returning.
            pedidosList.SelectedItem = null;
        }

        /// <summary>
        /// Declared async void, so the constructor and the scroll handler start it without
        /// awaiting; callers see its result only through the flags and visibility it sets.
        /// </summary>
        public async void GetLeads()
        {
            await Global.CheckLogged();
            if (await WebCalls.getLeadsLista2Vs(Global.page.ToString()))
            {

                // Binds the shared list itself, so the IndexOf lookup in ItemAppearing searches
                // the same instances the rows show.
                pedidosList.ItemsSource = Global.leads;
                pedidosList.ItemTemplate = new DataTemplate(() => { return new PedidoListRow(); });

                Global.isLoadingList = false;

            }

            // Runs whether or not the fetch succeeded, so the overlay is always hidden afterwards.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
            // An unbound or empty source hides the list entirely.
            if(pedidosList.ItemsSource == null || Extensions.ToArray(pedidosList.ItemsSource, typeof(object)).Length <= 0)
            {
                pedidosList.IsVisible = false;

            }
            else
            {
                pedidosList.IsVisible = true;
            }
        }

        public async void MarcarLido(string id)
        {
            await Global.CheckLogged();
            // On a false result only an alert is shown; the detail page has already been pushed.
            if (!await webcalls.MarkAsRead("1",id,"1"))
            {
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroMarcarLeadAlerta, "Ok");

            }


            loadingLayout.IsVisible = false;
            loading.IsRunning = false;


        }
    }
}
