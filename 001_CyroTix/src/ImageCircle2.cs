/*
 * An Image subclass that adds nothing; its constructor only calls the base.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ImageCircle2 : Image
    {
        public ImageCircle2()
            : base()
        {
        }
    }
}
