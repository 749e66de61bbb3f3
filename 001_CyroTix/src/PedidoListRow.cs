namespace CyroTix
{
	using Xamarin.Forms;

	/// <summary>
	/// A request row: a read marker, the client and reference type, then the date and time in the
	/// right column.
	/// </summary>
	public class PedidoListRow : ViewCell
	{
		public PedidoListRow()
		{

			var image = new Label 
			{ 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "Nome",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold
			}; 
			image.SetBinding (Label.TextProperty, "NomeCliente");

			var companyLabel = new Label 
			{ 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "RefImovel",
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			companyLabel.SetBinding (Label.TextProperty, "TipoRef");

			// WidthRequest 100 with tail truncation keeps a long date from widening the right
			// column.
			var nameLabel = new Label 
			{ 
				WidthRequest = 100, 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "Data",
				HorizontalTextAlignment = TextAlignment.End,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			nameLabel.SetBinding (Label.TextProperty, "Data");

			var designationLabel = new Label 
			{   
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text="Hora",
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			designationLabel.SetBinding (Label.TextProperty, "Hora");

			var nameSubView = new StackLayout 
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					image,
					companyLabel
				}
			};

			var nameAndPictureView = new StackLayout 
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					nameLabel,
					designationLabel
				}
			};

			var imageLido = new Image {  Source = ImageSource.FromFile("icon_lido.png"), 
				WidthRequest = 10, 
				HeightRequest = 10, 
			};
			var imageNaoLido = new Image {  Source = ImageSource.FromFile("icon_nao_lido.png"), 
				WidthRequest = 10, 
				HeightRequest = 10, 
			};
			// The read icon is shown only while Lido is true. When it is false, the unread icon
			// below it shows through.
			imageLido.SetBinding(Image.IsVisibleProperty, "Lido");     


			// The two icons share one 10x10 box. The read icon is added second, so it is drawn
			// over the unread one whenever it is visible.
			var imageGroup2 = new RelativeLayout { WidthRequest = 10, HeightRequest = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
			imageGroup2.Children.Add(imageNaoLido, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
			imageGroup2.Children.Add(imageLido, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));


			var cellWrapper = new StackLayout 
			{
				Padding = 5,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					imageGroup2
				}
			};


			// This split gives the right column more room than the message row does. On a 300-unit
			// row, 0.1/0.5/0.4 gives 30/150/120.
			var circuitView = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions ={
					new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }
				}
			};

			// Each part goes in row 0. The arguments are the column index and then the row index.
			circuitView.Children.Add(cellWrapper, 0, 0);
			circuitView.Children.Add(nameSubView, 1, 0);
			circuitView.Children.Add(nameAndPictureView, 2, 0);

			View = circuitView;
			View.VerticalOptions = LayoutOptions.CenterAndExpand;
		}
	}

}
