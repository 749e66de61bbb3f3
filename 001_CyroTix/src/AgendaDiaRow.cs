/*
 * Builds a list row template for an agenda entry: the subject sits above a "start - end" time line
 * on the left, and the state name is pushed to the right. Each label is bound by property name, so
 * the row's data item is expected to expose HoraIni, HoraFim, Assunto and NomeEstado.
 */
namespace CyroTix
{
	using Xamarin.Forms;

	public class AgendaDiaRow : ViewCell
	{
		public AgendaDiaRow()
		{
			// The literal Text in each initializer is only a placeholder; the binding set right
			// after it replaces the text once the cell receives its binding context.
			var horaIniLabel = new Label { Text = "Inicio", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
			horaIniLabel.SetBinding(Label.TextProperty, "HoraIni");

			var horaFimLabel = new Label { Text = "Fim", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End };
			horaFimLabel.SetBinding(Label.TextProperty, "HoraFim");

			var assuntoLabel = new Label { Text = "Assunto", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
			assuntoLabel.SetBinding(Label.TextProperty, "Assunto");
		
			var estadoLabel = new Label { Text = "Estado", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End ,TextColor = Global.JALVIROSilverColor };
			estadoLabel.SetBinding(Label.TextProperty, "NomeEstado");

			// The dash label has no binding, so it stays fixed between the two bound times.
			var horasView = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing= 10,
				Children =
				{
					horaIniLabel,
					new Label{Text="-"},
					horaFimLabel
				}
			};

			var assuntoView = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					assuntoLabel
				}
			};


			var descriptionAndDurationView = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 5,
				Children =
				{
					assuntoView,
					horasView
				}
			};

			var cellWrapper = new StackLayout
			{
				Padding = 5,
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.White,
				Children =
				{
					descriptionAndDurationView,
					estadoLabel
				}
			};

			View = cellWrapper;
			// This is set after assigning View so that it applies to the outer wrapper, letting
			// the wrapper fill the row's height.
			View.VerticalOptions = LayoutOptions.FillAndExpand;
		}
	}

}
