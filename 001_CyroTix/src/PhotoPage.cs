/*
 * Lets the user take a photo with the camera or pick one from the gallery, preview it, and upload
 * it for the record whose id is passed to the constructor. The constructor builds the preview,
 * three tap-driven image buttons and a loading overlay. OnAppearing opens the camera or the
 * gallery once, chosen by the type string. CameraRun and GalleryRun share the tookPic flag, the
 * button visibility and imgBytes, which the accept button hands to EnviarFoto. EnviarFoto uploads
 * through WebCalls, refreshes the record and closes the page on success, and hides the overlay in
 * every outcome.
 */
using System;
using Xamarin.Forms;
using Plugin.Media;
using System.IO;
using Plugin.Media.Abstractions;

namespace CyroTix
{
    public class PhotoPage : ContentPage
    {

        Image photoImage;
        string thisid;
        WebCalls webcalls;
        /// <summary>
        /// Bytes of the chosen image, sent by EnviarFoto. They are assigned only inside the
        /// preview's stream factories, so the field stays null until a preview has been loaded.
        /// </summary>
        byte[] imgBytes;
        Image discardButton,photoButton,acceptButton;
        StackLayout loadingLayout;
        /// <summary>
        /// True while a picked or captured image is showing; the accept and discard taps check it
        /// before acting.
        /// </summary>
        bool tookPic;
        /// <summary>
        /// Set on the first OnAppearing so the camera or gallery opens only once per page instance.
        /// </summary>
        bool entering;
        /// <summary>
        /// Holds the constructor's typeImage: "0" selects the camera and "1" the gallery.
        /// </summary>
        string typeRedirect;

        /// <summary>
        /// This first instance is replaced in the constructor before any handler can run, so the
        /// taps and OnAppearing act on the indicator placed inside loadingLayout.
        /// </summary>
        ActivityIndicator loading = new ActivityIndicator();

