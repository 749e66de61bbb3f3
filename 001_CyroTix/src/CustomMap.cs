using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms.Maps;

namespace CyroTix
{
    /// <summary>
    /// Map subclass carrying its own pin list, so platform renderers can read extra pin data that
    /// Map.Pins does not hold.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }
    }

    /// <summary>
    /// A map on which, when editable, a tap picks the point that PickLocationProspeccaoPage saves.
    /// </summary>
    public class ExtMap : CustomMap
    {
        public ExtMap(bool canEdit)
        {
            if (canEdit)
            {
                MapClicked += (s, e) =>
                {
                    PickLocationProspeccaoPage.latitudeEdit = e.Position.Latitude.ToString(CultureInfo.InvariantCulture);
                    PickLocationProspeccaoPage.longitudeEdit = e.Position.Longitude.ToString(CultureInfo.InvariantCulture);
                };
            }
        }
    }
}
