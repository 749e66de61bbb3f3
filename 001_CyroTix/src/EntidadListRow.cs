/*
 * Builds a list cell for a contact-like item. It shows a 75 by 75 image bound to Image, then Name
 * and Phone labels bound to the item, then a Local label with fixed text.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace CyroTix
{
    public class EntidadListRow : ViewCell
    {
        public EntidadListRow()
        {
            var nomeLabel = new Label { TextColor = Color.Black, Text="Nome", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold};
            nomeLabel.SetBinding(Label.TextProperty, "Name");
            var contactoLabel = new Label { Text="", VerticalTextAlignment = TextAlignment.Start};
            contactoLabel.SetBinding(Label.TextProperty, "Phone");
            // Unlike the other two labels, this one has no binding, so every row shows the same
            // "Local" text.
            var localLabel = new Label { Text="Local", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))};

            var imageI = new Xamarin.Forms.Image {Source = "Placeholder.png", VerticalOptions = LayoutOptions.Start, HeightRequest = 75, WidthRequest= 75, Aspect =Aspect.AspectFit, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(5, 5, 5, 5), };
            imageI.SetBinding(Xamarin.Forms.Image.SourceProperty, "Image");

            var row2 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5,
                Children = { nomeLabel, contactoLabel, localLabel}
            };

            // The outer StackLayout keeps the default vertical orientation, so the image sits
            // above the text block rather than beside it.
            View = new StackLayout
            {
                Children =
                {
                    imageI ,
                    new StackLayout { Children = {row2}}
                }
            };

            View.VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
