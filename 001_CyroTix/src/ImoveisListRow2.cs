/*
 * Builds a list cell with the same three-column grid and bindings as ImoveisListRow: Image, then
 * Title and Local, then Preco and Ref. It differs in using smaller price and reference fonts and
 * in truncating long text. It takes no arguments and sets the cell Height to 80.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ImoveisListRow2 : ViewCell
    {
        public ImoveisListRow2()
        {
            // The 5-unit left margin keeps the image off the cell's left edge. FillAndExpand makes
            // it fill the row vertically instead of being centred.
            Xamarin.Forms.Image imageI = new Xamarin.Forms.Image { VerticalOptions = LayoutOptions.FillAndExpand, Source = "Background.png", IsOpaque = true, Opacity = 0.8, Margin = new Thickness(5, 0, 0, 0) };
            imageI.SetBinding(Xamarin.Forms.Image.SourceProperty, "Image");

            // TailTruncation keeps a long title on one line and cuts it with an ellipsis instead
            // of wrapping.
            var tipoLabel = new Label { TextColor = Color.Black, Text = "", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
            tipoLabel.SetBinding(Label.TextProperty, "Title");
            var localLabel = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Color.Black, Text = "", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), LineBreakMode = LineBreakMode.TailTruncation };
            localLabel.SetBinding(Label.TextProperty, "Local");
            var precoLabel = new Label { TextColor = Global.JALVIROBlueColor, Text = "11.000€", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = TextAlignment.End, FontAttributes = FontAttributes.Bold };
            precoLabel.SetBinding(Label.TextProperty, "Preco");
            // A WidthRequest of 100 with right-aligned text keeps the reference in a fixed-width
            // block at the right of its column. Micro is the smallest named size.
            var refLabel = new Label { WidthRequest = 100, TextColor = Color.Silver, HorizontalOptions = LayoutOptions.EndAndExpand, Text = "Ref. 2011483", FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), HorizontalTextAlignment = TextAlignment.End };
            refLabel.SetBinding(Label.TextProperty, "Ref");

            var row2 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children = { tipoLabel, localLabel }
            };

            // Padding of 10 on every side insets the price block from the column edges, whereas
            // ImoveisListRow pads only the left.
            var row3 = new StackLayout
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10,
                Children = { precoLabel, refLabel }
            };

            View = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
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

            // As with ImoveisListRow, this Height takes effect only when the owning ListView has
            // HasUnevenRows set.
            Height = 80;
            View.BackgroundColor = Color.White;
            View.VerticalOptions = LayoutOptions.CenterAndExpand;
        }
    }
}
