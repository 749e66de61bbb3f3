// Stand-in for the Telerik.XamarinForms.Input library: RadCalendar, a View that holds its appointments, selected and displayed dates and raises their change events.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// AppointmentsSource is a plain property in this stub, so a XAML binding cannot target it,
    /// while Telerik's RadCalendar backs it with a bindable property.
    /// </summary>
    public interface IAppointment
    {
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        string Title { get; }
        Color Color { get; }
        bool IsAllDay { get; }
    }

    public class RadCalendar : View
    {
        DateTime? selectedDate;
        DateTime displayDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public IEnumerable<IAppointment> AppointmentsSource { get; set; }
        public event EventHandler SelectionChanged;
        public event EventHandler DisplayDateChanged;

        public DateTime? SelectedDate
        {
            get => selectedDate;
            set { if (selectedDate == value) return; selectedDate = value; SelectionChanged?.Invoke(this, EventArgs.Empty); }
        }

        public DateTime DisplayDate
        {
            get => displayDate;
            set { if (displayDate == value) return; displayDate = value; DisplayDateChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public enum CalendarCellType { Day, DayHeader }

    public class CalendarCell
    {
        public CalendarCellType Type { get; set; }
    }

    public class CalendarDayCell : CalendarCell
    {
        public DateTime Date { get; set; }
    }

    public class CalendarCellStyle
    {
        public Color ForegroundColor { get; set; }
        public Color BorderColor { get; set; }
        public Thickness BorderThickness { get; set; }
        public double FontSize { get; set; }
    }
}
