/*
 * Shows the photos and videos in Global.thisImovel.imagens as a wrap of thumbnails, and opens a
 * full-screen image or a video player over them when one is tapped. The constructor builds every
 * view and stacks them in one RelativeLayout, with the loading overlay visible and its spinner
 * running. OnAppearing attaches the playback-finished handler and calls GetMedia, which checks the
 * login, rebuilds the thumbnails and then hides the overlay. OnDisappearing stops playback and
 * detaches the handler. The camera and bibliotecaButton row is shown only when the page is opened
 * with isProspecao true.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using System.Collections.Generic;
using Plugin.MediaManager.Forms;


namespace CyroTix
{
    public class MediaImovelProspeccaoPage : ContentPage
	{
		/// <summary>
		/// Holds one tappable thumbnail per media item and is cleared before each refill, so
		/// showing the page again does not duplicate thumbnails.
		/// </summary>
		private MediaWrapLayout mediawrap;
		private WebCalls webcalls;

		private StackLayout loadingLayout;
		private ActivityIndicator loading = new ActivityIndicator();
		List<string> source;

        ListView listView;

		Grid mediagrid;
		SearchBar searchBar;
		string idimovel;

		PinchToZoomContainer bigImageContainer;
		CachedImage bigImage;

        VideoView videoplayer;
        List<MediaImovel> todoMedia = new List<MediaImovel>();
        ImageGallery sidescroller;
        Image cameraButton;
        Image backButton;
        Image bibliotecaButton;
        bool thisisLoaded = false;
        bool thisisProsp = false;
        Xamarin.Forms.StackLayout videoLayout;
        /// <summary>
        /// The handler is kept in a field so that += and -= use the same delegate instance;
        /// removing a newly written lambda would not match and would leave the old handler
        /// attached.
        /// </summary>
        EventHandler<Plugin.MediaManager.Abstractions.EventArguments.MediaFinishedEventArgs> mediaFinished;
		/// <summary>
		/// id is passed on to every PhotoPage opened from here, and isProspecao decides whether the
		/// button row is shown.
		/// </summary>
		public MediaImovelProspeccaoPage(string id, bool isProspecao)
        {
            Title = AppResources.Multimedia;
            thisisLoaded = false;
            thisisProsp = isProspecao;
            webcalls = new WebCalls();

            idimovel = id;

            Global.ResetFields();

            BackgroundColor = Color.White;
			// Sets an empty back-button title, so pages pushed on top of this one show no text
			// next to their back arrow.
			Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");

			source = new List<string>();


            bigImage = new CachedImage { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            bigImageContainer = new PinchToZoomContainer
            {
                Content = bigImage
            };


			ScrollView bigbigimage = new ScrollView();

            // InputTransparent lets taps fall through to videoLayout, whose panelTap closes the
            // player and stops playback.
            videoplayer = new VideoView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 150,
                InputTransparent = true,
                AspectMode = Plugin.MediaManager.Abstractions.Enums.VideoAspectMode.AspectFit
            };

            videoLayout = new Xamarin.Forms.StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Children = {videoplayer}
            };

            videoLayout.IsVisible = false;

            // The handler is attached to the shared media manager while the page is shown and
            // detached when it disappears, so the manager does not keep old pages alive.
            mediaFinished = (object sender, Plugin.MediaManager.Abstractions.EventArguments.MediaFinishedEventArgs e) => {
                // When playback reaches its end, only the video panel is hidden; the dimmed
                // loadingLayout behind it keeps its current visibility.
                videoLayout.IsVisible = false;
            };

            sidescroller = new ImageGallery
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 80
            };

            listView = new ListView {
                RowHeight = 220, 
				SeparatorColor = Color.Silver,
				ItemTemplate = new DataTemplate(() =>
                            {
                                return new MediaRow();
                            }),
               
                VerticalOptions = LayoutOptions.FillAndExpand
            };

			// Uses the same foto/video dispatch as the thumbnail taps in GetMedia: Nome "foto"
			// opens bigImage, "video" loads and plays the clip, and any other value opens nothing
			// but the backdrop.
			listView.ItemTapped += (object sender, ItemTappedEventArgs e) => 
            {
                MediaImovel p = e.Item as MediaImovel;
                if(p.Nome == "foto")
	                {
		                bigImage.Source = p.Url;
		                bigImage.IsVisible = true;
	                }
	                else if(p.Nome == "video"){

                        videoplayer.Source = p.Url;
		                Plugin.MediaManager.CrossMediaManager.Current.PlaybackController.Play();
		                videoLayout.IsVisible = true;
	                }
	                // loadingLayout serves here as a dimmed backdrop under the opened image or
	                // video, not as a loading sign; the spinner may already be stopped at this
	                // point.
	                loadingLayout.IsVisible = true;
            };



			backButton = new Image{ 
				HorizontalOptions = LayoutOptions.StartAndExpand, 
				HeightRequest = 20, 
				BackgroundColor = Color.Transparent, 
				Source = "foto_back.png"
			};

			backButton.GestureRecognizers.Add(new TapGestureRecognizer((View obj) => 
			{
				Navigation.PopAsync();
			}));

			cameraButton = new Image{
				HeightRequest = 60, 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				BackgroundColor = Color.Transparent, 
				Source = "camera.png"
			};

			cameraButton.GestureRecognizers.Add(new TapGestureRecognizer((View obj) => 
			{
				// The camera button passes "0" to PhotoPage and bibliotecaButton passes "1"; both
				// pass the same property id.
				Navigation.PushAsync(new PhotoPage(idimovel, "0"));
			}));

			bibliotecaButton = new Image{ 
				HorizontalOptions = LayoutOptions.EndAndExpand, 
				HeightRequest = 20, 
				BackgroundColor = Color.Transparent, 
				Source = "biblioteca.png"
			};

			bibliotecaButton.GestureRecognizers.Add(new TapGestureRecognizer((View obj) => 
			{
				Navigation.PushAsync(new PhotoPage(idimovel, "1"));
			}));

			// Three equal star columns give each button one third of the width after the padding
			// of 40 left and right and 10 top and bottom.
			Grid buttonMenu = new Grid
			{
				VerticalOptions=LayoutOptions.EndAndExpand,
				Padding = new Thickness(40, 10),
				HorizontalOptions=LayoutOptions.FillAndExpand,
				ColumnDefinitions = 
                {
                    new ColumnDefinition() {Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width=new GridLength(1, GridUnitType.Star)}
				}
			};

			buttonMenu.Children.Add(backButton, 0, 0);
			buttonMenu.Children.Add(cameraButton, 1, 0);
			buttonMenu.Children.Add(bibliotecaButton, 2, 0);

			// Placed inside a ScrollView, so a long list of thumbnails scrolls above the button
			// row instead of pushing it off the screen.
			mediawrap = new MediaWrapLayout
			{
				VerticalOptions=LayoutOptions.FillAndExpand
			};

			ScrollView mediaScroll = new ScrollView()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 20, 0, 20),
				Content = mediawrap
			};

			StackLayout layout = new StackLayout
			{
				Spacing=0,
				Padding=0,
				VerticalOptions=LayoutOptions.FillAndExpand,
				Children =
				{
					mediaScroll,
					buttonMenu
				}
			};

			// A semi-transparent layer that covers the whole page, used as the loading screen and
			// as the backdrop behind an opened image or video.
			loadingLayout = new StackLayout{
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				BackgroundColor=Color.FromRgba(50,50,50,0.8)
			};

			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			loadingLayout.Children.Add(loading);

            // Without isProspecao the page can only show media; the back, camera and
            // bibliotecaButton controls stay hidden.
            if (thisisProsp == true)
            {
                buttonMenu.IsVisible = true;
            }else
            {
                buttonMenu.IsVisible = false;
            }

            bigImage.IsVisible = false;

            TapGestureRecognizer photoTap = new TapGestureRecognizer();
            // Tapping the enlarged image closes it together with its backdrop, and clearing Source
            // keeps the last picture from flashing when the next one opens.
            photoTap.Tapped += (s, e) => { bigImage.IsVisible = false; loadingLayout.IsVisible = false; bigImage.Source = null; };
    		bigImage.GestureRecognizers.Add(photoTap);

            videoLayout.IsVisible = false;
    		TapGestureRecognizer panelTap = new TapGestureRecognizer();
            // Tapping the video panel hides it and its backdrop and stops playback, so the audio
            // does not keep playing.
            panelTap.Tapped += (s, e) => { videoLayout.IsVisible = false; loadingLayout.IsVisible = false; Plugin.MediaManager.CrossMediaManager.Current.PlaybackController.Stop();};
    		videoLayout.GestureRecognizers.Add(panelTap);

            // All four children sit at (0,0) at the full size of the parent, and later children
            // draw on top, so the order is page, loading overlay, big image, video panel.
            Content = new RelativeLayout
			{
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				Children =
				{
					{
						layout,
						Constraint.Constant(0),
                        Constraint.Constant(0),
						Constraint.RelativeToParent((parent) => {
                                return parent.Width;
                            }),
                        Constraint.RelativeToParent((parent) => {
                                return parent.Height;
                            })
					},
					{
						loadingLayout,
						Constraint.Constant(0),
                        Constraint.Constant(0),
						Constraint.RelativeToParent((parent) => {
                                return parent.Width;
                            }),
                        Constraint.RelativeToParent((parent) => {
                                return parent.Height;
                            })
					},
				{
						bigImage,
						Constraint.Constant(0),
                        Constraint.Constant(0),
						Constraint.RelativeToParent((parent) => {
                                return parent.Width;
                            }),
                        Constraint.RelativeToParent((parent) => {
                                return parent.Height;
                            })
					},
                    {
                        videoLayout,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) => {
                                return parent.Width;
                            }),
                        Constraint.RelativeToParent((parent) => {
                                return parent.Height;
                            })
                    }
				}
			};

            // Starts in the loading state, which lasts until GetMedia finishes, and stops any
            // playback left running in the shared media manager.
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            Plugin.MediaManager.CrossMediaManager.Current.PlaybackController.Stop();
		}

        /// <summary>
        /// Runs each time the page becomes visible, including the return from a PhotoPage, so the
        /// thumbnails are rebuilt from the current Global.thisImovel.imagens.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Plugin.MediaManager.CrossMediaManager.Current.MediaFinished += mediaFinished;
            GetMedia();
        }

        /// <summary>
        /// Undoes what OnAppearing and the taps set up: it hides any backdrop, clears the list
        /// selection, stops playback and removes the finished handler.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
			loadingLayout.IsVisible = false;
            if(listView.ItemsSource != null)
                listView.SelectedItem = null;
            Plugin.MediaManager.CrossMediaManager.Current.PlaybackController.Stop();
            Plugin.MediaManager.CrossMediaManager.Current.MediaFinished -= mediaFinished;
        }

        /// <summary>
        /// Awaits Global.CheckLogged, and only when that returns true does it replace the list
        /// source and rebuild the thumbnails. In both cases it stops the spinner and hides the
        /// overlay at the end.
        /// </summary>
        public async void GetMedia() 
        {
            var hasLogged = await Global.CheckLogged();

            if (hasLogged)
            {
                mediawrap.Children.Clear();
                listView.ItemsSource = Global.thisImovel.imagens;
                listView.ItemTemplate = new DataTemplate(() =>
{
    return new MediaRow();
});
                thisisLoaded = true;
				// Since C# 5, the foreach variable is a new variable in each pass, so each tap
				// closure below opens its own item and not the last item in the list.
				foreach(var photo in Global.thisImovel.imagens)
				{
                    Image img = new Image
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Source = ImageSource.FromUri(new Uri(photo.UrlIco))
                    };

                    img.GestureRecognizers.Add(new TapGestureRecognizer(obj => {

                        if (photo.Nome == "foto")
                        {
                            bigImage.Source = photo.Url;
                            bigImage.IsVisible = true;
                        }
                        else if (photo.Nome == "video")
                        {

                            videoplayer.Source = photo.Url;
                            Plugin.MediaManager.CrossMediaManager.Current.PlaybackController.Play();
                            videoLayout.IsVisible = true;
                        }
                        // Shows the backdrop for every tapped thumbnail, even when Nome is neither
                        // "foto" nor "video"; a tap on the backdrop alone does nothing, because
                        // only bigImage and videoLayout have tap handlers.
                        loadingLayout.IsVisible = true;

                    }));
                    mediawrap.Children.Add(img);
				}
            }
            // Runs whether or not the login check passed, so the overlay never stays up after a
            // failed check.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        } 
	}

}
