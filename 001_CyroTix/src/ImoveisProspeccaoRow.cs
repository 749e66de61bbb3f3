/*
 * Defines a list cell for property prospecting rows, laid out in a one-row, two-column grid. Title
 * and location are stacked in the left column, and price and reference in the right column. Each
 * label's Text is bound by name to a property of the cell's BindingContext: Title, Local, Preco
 * and Ref. Long title, location and price texts are cut with a trailing ellipsis instead of
 * wrapping.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ImoveisProspeccaoRow : ViewCell
    {
        public ImoveisProspeccaoRow()
        {
            //	Title and Location
            var tituloLabel = new Label
            {
                TextColor = Color.Black,
                Text = "Apartamento T2 Venda Novo",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // From here on, the label's text comes from the BindingContext's Title property;
            // Local, Preco and Ref follow the same pattern below.
            tituloLabel.SetBinding(Label.TextProperty, "Title");


            var localLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                Text = "Rua General Liberdade 25 Abril, Aliados Porto Lisboa, Vinho",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            localLabel.SetBinding(Label.TextProperty, "Local");

            //	Preco
            var precoLabel = new Label
            {
                WidthRequest = 150,
                TextColor = Global.JALVIROBlueColor,
                Text = "11.000€",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Preco is shown as given, with no number or currency formatting applied here.
            precoLabel.SetBinding(Label.TextProperty, "Preco");

            //	Reference
            var refLabel = new Label
            {
                TextColor = Color.Silver,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "Ref. 2011483",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
            };
            refLabel.SetBinding(Label.TextProperty, "Ref");

            // Left column content: Spacing 10 separates the title from the location, and
            // CenterAndExpand keeps the pair vertically centred in the row.
            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children = { tituloLabel, localLabel }
            };

            // Right column content, with 5 units of padding so the price and reference sit off the
            // cell edge.
            var stack2 = new StackLayout
            {
                Padding = 5,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children = { precoLabel, refLabel }
            };

            // Star widths 0.6 and 0.4 split the row 60/40: in a 300-unit row, that is about 180
            // and 120 units before column spacing.
            Grid grid = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }
                },
                Children = {
                    {
                        stack,
                        0, //column
                        0 //row
                    }, {
                        stack2, //view
                        1, //column
                        0 //row
                    }
                }
            };
            View = grid;

            // Cell.Height takes effect when the ListView has HasUnevenRows set; otherwise the
            // list's RowHeight decides.
            Height = 70;
            View.BackgroundColor = Color.White;
            View.VerticalOptions = LayoutOptions.CenterAndExpand;



        }
    }
}
