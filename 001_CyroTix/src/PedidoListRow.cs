/*
 * Builds a list row template for a request: a read/unread icon, the client name over its reference
 * type, and the date over the time, placed in a three-column grid. The labels and the read icon
 * are bound by property name, so the data item is expected to expose NomeCliente, TipoRef, Data,
 * Hora and a boolean Lido. Its layout follows the message row, except for the column split and the
 * date block's alignment.
 */
namespace CyroTix
{
	using Xamarin.Forms;

	public class PedidoListRow : ViewCell
	{
		public PedidoListRow()
		{

			var nomeLabel = new Label 
			{ 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "Nome",
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold
			}; 
			nomeLabel.SetBinding (Label.TextProperty, "NomeCliente");

			var tipoRefLabel = new Label 
			{ 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "RefImovel",
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			tipoRefLabel.SetBinding (Label.TextProperty, "TipoRef");

			var dataLabel = new Label 
			{ 
				WidthRequest = 100, 
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text = "Data",
				HorizontalTextAlignment = TextAlignment.End,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			dataLabel.SetBinding (Label.TextProperty, "Data");

			var horaLabel = new Label 
			{   
				LineBreakMode = LineBreakMode.TailTruncation ,
				Text="Hora",
				HorizontalTextAlignment = TextAlignment.End,
				TextColor = Global.JALVIROSilverColor,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				VerticalTextAlignment = TextAlignment.Center
			}; 
			horaLabel.SetBinding (Label.TextProperty, "Hora");

			var nameSubView = new StackLayout 
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					nomeLabel,
					tipoRefLabel
				}
			};

			// EndAndExpand takes up the spare width in its column but keeps the date and time
			// block against the column's right edge.
			var dataHoraView = new StackLayout 
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 5,
				Spacing = 10,
				Children =
				{
					dataLabel,
					horaLabel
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
			// Only the read icon is bound; the unread icon stays visible beneath it.
			imageLido.SetBinding(Image.IsVisibleProperty, "Lido");     


			// Both icons are placed at (0,0) and sized to the whole 10x10 layout, and the read
			// icon is added second, so it is drawn on top and hides the unread one whenever Lido
			// is true.
			var imageGroup = new RelativeLayout { WidthRequest = 10, HeightRequest = 10, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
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


			// Star widths of 0.1 : 0.5 : 0.4 split the width left after spacing into 10%, 50% and
			// 40%; on 300 units that is 30, 150 and 120, so the date block gets more room than it
			// does in the message row.
			var rowGrid = new Grid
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

			rowGrid.Children.Add(cellWrapper, 0, 0);
			rowGrid.Children.Add(nameSubView, 1, 0);
			rowGrid.Children.Add(dataHoraView, 2, 0);

			// Setting this after assigning View applies it to the grid itself, which centres the
			// grid in the cell.
			View = rowGrid;
			View.VerticalOptions = LayoutOptions.CenterAndExpand;
		}
	}

}
