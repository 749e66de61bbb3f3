/*
 * Builds one list row that shows a bound item in a white three-column grid: a photo on the left,
 * the title with price and reference in the middle, and the client name with a date on the right.
 * The image and every label take their content from bindings to properties of the cell's
 * BindingContext, so one cell can show any item the list assigns without further code. The layout
 * is fixed once, in the constructor.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class CombinacoesRow : ViewCell
    {
        public CombinacoesRow ()
        {
            var image = new Image { VerticalOptions=LayoutOptions.FillAndExpand, Source = "Background.png", IsOpaque = true };
            image.Opacity = 0.8;
            image.Margin = new Thickness(5, 0, 0, 0);
            // The UrlFoto binding targets the same Source property set to Background.png in the
            // initializer, so the bound value takes over from that default whenever the context
            // supplies it.
            image.SetBinding (Image.SourceProperty, "UrlFoto");


            var titleLabel = new Label
            {
                TextColor = Color.Black,
                Text = "",
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Tail truncation cuts long titles with an ellipsis so they stay on the single line
            // the fixed-height row leaves room for.
            titleLabel.SetBinding (Label.TextProperty, "Titulo");

            var nomeCliente = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // End alignment with FillAndExpand pushes the client name against the right edge of
            // its column.
            nomeCliente.SetBinding (Label.TextProperty, "NomeCliente");


            var data = new Label
            {
                TextColor = Color.Silver,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "",
                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            data.SetBinding (Label.TextProperty, "Data");

            // Client name sits above the date, and the stack is centred vertically within the row.
            var stackDescription = new StackLayout () {  Spacing = 10, VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.FillAndExpand };
            stackDescription.Children.Add (nomeCliente);
            stackDescription.Children.Add (data);




            var price = new Label
            {
                TextColor = Global.JALVIROBlueColor,
                Text = "",
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            price.SetBinding (Label.TextProperty, "Preco");

            var referencia = new Label
            {
                TextColor = Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "",
                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            referencia.SetBinding (Label.TextProperty, "Ref");

            // Price and reference share one horizontal line below the title, ten units apart, each
            // truncated at the tail if the column is too narrow.
            var stackValores = new StackLayout () { VerticalOptions=LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing=10 };
            stackValores.Children.Add (price);
            stackValores.Children.Add (referencia);


            var stackLeft = new StackLayout () { HorizontalOptions=LayoutOptions.Start, VerticalOptions=LayoutOptions.CenterAndExpand, Spacing=10 };
            stackLeft.Children.Add (titleLabel);
            stackLeft.Children.Add (stackValores);

            var stackRight = new StackLayout () { Padding=10, VerticalOptions=LayoutOptions.CenterAndExpand };
            stackRight.Children.Add (image);

            var grid = new Grid
            {   
                BackgroundColor=Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths split the row in proportion 0.2 : 0.45 : 0.35; on a row 400 units wide
            // that gives about 80, 180 and 140 units before column spacing.
            grid.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength(0.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength(0.45, GridUnitType.Star) });
            grid.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength(0.35, GridUnitType.Star) });

            grid.Children.Add (image, 0, 0);
            grid.Children.Add (stackLeft, 1, 0);
            grid.Children.Add (stackDescription, 2, 0);

            View = grid;
            // A ListView honours a cell's Height only when HasUnevenRows is enabled; otherwise the
            // list's own RowHeight decides the row size.
            Height = 80;
            View.BackgroundColor = Color.White;
            View.VerticalOptions = LayoutOptions.CenterAndExpand;
        }
    }
}
