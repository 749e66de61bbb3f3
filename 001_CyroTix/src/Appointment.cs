/*
 * Implements the Telerik IAppointment interface as a plain property bag, so a Telerik calendar can
 * show each instance with its dates, title, colour and all-day flag.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace CyroTix
{
    public class Appointment : IAppointment
    {
        #region Properties
        
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Title { get; set; }
        public Color Color { get; set; }
        public bool IsAllDay { get; set; }

        #endregion
    }
}
