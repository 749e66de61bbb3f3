/*
 * Builds a list cell for a property listing, as one part of a partial class. A faded Image fills
 * the first grid column, Title and Local the second, and Preco with Ref the third, each bound by
 * name to the cell's context. The cell's own Height is set to 80, and the grid is centred
 * vertically.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace CyroTix
{
    public partial class ImoveisListRow : ViewCell
    {
        public ImoveisListRow(bool compacto)
        {
            // Opacity 0.8 lets the white grid background show through the image slightly.
            // Background.png is what the image shows before the Image binding supplies a source.
            Xamarin.Forms.Image imageI = new Xamarin.Forms.Image { Source = "Background.png", Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.CenterAndExpand, IsOpaque = true, Opacity = 0.8};
            imageI.SetBinding(Xamarin.Forms.Image.SourceProperty, "Image");

            var tipoLabel = new Label { TextColor = Color.Black, Text="", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Start,  VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand};
            // new Binding("Title") is equivalent to passing the path string directly, as the other
            // rows do.
            tipoLabel.SetBinding(Label.TextProperty, new Binding ("Title"));
            var localLabel = new Label { TextColor = Color.Black, Text="", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.CenterAndExpand};
            localLabel.SetBinding(Label.TextProperty, new Binding ("Local"));
            // Preco is drawn bold in Global.JALVIROBlueColor and right-aligned, so it lines up
            // with refLabel at the right of its column. The text set here is what the label holds
            // before the Preco binding takes effect.
            var precoLabel = new Label { TextColor = Global.JALVIROBlueColor, Text="11.000€", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.End, HorizontalTextAlignment=TextAlignment.End};
            precoLabel.SetBinding(Label.TextProperty, new Binding ("Preco"));
            var refLabel = new Label{HorizontalOptions = LayoutOptions.End, TextColor = Color.Silver, Text="Ref. 2011483", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))};
            refLabel.SetBinding(Label.TextProperty, new Binding ("Ref"));

            var row2 = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children = {tipoLabel, localLabel }
            };

            var row3 = new StackLayout {
                Padding = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Children = {precoLabel, refLabel }
            };
            
            // Columns of 0.2, 0.4 and 0.4 star give the image one fifth of the width and each text
            // block two fifths. A 360-unit cell splits into about 72, 144 and 144 before spacing.
            View = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }
                },
                Children =
                {
                    { imageI, 0, 0 },
                    { row2, 1, 0 },
                    { row3, 2, 0 }
                },
            };

            // Cell.Height is applied by a ListView only when its HasUnevenRows is true; otherwise
            // the list's RowHeight decides.
            Height = 80;
            View.BackgroundColor=Color.White;
            View.VerticalOptions = LayoutOptions.CenterAndExpand;
        }


    }
}
