/*
 * Builds one list row showing a 50 by 50 picture area next to a bold name, both bound to the row's
 * item. The picture area stacks two images of the same size, with the cached image bound to Foto
 * drawn over a plain one, and the label bound to Nome.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix
{
    public class AngariadorImovelRow2 : ViewCell
    {
        Label hiddentelef;
        Label hiddenemail;

        public AngariadorImovelRow2()
        {
            // Fixed 50 by 50 box in which both images are pinned to the full width and height.
            var CarinhaLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50
            };

            var noFoto = new Image
            {
                Source = "",
                BackgroundColor = Color.Transparent,
                WidthRequest = 50,
                HeightRequest = 50,
            };

            var carinha = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                WidthRequest = 50,
                HeightRequest = 50,
            };

            carinha.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Foto"));

            // Added first so it lies beneath the cached image added next.
            CarinhaLayout.Children.Add(noFoto
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            CarinhaLayout.Children.Add(carinha
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            var name = new Label
            {
                TextColor = Color.Black,
                Text = "Nome",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The binding replaces the "Nome" text set above with the item's Nome value.
            name.SetBinding(Label.TextProperty, new Binding("Nome"));

            // Horizontal row with the picture area on the left and the name beside it, 15 units
            // apart inside 10 units of padding.
            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Spacing = 15,
                Padding = 10,
                Children =
                {
                    CarinhaLayout,
                    name
                }
            };

            this.View = rowLayout;
            this.View.VerticalOptions = LayoutOptions.FillAndExpand;
        }

    }
}
