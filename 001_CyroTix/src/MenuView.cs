/*
 * Defines the row the side menu list uses: an icon to the left of a bold label in a horizontal
 * stack. The label's text, font size and colour and the image source are bound to properties of
 * the row's item, so each menu entry supplies them.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class MenuView : ViewCell
    {
        public ListView lista;

        public MenuView()
        {
            Label label = new Label
            {
                FontSize=14,
                VerticalTextAlignment=TextAlignment.Center,
                FontAttributes=FontAttributes.Bold,
                TextColor=Global.JALVIROSilverColor
            };

            // Binding paths name properties on the row's binding context, which is a
            // MasterPageItem when the side menu uses this row.
            label.SetBinding(Label.TextProperty, "Title");
            label.SetBinding(Label.FontSizeProperty, "SizeFont");
            label.SetBinding(Label.TextColorProperty, "Color");

            Image image = new Image
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Aspect = Aspect.AspectFit
            };

            image.SetBinding(Image.SourceProperty, "CurrentSource");

            StackLayout stackLayout = new StackLayout
            {
                Padding = 10,
                Spacing=10,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    image,
                    label
                }
            };

            View = stackLayout;
        }
    }
}
