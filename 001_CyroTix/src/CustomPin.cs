/*
 * Groups a map Pin with its Id, Url, IsProsp flag and Imovel record.
 */
using Xamarin.Forms.Maps;

namespace CyroTix
{
    public class CustomPin
    {
        public Pin Pin { get; set; }
        public string Id { get; set; }
        public string Url { get; set; }
        public bool IsProsp { get; set; }
        public Imovel imovel { get; set; }
    }
}
