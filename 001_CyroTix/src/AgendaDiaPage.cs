/*
 * Shows the events of a single day in a list and opens an event's detail page when a row is
 * tapped. The constructor builds the list and a toolbar button that opens the create page for the
 * same date. Each time the page appears, GetEventos checks the login and asks WebCalls for that
 * one day. If that call reports success, the list is bound to the shared Global.eventos
 * collection, and the list is hidden whenever it has nothing to show.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin;
using XFShapeView;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Share;
using Plugin.Share.Abstractions;
using XLabs.Cryptography;

namespace CyroTix
{
    public class AgendaDiaPage : ContentPage
    {
        ListView eventosList;
        GlobalSideMenuLayout _layout;
        DateTime dia;
        WebCalls webcalls;
        public AgendaDiaPage(DateTime date)
        {
            webcalls = new WebCalls();

            Title = date.Date.ToString("D");

            NavigationPage.SetBackButtonTitle(this, "");

            eventosList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(AgendaDiaRow)),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = Global.lineSeparatorColor,
                RowHeight = 80
            };

            eventosList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    var page = new AgendaDetalhePage(e.SelectedItem as AgendaEvento);
                    Navigation.PushAsync(page);
                    // Clearing the selection lets the same row be tapped again; it raises
                    // ItemSelected once more with a null item, which the check above ignores.
                    eventosList.SelectedItem = null;
                }
            };
            dia = date;

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children ={		eventosList
                 		}
            };

            this.Content = stack;

            this.ToolbarItems.Add(new ToolbarItem
            {
                Icon = "Mais.png",
                Name = "Adicionar",
                Command = new Command(() => Navigation.PushAsync(new AgendaCriarPage(date)))
            });
        }

        protected override void OnAppearing()
        {

            base.OnAppearing();
            // Reloading on every appearance means an event added on the create page shows up when
            // the user comes back.
            GetEventos();
        }

        public async void GetEventos()
        {
            await Global.CheckLogged();

            // Start and end are the same day, both written as day/month/year with two-digit day
            // and month and a four-digit year, so the request covers exactly this date.
            var result = await webcalls.getAgendaLista2Vs(dia.ToString("dd/MM/yyyy"), dia.ToString("dd/MM/yyyy"));
            // If the call reports failure, ItemsSource is left untouched, so whatever list was
            // bound before stays on screen.
            if (result)
                eventosList.ItemsSource = Global.eventos;

            // Before any successful load ItemsSource is still null, and the list stays hidden.
            if (eventosList.ItemsSource != null && eventosList.ItemsSource.ToArray(typeof(object)).Length > 0)
                eventosList.IsVisible = true;
            else
                eventosList.IsVisible = false;
        }
    }
}
