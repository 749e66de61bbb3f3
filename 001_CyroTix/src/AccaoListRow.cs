/*
 * Builds a list cell that shows one record with three bound fields: Tipo and Data on a top line
 * and Assunto beneath, all read from the cell's binding context. The labels sit in nested stack
 * layouts inside a white, padded outer stack, and that outer stack becomes the cell's View.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace CyroTix
{
    public class AccaoListRow : ViewCell
    {
        public AccaoListRow()
        {
			// Each label's Text literal is only what it holds before its binding supplies a value.
			// The path passed to SetBinding must match a property name on the bound item.
			var typeLabel = new Label { TextColor = Color.Black, Text="Tipo", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes=FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Start};
			typeLabel.SetBinding(Label.TextProperty, "Tipo");
			// EndAndExpand lets this label take the space left after typeLabel in the horizontal
			// row. The date therefore sits at the right edge while the type stays at the left.
			var dateLabel = new Label { Text="Data", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.EndAndExpand, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.End};
			dateLabel.SetBinding(Label.TextProperty, "Data");
			var assuntoLabel = new Label { Text="Assunto", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
			assuntoLabel.SetBinding(Label.TextProperty, "Assunto");

            var row1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children = { typeLabel, dateLabel }
            };

            var row2 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5,
                Children = { assuntoLabel }
			};

            var column1 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10,
                Padding = 5,
				Children = { row1, row2 }
            };
			
			View = new StackLayout
			{
                BackgroundColor = Color.White,
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
				Children = 
				{
                    column1
				}
			};

			View.VerticalOptions = LayoutOptions.FillAndExpand;
		}
	}
}
