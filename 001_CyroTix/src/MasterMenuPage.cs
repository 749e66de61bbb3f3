/*
 * Builds a menu page whose ListView shows five entries by title. The ListView is exposed through a
 * read-only property so other code can reach it.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix
{
    public class MasterMenuPage : ContentPage
    {
        public ListView ListView { get { return listView; } }
        ListView listView;


        public MasterMenuPage()
        {
            // Only Home and Contactos carry a TargetType, DashboardPage and EntidadesListPage.
            // Entidades, Leads and Sair carry a Title alone, so their TargetType stays at whatever
            // MasterPageItem starts it with.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
                {
                    Title = "Home",
                    TargetType = typeof(DashboardPage)
                });
            masterPageItems.Add(new MasterPageItem
                {
                    Title = "Contactos",
                    TargetType = typeof(EntidadesListPage)
                });
            masterPageItems.Add(new MasterPageItem
                {
                    Title = "Entidades",
                });
            masterPageItems.Add(new MasterPageItem
                {
                    Title = "Leads",
                });
            masterPageItems.Add(new MasterPageItem
                {
                    Title = "Sair",
                });

            listView = new ListView
            {
                ItemsSource = masterPageItems,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(() =>
                {
                    var imageCell = new ImageCell();
                    imageCell.SetBinding (ImageCell.TextProperty, "Title");
                    return imageCell;
                }),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // The 40-unit top padding pushes the list down from the top of the page area.
            Padding = new Thickness(0, 40, 0, 0);
            Title="Menu";

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                    {
                        listView
                    }
            };
        }
    }
}
