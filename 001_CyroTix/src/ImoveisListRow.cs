/*
 * Builds a list cell for one item: a photo filling a fixed-height area with a blue price badge
 * drawn over its bottom-right corner, then a row with the title on the left and the reference on
 * the right, then the location line. Every label and the photo are bound by name to Image, Title,
 * Local, Preco and Ref on the cell's BindingContext, so the source object must expose those
 * properties. The literal Text and Source values act only as starting values that the bindings set
 * right after them take over. The photo and badge sit in a RelativeLayout whose constraints are
 * evaluated when the cell is laid out.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public partial class ImoveisListRow : ViewCell
    {
        public ImoveisListRow()
        {
            // Stretched over the whole photo area by the constraints added below; AspectFill crops
            // rather than letterboxes.
            Image imgBack = new Image {
                BackgroundColor = Global.LightGrayColor,
                Source = "Background.png",
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                Opacity = 0.8,
            };
            // Replaces the Background.png source with the item's Image value once a context is
            // set.
            imgBack.SetBinding(Image.SourceProperty, "Image");

            Image imgGradient = new Image
            {
                BackgroundColor = Global.LightGrayColor,
                Source = "shade_foto_imo.png",
                Aspect = Aspect.AspectFill,
                IsOpaque = true
            };
           
            // The 250 height fixes the photo area; its width follows the row, and the photo and
            // badge constraints read both.
            var contentView = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250
            };

            // Textview
            var tituloLabel = new Label
            {
                TextColor = Color.Black,
                Text = "Apartamento T2 Venda Novo",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            // Bound to Title on the item.
            tituloLabel.SetBinding(Label.TextProperty, "Title");

            var localLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                Text = "Rua General Liberdade 25 Abril, Aliados Porto Lisboa, Vinho",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // Bound to Local; FillAndExpand lets long addresses wrap across the full row width.
            localLabel.SetBinding(Label.TextProperty, "Local");

            var precoLabel = new Label
            {
                TextColor = Color.White,
                Text = "11.000€",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand, 
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold
            };
            // Bound to Preco; white text shows on the blue badge behind it.
            precoLabel.SetBinding(Label.TextProperty, "Preco");

            // The fixed 100 width keeps the reference column the same size in every row, leaving
            // the rest to the title.
            var refLabel = new Label()
            {
                WidthRequest = 100,
                TextColor = Color.Silver,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Ref. 2011483",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            refLabel.SetBinding(Label.TextProperty, "Ref");

            // Its own size comes from the price label and padding; the constraints below put it in
            // the bottom-right corner of the photo.
            var StackPrice = new StackLayout
            {
                Padding = 10,
                BackgroundColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10,
                Children = { precoLabel }
            };

            // Horizontal row: the title takes the left side and EndAndExpand pushes the reference
            // to the right edge.
            StackLayout StackRef = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                
                Padding = new Thickness(0, 5),
                Spacing = 10,
                Children = { tituloLabel,  refLabel }
            };

            // Photo anchored at the origin and sized to the layout's full width and height.
            contentView.Children.Add(imgBack, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => {
                return parent.Width;
            }), Constraint.RelativeToParent((parent) => {
                return parent.Height;
            }));

            // Added after the photo so the badge is drawn on top of it; it keeps its own size and
            // is placed in the bottom-right corner.
            contentView.Children.Add(StackPrice, Constraint.RelativeToParent((parent) => {
                // x is the parent width minus the badge's measured width: with a 360 wide row and
                // a 90 wide badge, x = 270, so the badge's right edge meets the parent's.
                return parent.Width - StackPrice.Measure(parent.Width, parent.Height).Request.Width;
            }), Constraint.RelativeToParent((parent) => {
                // y works the same way: with the 250 height and a 40 tall badge, y = 210, so the
                // badge rests on the bottom edge.
                return parent.Height - StackPrice.Measure(parent.Width, parent.Height).Request.Height;
            }));

            // Stacks photo area, title/reference row and location vertically on white, with 20
            // units of padding on each side.
            var titleStack = new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(20, 10, 20, 10),
                Spacing = 5,
                Children = { contentView, StackRef, localLabel }

            };

            // The cell shows this stack as its whole content.
            View = titleStack;

            View.VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
