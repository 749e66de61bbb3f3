/*
 * Shows a content page holding only a vertical stack with one fixed greeting label.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ExtraDadosEntidadePage : ContentPage
    {
        public ExtraDadosEntidadePage()
        {
            StackLayout stack = new StackLayout();
            stack.Children.Add(new Label() { Text = "Hello ContentPage" });
            Content = stack;
        }
    }
}
