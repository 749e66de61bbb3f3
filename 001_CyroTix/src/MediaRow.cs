/*
 * Defines the list cell for a media item and the MediaImovel record it binds to. Each cell shows
 * one cached image that fills the row, with its source bound to the item's UrlIco.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CyroTix
{
	public class MediaRow : ViewCell
	{
		public MediaRow()
		{
			// Background.png shows until the binding below replaces Source with the item's UrlIco;
			// RetryCount 0 means a failed download is not retried, and loaded images stay cached
			// for 30 days.
			CachedImage imageCover = new CachedImage(){
				DownsampleToViewSize = true, //allows the network image to be aggressively downsampled
				Source = "Background.png",
				Opacity = 0.8,
				VerticalOptions = LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 100,
				IsOpaque = true,
				CacheDuration = TimeSpan.FromDays(30),
				RetryCount = 0,
				RetryDelay = 250,
				BitmapOptimizations = true,
			};

			imageCover.SetBinding (CachedImage.SourceProperty, "UrlIco");

			Image frame = new Image{
				Source = "shade_foto_imo.png",
				Aspect = Aspect.AspectFill,
				IsOpaque = true
			};


			// Only imageCover is added to this layout, stretched to the layout's full width and
			// height.
			RelativeLayout MediaLayout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			var nome = new Label{
				TextColor = Color.Black,
				Text = "",
				FontSize = Device.GetNamedSize(NamedSize.Medium, (typeof(Label))),
				FontAttributes = FontAttributes.Bold
			};

			nome.SetBinding (Label.TextProperty, "Nome");

			var stackTextContact = new StackLayout{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Spacing = 0,

				Children = { nome }
			};

			MediaLayout.Children.Add (imageCover,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent ((parent) => { return parent.Width; }),
				Constraint.RelativeToParent ((parent) => { return parent.Height; })

			);


			var backgroundLayout = new StackLayout{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 0,
				Children = { 
					MediaLayout
				}
			};

			View = backgroundLayout;
			View.HorizontalOptions = LayoutOptions.FillAndExpand;
			View.VerticalOptions = LayoutOptions.FillAndExpand;


		}
	}


	public class MediaImovel
	{
		/// <summary>
		/// Json.NET matches these parameter names to JSON property names, so the keys ur, urico,
		/// tipo, nom and id fill Url, UrlIco, Type, Nome and Id.
		/// </summary>
		[JsonConstructor]
		public MediaImovel (String ur, String urico, String tipo, String nom, String id)
		{
			Url = ur;
			UrlIco = urico;
			Type = tipo;
			Nome = nom;
			Id = id;
		}

		/// <summary>
		/// Every property other than Url is left null.
		/// </summary>
		public MediaImovel (String ur)
		{
			Url = ur;
		}

		public string Nome {
			get;
			set;
		}

		public string Type {
			get;
			set;
		}

		public string Url {
			get;
			set;
		}

		public string UrlIco {
			get;
			set;
		}

		public string Id {
			get;
			set;
		}
	}
}
