/*
 * Shows a paged list of Pedido items kept in the shared Global.pedidos list and loads pages
 * through WebCalls. The constructor builds the layout, resets the shared paging state and fetches
 * the first page. Scrolling near the end raises Global.page and fetches again, while
 * Global.isLoadingList blocks overlapping loads and Global.haMais stops paging. Picking a row
 * opens a detail page and marks that request as read. A transparent overlay with a spinner covers
 * the list while work is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http.Headers;
using System.Net.Http;

namespace CyroTix
{
    public class PedidosListPage : ContentPage
    {
        StackLayout loadingLayout;

        ActivityIndicator loading = new ActivityIndicator();

        public PedidosListPage()
        {
            Title = AppResources.TituloPedidos;
            NavigationPage.SetBackButtonTitle(this, "");

            // Paging state lives in Global, so each new page resets it and starts again from page
            // 1.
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
                if (e.SelectedItem == null) return; // don't do anything if we just de-selected the row
                var item = e.SelectedItem as Pedido;
                PedidosDetalhePage page = new PedidosDetalhePage(item);

                // MarcarLido is async void and is not awaited, so navigation starts while the
                // request is still pending.
                MarcarLido(item.Id);

                Navigation.PushAsync(page);
            };


            pedidosList.ItemAppearing += (sender, e) =>
            {
                Pedido item = (Pedido)e.Item;

                // The load fires when the appearing row is one of the last two. With 20 items,
                // index 18 gives 18 <= 18 and loads, while index 17 gives 18 <= 17 and does not.
                int index = Global.pedidos.IndexOf(item);

                // load more items before the last item is shown
                if (Global.pedidos.Count - 2 <= index && !Global.isLoadingList && Global.haMais)
                {
                    Global.isLoadingList = true;
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;

                    // The page number moves ahead before the request; GetPedidos moves it back if
                    // the call fails.
                    Global.page++;


                    GetPedidos();
                }
            };



            StackLayout stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = {
                    pedidosList
                }
            };

            // loading
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0)
            };
            // This replaces the indicator created by the field initializer, and only this instance
            // is placed in the layout.
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);


            var finalLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            finalLayout.Children.Add(stack,
                Constraint.Constant(0d),
                Constraint.Constant(0d),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            // Added after the list with the same full-size constraints, so it is drawn over it.
            // Its alpha of 0 makes the background fully transparent, leaving only the spinner
            // visible.
            finalLayout.Children.Add(loadingLayout,
                Constraint.Constant(0d),
                Constraint.Constant(0d),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );


            Content = finalLayout;

            // The shared list is emptied before the first fetch, so rows from an earlier visit are
            // not kept.
            Global.pedidos = new List<Pedido>();

            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            GetPedidos();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same row be picked again after coming back. The null
            // selection this raises is ignored by the ItemSelected handler.
            pedidosList.SelectedItem = null;
        }

        /// <summary>
        /// Async void: callers cannot await it, so isLoadingList is what tells them a load is
        /// running.
        /// </summary>
        public async void GetPedidos()
        {
            // The login check finishes before the page request is sent.
            await Global.CheckLogged();

            if(await WebCalls.getPedidosLista2Vs(Global.page.ToString()))
            {

                // ItemsSource is reassigned after every successful page, so the view takes up rows
                // added to Global.pedidos.
                pedidosList.ItemsSource = Global.pedidos;
                pedidosList.ItemTemplate = new DataTemplate(() => { return new PedidoListRow(); });
            }
            else
            {
                // A failed page is asked for again on the next scroll.
                Global.page--;
            }
            // Cleared on both success and failure, so a failed page does not block later scroll
            // loads.
            Global.isLoadingList = false;


            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // The list is hidden when nothing is bound or the bound list is empty, for example
            // when the very first page fails and ItemsSource is still null.
            if (pedidosList.ItemsSource == null || pedidosList.ItemsSource.ToArray(typeof(object)).Length <= 0)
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

            // The two "1" arguments are passed as they stand, with the request id between them. A
            // false result only shows an alert, and the row is not updated.
            if(!await webcalls.MarkAsRead("1", id, "1"))
            {
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroMarcarPedidoAlerta, "Ok");
            }

            // The indicator stays while a next page is still loading.
            if (!Global.isLoadingList)
            {
                loadingLayout.IsVisible = false;
                loading.IsRunning = false;
            }
        }

        GlobalSideMenuLayout _layout;

        DateTime today;

        /// <summary>
        /// Used only by MarcarLido; GetPedidos calls the static getPedidosLista2Vs instead.
        /// </summary>
        WebCalls webcalls = new WebCalls();

        ListView pedidosList;
    }
}
