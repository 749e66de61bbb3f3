/*
 * Shows a month calendar in which each day with events gets a coloured appointment marker: green
 * for finished events, red for all others. Events are loaded for a window from one month before to
 * one month after a reference date. The first load uses the current time, and each later load uses
 * the calendar's display date when the user pages. Selecting a day opens that day's list page. The
 * janela field makes overlapping loads safe, because only the window requested last is drawn. The
 * two cell-style methods rank day headers, then the selected day, then today, then all other days.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin;
using XFShapeView;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Share;
using Plugin.Share.Abstractions;
using XLabs.Cryptography;
using System.Globalization;
using Telerik.XamarinForms.Input;

namespace CyroTix
{
    public class AgendaListPage : ContentPage
    {
        GlobalSideMenuLayout _layout;
        RadCalendar calendar;


        WebCalls webcalls = new WebCalls();

        /// <summary>
        /// A new list is built on each successful load and assigned whole, so the calendar receives
        /// a new source rather than an existing list that changed.
        /// </summary>
        List<Appointment> appointments = new List<Appointment>();
        // Start of the window asked for last; an older load that ends after it is not shown.
        string janela;
        public AgendaListPage()
        {

            NavigationPage.SetBackButtonTitle(this, "");
            Title = AppResources.TituloAgenda;
            calendar = new RadCalendar();
            calendar.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Starts empty, so the calendar shows no markers until the first load succeeds.
            calendar.AppointmentsSource = new List<Appointment>();
            calendar.VerticalOptions = LayoutOptions.FillAndExpand;
            calendar.SelectionChanged += pushAgendaDay;
            calendar.DisplayDateChanged += (sender, e) => {
                // The window is centred on the display date; for example, a display date on the
                // 15th gives the 15th of the previous month through the 15th of the next month.
                GetEventos(calendar.DisplayDate.AddMonths(-1).ToString("dd/MM/yyyy"), calendar.DisplayDate.AddMonths(1).ToString("dd/MM/yyyy"));
            };

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children ={
                		calendar
                 		}
            };

            this.Content = stack;
            this.ToolbarItems.Add(new ToolbarItem
            {
                Icon = "Mais.png",
                Name = "Adicionar",
                Command = new Command(() => Navigation.PushAsync(new AgendaCriarPage(DateTime.Today)))
            });
            // No day starts selected, so no day page opens until the user picks one.
            calendar.SelectedDate = null;
            // The first load is centred on the current time, not on the calendar's display date.
            GetEventos(DateTime.Now.AddMonths(-1).ToString("dd/MM/yyyy"), DateTime.Now.AddMonths(1).ToString("dd/MM/yyyy"));
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection on return lets the same day be tapped again.
            calendar.SelectedDate = null;
        }

        public async void GetEventos(string ini, string end)
        {
            // Requests can overlap as the user pages through months; only the one for the window
            // asked for last fills the calendar.
            janela = ini;
            var result = await webcalls.getAgendaLista2Vs(ini, end);
            // Example: the user pages to month A, then month B, so janela holds B's start. When
            // A's reply arrives later, its start no longer matches and A's events are not drawn.
            if (result && janela == ini)
            {

                appointments = new List<Appointment>();
                for (int i = 0; i < Global.eventos.Count; i++)
                {
                    Appointment a = new Appointment();
                    // Data must be exactly four-digit year, two-digit month and two-digit day.
                    // Each event becomes a one-hour appointment from midnight of that day, with a
                    // one-space title so it carries no text.
                    DateTime d = DateTime.ParseExact(Global.eventos[i].Data, "yyyy-MM-dd", new CultureInfo("pt-PT"));
                    a.StartDate = d;
                    a.EndDate = d.AddHours(1);
                    a.Title = " ";
                    // The state name is compared with the localised "finished" text, so only an
                    // exact match turns green.
                    if (Global.eventos[i].NomeEstado == AppResources.Finalizado)
                        a.Color = Global.JALVIROGreenColor;
                    else
                        a.Color = Global.JALVIRORedColor;
                    appointments.Add(a);
                }

                calendar.AppointmentsSource = appointments;
            }

            // Unlike the day page, the login check here runs after the load rather than before it.
            await Global.CheckLogged();
        }

        public void pushAgendaDay(object sender, EventArgs e)
        {
            // Clearing the selection in OnAppearing also raises SelectionChanged; the HasValue
            // test stops that from opening a page.
            if (calendar.SelectedDate.HasValue == true)
                Navigation.PushAsync(new AgendaDiaPage(calendar.SelectedDate.Value));
        }
        /// <summary>
        /// The checks run in a fixed order: header, selected day, today, then all others. A
        /// selected day that is also today therefore gets the selected style. Comparing with a null
        /// SelectedDate never matches.
        /// </summary>
        private CalendarCellStyle EvaluateCellStyle(CalendarCell cell)
        {
            if (cell.Type == CalendarCellType.DayHeader)
            {
                return new CalendarCellStyle()
                {
                    ForegroundColor = Global.headerRedColor,
                    BorderColor = Color.Gray,
                    FontSize = 30
                };
            }

            var dayCell = cell as CalendarDayCell;
            if (dayCell != null)
            {
                if (dayCell.Date.Date == this.calendar.SelectedDate)
                {
                    // Styling for selected day
                    return new CalendarCellStyle()
                    {
                        ForegroundColor = Color.White,
                        BorderColor = Color.Gray,
                        FontSize = 30
                    };
                }
            }
            if (dayCell != null)
            {
                if (dayCell.Date.Date == DateTime.Today)
                {
                    // Styling for current day
                    return new CalendarCellStyle()
                    {
                        ForegroundColor = Global.headerRedColor,
                        BorderColor = Color.Gray,
                        FontSize = 30
                    };
                }
            }

            // Styling for all other dates
            return new CalendarCellStyle()
            {
                ForegroundColor = Color.Black,
                BorderColor = Global.lineSeparatorColor,
                BorderThickness = new Thickness(0.5),
                FontSize = 30
            };
        }

        /// <summary>
        /// Uses the same ranking with smaller fonts and no borders. Returning null for ordinary
        /// dates gives them no custom style.
        /// </summary>
        private CalendarCellStyle EvaluateCellStyle2(CalendarCell cell)
        {
            if (cell.Type == CalendarCellType.DayHeader)
            {
                return new CalendarCellStyle()
                {
                    ForegroundColor = Global.headerRedColor,
                    FontSize = 15,
                };
            }

            var dayCell = cell as CalendarDayCell;
            if (dayCell != null)
            {
                if (dayCell.Date.Date == this.calendar.SelectedDate)
                {
                    // Styling for selected day
                    return new CalendarCellStyle()
                    {
                        ForegroundColor = Color.White,
                        FontSize = 20
                    };
                }
            }
            if (dayCell != null)
            {
                if (dayCell.Date.Date == DateTime.Today)
                {
                    // Styling for current day
                    return new CalendarCellStyle()
                    {
                        ForegroundColor = Global.headerRedColor,
                        FontSize = 20
                    };
                }
            }

            // Default styling for all other dates
            return null;
        }
    }
}
