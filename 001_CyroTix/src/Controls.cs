/*
 * Two reusable layout controls: a picker in the app's blue colour that shows a given text as its
 * title and is filled from a string list, and a padded stack that puts a bold title above a list
 * of views.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using XFShapeView;
using Xamarin.Forms.Maps;
using Telerik.XamarinForms.Input;
using Plugin.Share;


namespace CyroTix {
    public class JALVIROPicker : Picker {
        public JALVIROPicker (string item) {
            TextColor = Global.JALVIROBlueColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            SelectedItem = item;
            Title = item;
            HeightRequest = 50;
        }

        /// <summary>
        /// Appends to the existing items, so calling it twice repeats entries; afterwards the first
        /// item is selected.
        /// </summary>
        public void AddList (List<string> lista) {
            for (var i = 0; i < lista.Count; i++) {
                Items.Add (lista [i]);
            }
            SelectedIndex = 0;
        }
    }
    public class JALVIROLayoutBlock : StackLayout {
        public JALVIROLayoutBlock (string title, List<View> views) {
            Spacing = 20;
            Padding = new Thickness (15, 20, 15, 10);
            Children.Add (new Label {
                Text = title,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            });
            foreach (View v in views) {
                Children.Add (v);
            }
        }
    }

}
