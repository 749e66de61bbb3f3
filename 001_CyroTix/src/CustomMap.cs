using System.Collections.Generic;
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
}
