/*
 * Builds a list row template for a message: a read/unread icon, the sender name over the subject,
 * and the date over the time, laid out in a three-column grid. The labels and the read icon are
 * bound by property name, so the row's data item is expected to expose NomeEnviado, Assunto, Data,
 * Hora and a boolean Lido. Long name and subject texts are cut with an ellipsis at the end rather
 * than wrapped.
 */
namespace CyroTix
{
	using Xamarin.Forms;

	public class MensagemListRow : ViewCell
	{
		public MensagemListRow()
		{
			var nomeLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Start, 
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = "Nome",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold
			};
			nomeLabel.SetBinding(Label.TextProperty, "NomeEnviado");

			var assuntoLabel = new Label
			{
				HorizontalOptions = LayoutOptions.Start, 
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = "RefImovel",
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			};
			assuntoLabel.SetBinding(Label.TextProperty, "Assunto");

			// The label fills and expands across its column and right-aligns its text, so the date
			// sits at the right edge of the row.
			var dataLabel = new Label
			{ 
				WidthRequest = 150, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				Text = "Data",
				HorizontalTextAlignment = TextAlignment.End,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), 
				VerticalTextAlignment = TextAlignment.Center
			};
			dataLabel.SetBinding(Label.TextProperty, "Data");

			var horaLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = "Hora",
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			};
			horaLabel.SetBinding(Label.TextProperty, "Hora");

			var nameSubView = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 10,
				Children =
				{
					nomeLabel,
					assuntoLabel
				}
			};

			var dataHoraView = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					dataLabel,
					horaLabel
				}
			};

			var imageLido = new Image 
			{  
				Source = ImageSource.FromFile("icon_lido.png"), 
				WidthRequest = 10, 
				HeightRequest = 10, 
			};
			// The unread icon has no binding, so it is present in every row; only whether the read
			// icon covers it changes.
			var imageNaoLido = new Image 
			{  
				Source = ImageSource.FromFile("icon_nao_lido.png"), 
				WidthRequest = 10, 
				HeightRequest = 10, 
			};

			// Lido drives the read icon's IsVisible, so a false value leaves the unread icon
			// underneath showing.
			imageLido.SetBinding(Image.IsVisibleProperty, "Lido");     


			// Both icons fill the same 10x10 box at (0,0), one on top of the other. Children added
			// later are drawn above earlier ones, so the read icon, when shown, hides the unread one.
			var imageGroup = new RelativeLayout { WidthRequest = 10, HeightRequest = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
			// The width and height constraints size each icon to the layout's own size, so both
			// icons follow the 10x10 box if its size changes.
			imageGroup.Children.Add(imageNaoLido, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
			imageGroup.Children.Add(imageLido, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));


			var cellWrapper = new StackLayout
			{
				Padding = 5,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					imageGroup
				}
			};


			// The star widths are relative, 0.1 : 0.6 : 0.3, which gives 10%, 60% and 30% of the
			// width left after column spacing; on 300 units that is 30, 180 and 90.
			var rowGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions ={
					new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) }
				}
			};

			// Everything goes in row 0: the icon first, then the name and subject, then the date
			// and time.
			rowGrid.Children.Add(cellWrapper, 0, 0);
			rowGrid.Children.Add(nameSubView, 1, 0);
			rowGrid.Children.Add(dataHoraView, 2, 0);

			View = rowGrid;
			View.VerticalOptions = LayoutOptions.CenterAndExpand;
		}
	}

}
