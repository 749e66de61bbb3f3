/*
 * Builds a list cell that shows each bound item's "Morada" value as bold black text in a padded
 * horizontal layout.
 */
using Xamarin.Forms;

namespace CyroTix
{
	public class MoradaRow : ViewCell 
	{
		public MoradaRow()
		{
			var moradaLabel = new Label
			{
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			};

			// The text follows the "Morada" property of whichever item becomes this cell's
			// BindingContext.
			moradaLabel.SetBinding(Label.TextProperty, "Morada");

			var moradaStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					moradaLabel
				}
			};

			var layout = new StackLayout () {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 20,
				Padding = new Thickness (20, 5, 20, 5),
				Children = {
					moradaStack
				}
			};
			 
			// The layout only appears as the cell's content once it is assigned to View.
			View = layout;
		}
	}
}
