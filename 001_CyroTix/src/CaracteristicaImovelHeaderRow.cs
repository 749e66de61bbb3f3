/*
 * Group header cell: a bold label bound to the item's Key, shown in upper case inside a padded
 * stack.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    public class CaracteristicaImovelHeaderRow : ViewCell
    {
        public CaracteristicaImovelHeaderRow ()
        {
            Height = 40;

            Label texto = new Label () {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold};

            texto.SetBinding (Label.TextProperty, "Key");

            // Runs on every property change of the label; rewriting Text raises the event again,
            // but the upper-cased text is then unchanged, so the loop stops.
            texto.PropertyChanged += (sender, e) => {
                if ( !String.IsNullOrWhiteSpace( texto.Text ) ) {
                    texto.Text = texto.Text.ToUpper();
                }
            };

            StackLayout stackLayout = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                Children = {
                    texto
                }
            };


            View = stackLayout;
        }
    }
}
