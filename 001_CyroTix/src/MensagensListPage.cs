/*
 * Shows the user's messages as a paged list that loads more as the user scrolls. Paging state is
 * shared through Global: the page number, the isLoadingList flag, haMais and the Global.mensagens
 * list that the ListView is bound to. The constructor resets that state and requests page one.
 * When one of the last two rows appears, ItemAppearing advances the page and calls GetMensagens,
 * which clears the flag when it ends. Tapping a row starts MarcarLido and pushes
 * MensagensDetalhePage, and OnAppearing clears the selection so the same row can be tapped again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using FFImageLoading.Forms;

namespace CyroTix
{
    public class MensagensListPage : ContentPage
    {
        ActivityIndicator loading = new ActivityIndicator();
        /// <summary>
        /// This instance serves MarkAsRead only; the list itself is fetched through the static
        /// WebCalls.getMensagensLista.
        /// </summary>
        WebCalls webcalls = new WebCalls();

        StackLayout loadingLayout;

        ListView msgList;

        GlobalSideMenuLayout _layout;

        DateTime today;

        public MensagensListPage()
        {
            Title = AppResources.TituloMensagens;
            // The paging state lives in Global, so every new instance of this page starts over
            // from page 1.
            Global.page = 1;
            Global.isLoadingList = false;
            NavigationPage.SetBackButtonTitle(this, "");

            msgList = new ListView { ItemTemplate = new DataTemplate(typeof(MensagemListRow)) };
            msgList.BackgroundColor = Color.White;
            msgList.VerticalOptions = LayoutOptions.FillAndExpand;
            msgList.HorizontalOptions = LayoutOptions.FillAndExpand;
            msgList.SeparatorColor = Global.lineSeparatorColor;
            msgList.RowHeight = 80;
            msgList.ItemSelected += delegate (object sender, SelectedItemChangedEventArgs e)
            {
                // The null check stops OnAppearing's selection reset from opening a page.
                if (e.SelectedItem != null)
                {
                    var mess = e.SelectedItem as Mensagem;
                    // MarcarLido is async void and not awaited, so the detail page is pushed while
                    // the mark-as-read call is still running.
                    MarcarLido(mess.Id);
                    Navigation.PushAsync(new MensagensDetalhePage(mess));
                }
            };
            msgList.ItemAppearing += (object sender, ItemVisibilityEventArgs e) =>
            {
                // With 20 messages, Count - 2 is 18, so the rows at index 18 and 19 trigger a
                // load; with one message the threshold is -1 and any row triggers.
                Mensagem mensagemItem = (Mensagem)e.Item;
                int index = Global.mensagens.IndexOf(mensagemItem);
                if ((Global.mensagens.Count - 2) <= index && !Global.isLoadingList && Global.haMais)
                {
                    // The flag is set before the request so rows appearing during it don't ask for
                    // the same page again.
                    Global.isLoadingList = true;
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;
                    // The page is advanced before the request; GetMensagens steps it back if the
                    // fetch fails.
                    Global.page++;
                    GetMensagens();
                }
            };

            var listStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    msgList

                }
            };

            // Alpha 0 makes the overlay background fully transparent, so only the spinner is seen.
            loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100, 100, 100, 0) };
            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
            loadingLayout.Children.Add(loading);

            var layout = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            layout.Children.Add(listStackLayout,
                      Constraint.Constant(0),
                      Constraint.Constant(0),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Width;
                      }),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Height;
                      })
            );

            layout.Children.Add(loadingLayout,
                      Constraint.Constant(0),
                      Constraint.Constant(0),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Width;
                      }),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Height;
                      })
            );

            Content = layout;
            // An empty id is passed here, where the detail page passes its message's id.
            ToolbarItems.Add(new ToolbarItem { Icon = "Mais.png", Name = "Criar Mensagem", Command = new Xamarin.Forms.Command(() => { Navigation.PushAsync(new CriarMensagemPage("")); }) });

            // Emptied before the first request, because ItemAppearing looks rows up by index in
            // this list.
            Global.mensagens = new List<Mensagem>();
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;
            GetMensagens();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection lets the same row raise ItemSelected again after returning
            // from the detail page.
            msgList.SelectedItem = null;
        }

        /// <summary>
        /// Async void, so the constructor and ItemAppearing fire it without awaiting. After
        /// CheckLogged it fetches Global.page and, on success, binds the list to Global.mensagens
        /// with a fresh row template.
        /// </summary>
        public async void GetMensagens()
        {
            await Global.CheckLogged();

            if (await WebCalls.getMensagensLista(Global.page.ToString()))
            {
                msgList.ItemsSource = Global.mensagens;
                msgList.ItemTemplate = new DataTemplate(() =>
                {
                    return new MensagemListRow();
                });

            }
            else
            {
                // A failed page is asked for again on the next scroll.
                Global.page--;
            }
            // Reset on both success and failure, so a failed fetch doesn't block later scroll
            // loads.
            Global.isLoadingList = false;
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // The list is hidden and shown again only when its source has at least one item, so a
            // first load that fails or returns nothing leaves it hidden.
            msgList.IsVisible = false;

            if (msgList.ItemsSource != null && msgList.ItemsSource.ToArray(typeof(object)).Length > 0)
                msgList.IsVisible = true;

        }

        /// <summary>
        /// Marks a message read on the server and shows an error alert if the call returns false.
        /// </summary>
        public async void MarcarLido(string id)
        {
            await Global.CheckLogged();

            if (!await webcalls.MarkAsRead("2", id, "1"))
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroMarcarMensagemAlerta, "Ok");

            // The indicator stays while a next page is still loading.
            if (!Global.isLoadingList)
            {
                loadingLayout.IsVisible = false;
                loading.IsRunning = false;
            }
        }





    }
}
