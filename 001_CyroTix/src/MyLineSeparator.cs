/*
 * A half-unit-high, light-gray BoxView that stretches horizontally to act as a divider line.
 */
using Xamarin.Forms;

namespace CyroTix
{
	public class MyLineSeparator : BoxView
	{
		public MyLineSeparator()
		{
			Color = Global.LightGrayColor;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.Center;
			HeightRequest = 0.5;
		}
	}
}
