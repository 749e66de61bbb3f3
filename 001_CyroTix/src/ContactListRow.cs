/*
 * ContactListRow is a ViewCell row template whose labels bind to the properties Id, Nome,
 * Localidade, Referencia and the first two entries of Contactos on whatever object the list
 * assigns as the cell's binding context. The name sits on the left of a horizontal row, with a
 * vertical stack of city and referência beside it. The two contact numbers appear on a second row
 * underneath. Both rows are wrapped in a padded vertical stack that becomes the cell's View.
 */
using Xamarin.Forms;

namespace CyroTix
{
    public class ContactListRow : ViewCell
    {
        private Label fakeLabel;

        public ContactListRow()
        {
            fakeLabel = new Label();
            fakeLabel.SetBinding(Label.TextProperty, "Id");

            fakeLabel.IsVisible = false;

            Label nameLabel = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };

            nameLabel.SetBinding(Label.TextProperty, "Nome");

            Label cityLabel = new Label
            {
                TextColor = Color.Gray,
                FontSize = 14
            };
            cityLabel.SetBinding(Label.TextProperty, "Localidade");
            Label referenciaLabel = new Label
            {
                TextColor = Color.Gray,
                FontSize = 14
            };
            referenciaLabel.SetBinding(Label.TextProperty, "Referencia");

            Label cellLabel1 = new Label { TextColor = Color.Gray, FontSize = 14 };

            // The indexed binding path reads element 0 of the item's Contactos collection, and
            // fixoLabel below reads element 1.
            cellLabel1.SetBinding(Label.TextProperty, "Contactos[0]");

            Label fixoLabel = new Label { TextColor = Color.Gray, FontSize = 14 }; ;

            fixoLabel.SetBinding(Label.TextProperty, "Contactos[1]");

            StackLayout itemLay = new StackLayout() { Spacing = 5, Orientation = StackOrientation.Vertical };
            // StartAndExpand lets the city and referência stack take the width left over beside
            // the name in the horizontal row.
            itemLay.HorizontalOptions = LayoutOptions.StartAndExpand;
            itemLay.Children.Add(cityLabel);
            itemLay.Children.Add(referenciaLabel);

            StackLayout contactosLay = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Inside the vertical outer stack, EndAndExpand pushes the contact numbers toward the
            // right edge of the cell.
            contactosLay.HorizontalOptions = LayoutOptions.EndAndExpand;
            contactosLay.VerticalOptions = LayoutOptions.FillAndExpand;
            contactosLay.Children.Add(cellLabel1);
            contactosLay.Children.Add(fixoLabel);

            StackLayout LeftAndRight = new StackLayout { Orientation = StackOrientation.Horizontal };
            LeftAndRight.VerticalOptions = LayoutOptions.FillAndExpand;
            LeftAndRight.Children.Add(nameLabel);
            LeftAndRight.Children.Add(itemLay);

            StackLayout lay = new StackLayout();
            lay.HorizontalOptions = LayoutOptions.FillAndExpand;
            lay.VerticalOptions = LayoutOptions.CenterAndExpand;
            lay.Orientation = StackOrientation.Vertical;
            lay.Spacing = 20;
            lay.Padding = new Thickness(20, 10, 20, 10);
            lay.Children.Add(LeftAndRight);
            lay.Children.Add(contactosLay);

            // Assigning View is what makes this stack the visible content of the cell.
            View = lay;
        }
    }
}
