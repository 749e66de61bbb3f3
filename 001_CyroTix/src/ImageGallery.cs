using Xamarin.Forms;

namespace CyroTix
{
    /// <summary>
    /// A horizontal strip of thumbnails that scrolls sideways.
    /// </summary>
    public class ImageGallery : ScrollView
    {
        public ImageGallery()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = new StackLayout { Orientation = StackOrientation.Horizontal };
        }
    }
}
