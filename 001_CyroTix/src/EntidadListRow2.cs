/*
 * Builds a list cell that lays an item out across three grid columns. The Image goes in the first
 * column, Name, Phone and Local are stacked in the middle, and Nif sits alone in the last. All six
 * values come from bindings on the cell's context.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace CyroTix
{
    public class EntidadListRow2 : ViewCell
    {
        public EntidadListRow2()
        {
            var nomeLabel = new Label { TextColor = Color.Black, Text = "Nome", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
            nomeLabel.SetBinding(Label.TextProperty, "Name");
            var contactoLabel = new Label { Text = "", VerticalTextAlignment = TextAlignment.Start };
            contactoLabel.SetBinding(Label.TextProperty, "Phone");
            // Nif is kept out of row2 and placed in its own column, aligned toward the bottom
            // right.
            var nifLabel = new Label { Text = "Nif", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.End };
            nifLabel.SetBinding(Label.TextProperty, "Nif");
            var localLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.End, };
            localLabel.SetBinding(Label.TextProperty, "Local");

            var imageI = new Xamarin.Forms.Image { Source = "Placeholder.png", VerticalOptions = LayoutOptions.Start, HeightRequest = 75, WidthRequest = 75, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(5, 5, 5, 5), };
            imageI.SetBinding(Xamarin.Forms.Image.SourceProperty, "Image");

            // row2 fills its column, and its three labels stack top to bottom with 5 units between
            // them.
            var row2 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Children = { nomeLabel, contactoLabel, localLabel }
            };

            var row3 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { nifLabel },
            };

            // Star widths are relative, so 0.2, 0.6 and 0.2 split the width 1:3:1. On a
            // 400-unit-wide cell that is about 80, 240 and 80 before column spacing. Each child is
            // placed by column then row, all in the single Auto row.
            View = new Grid
            {
                 RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto}
                },
                ColumnDefinitions =
                {
                	new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) }
                },
                Children =
                {
                    { imageI, 0, 0 },
                    { row2, 1, 0 },
                    { row3, 2, 0 }
                },
            };
            // The single Auto row sizes to its tallest child, but this request sets the grid's own
            // height to 70.
            View.HeightRequest = 70;
        }
    }
}