        public PhotoPage(string idimovel, string typeImage)
        {
            tookPic = false;
            typeRedirect = typeImage;
            thisid = idimovel;
            webcalls = new WebCalls();
            photoImage = new Image
            {
                Source = "foto_placeholder.png",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 400           
            };
            photoImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            photoImage.VerticalOptions = LayoutOptions.FillAndExpand;
            discardButton = new Image
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 20,
                BackgroundColor = Color.Transparent,
                Source = "delete.png",
            };
            // In camera mode ("0") discarding clears the preview and hides both small buttons. In
            // gallery mode it reopens the gallery instead, because the photo button is hidden
            // there.
            discardButton.GestureRecognizers.Add(new TapGestureRecognizer((obj) =>
            {
                if (tookPic)
                {
                    if (typeImage == "0")
                    {
                        photoImage.Source = "foto_placeholder.png";
                        tookPic = false;
                        discardButton.IsVisible = false;
                        acceptButton.IsVisible = false;
                    }
                    else
                    {
                        GalleryRun();
                    }
                }
            }));
            photoButton = new Image
            {
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                Source = "camera.png"
            };
            // Camera mode shows the central button and gallery mode hides it, which leaves discard
            // as the way to pick another image there. Any other value keeps the default
            // visibility.
            if (typeImage == "0")
            {
                photoButton.IsVisible = true;
            }
            else if (typeImage == "1")
            {
                photoButton.IsVisible = false;
            }
            // Hides accept and discard and clears tookPic before a new capture starts, so
            // accepting while the picker is open shows the error alert instead of uploading.
            photoButton.GestureRecognizers.Add(new TapGestureRecognizer((obj) =>
            {
                discardButton.IsVisible = false;
                acceptButton.IsVisible = false;
                tookPic = false;
                if (typeImage == "0")
                {
                    
                    CameraRun();
                }
                else if (typeImage == "1")
                {
                    
                    GalleryRun();
                }
            }));
            acceptButton = new Image
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 20,
                BackgroundColor = Color.Transparent,
                Source = "save.png"
            };
            // Accepting shows the overlay and starts the upload. Without a current image it only
            // shows an error alert.
            acceptButton.GestureRecognizers.Add(new TapGestureRecognizer((obj) =>
            {
                if (tookPic)
                {
                    loading.IsRunning = true;
                    loadingLayout.IsVisible = true;
                    EnviarFoto();
                    // NOTE: visible false happens in enviarfoto callback 
                }
                else
                {
                    DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroFotoAlerta, "OK");
                }
            }));

            // Three equal star columns give discard, camera and accept one third of the row width
            // each.
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(40, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };
            grid.Children.Add(discardButton, 0, 0);
            grid.Children.Add(photoButton, 1, 0);
            grid.Children.Add(acceptButton, 2, 0);

            var stack = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    photoImage,
                    new StackLayout
                    {
                        Padding=0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                             grid
                        }
                    }
                }
            };

            // Full-page overlay that holds the spinner. Its colour has alpha 0, so the overlay
            // stays transparent while it is visible.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor =  Color.FromRgba(100, 100, 100, 0)
            };
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);
            var root = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The stack and then the overlay are both placed at the origin and sized to the
            // parent; the overlay is added second, so it lies on top.
            root.Children.Add(stack,
    Constraint.Constant(0),
    Constraint.Constant(0),
    Constraint.RelativeToParent((parent) => { return parent.Width; }),
    Constraint.RelativeToParent((parent) => { return parent.Height; })
   );
            root.Children.Add(loadingLayout,
Constraint.Constant(0),
Constraint.Constant(0),
Constraint.RelativeToParent((parent) => { return parent.Width; }),
Constraint.RelativeToParent((parent) => { return parent.Height; })
);

            Content = root;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resets the overlay on every appearance, including the first, so the page always
            // reappears with the spinner stopped and hidden.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
            if (!entering)
            {
                entering = true;
                if (typeRedirect == "0")
                {
                    CameraRun();
                }
                else if (typeRedirect == "1")
                {
                    GalleryRun();
                }

            }
        }
        async void GalleryRun()
        {
            try
            {
                // The plugin is initialized before its support flags are read.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    DisplayAlert("Erro", "Galeria indisponível.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { RotateImage = true });

                // Cancelling the gallery closes this page when the navigation stack has entries.
                // Cancelling the camera in CameraRun leaves the page open instead.
                if (file == null)
                {
                    if (Navigation.NavigationStack.Count > 0)
                        await Navigation.PopAsync();
                    return;
                }
                tookPic = true;
                discardButton.IsVisible = true;
                acceptButton.IsVisible = true;
                // The factory opens one stream from the file for display and copies a second
                // stream into imgBytes. imgBytes is therefore set when the Image requests the
                // stream, not when the picker returns.
                photoImage.Source = ImageSource.FromStream(() =>
                {
                    var stream = file.GetStream();
                    using (var ms = new MemoryStream())
                    {
                        using (var copia = file.GetStream())
                            copia.CopyTo(ms);
                        file.Dispose();
                        imgBytes = ms.ToArray();
                    }
                    file.Dispose();
                    return stream;
                });
            }
            catch(Exception e)
            {

            }
        }
        async void CameraRun()
        {
            try
            {
                await CrossMedia.Current.Initialize();
                // The camera must be present and capture must be supported; otherwise an alert is
                // shown and the page state does not change.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroFotoAlerta, "OK");
                    return;
                }
                // The photo is stored under the given directory and file name and rotated to match
                // its orientation data.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Sample",
                    Name = "test.jpg",
                    RotateImage = true
                });

                // A cancelled capture returns with tookPic false and both small buttons hidden,
                // because the photo button cleared them before capture; on the first automatic
                // launch they already start hidden.
                if (file == null)
                    return;
                tookPic = true;
                discardButton.IsVisible = true;
                acceptButton.IsVisible = true;
                // Same factory as in GalleryRun: one stream feeds the preview, and a copy of a
                // second stream fills imgBytes when the image loads.
                photoImage.Source = ImageSource.FromStream(() =>
                {
                    var stream = file.GetStream();
                    using (var ms = new MemoryStream())
                    {
                        using (var copia = file.GetStream())
                            copia.CopyTo(ms);
                        file.Dispose();
                        imgBytes = ms.ToArray();
                    }
                    file.Dispose();
                    return stream;
                });
            }
            catch(Exception e)
            {

            }
        }
        /// <summary>
        /// Uploads imgBytes for thisid. The boolean from setImg decides between refreshing the
        /// record and closing the page, or showing the save-error alert.
        /// </summary>
        public async void EnviarFoto()
        {
            try
            {
                if (await webcalls.setImg(imgBytes, thisid))
                {
                    // Refreshes the property details before the page closes, so the previous
                    // screen reflects the new photo; the property keeps its edit access.
                    await webcalls.GetImovelProspeccaoDetalhe(thisid,Global.thisImovel.AcedeFicha);
                    Navigation.PopAsync(true);
                }
                else
                {
                    await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroGravarFotoAlerta, "Ok");
                }
                // The overlay is hidden on both success and failure; the catch below hides it
                // when an exception is thrown.
                loading.IsRunning = false;
                loadingLayout.IsVisible = false;
            }
            catch(Exception e)
            {
                // The overlay is hidden before the alert so it does not stay over the page while
                // the message is shown.
                loading.IsRunning = false;
                loadingLayout.IsVisible = false;
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroGravarFotoAlerta, "Ok");
            }

        }
    }
}
