/*
 * Renders one selectable characteristic as a list cell: a checkbox image bound to EstadoImage, a
 * hidden label carrying the item's Id and a bold name label. Tapping the cell, allowed only when
 * Global.thisImovel.AcedeFicha is "1", flips the image and the state string between "0" and "1",
 * shows a grey overlay with a spinner and calls SaveCaracteristica. That method sends
 * Global.accaoImovel, the Id and the state through WebCalls. On failure it flips image and state
 * back and shows an error alert, and in both cases it then hides the overlay.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace CyroTix {
    public class CaracteristicaImovelRow : ViewCell {
        WebCalls webcalls = new WebCalls ();
        /// <summary>
        /// Value sent to the server: "1" for the active checkbox image, "0" for the plain one.
        /// </summary>
        string state;
        /// <summary>
        /// Invisible label used only to hold the bound Id, which SaveCaracteristica reads as the
        /// characteristic identifier.
        /// </summary>
        Label fakeLabel;
        Image checkbox;
        ActivityIndicator loading = new ActivityIndicator ();
        StackLayout loadingLayout;
        Boolean checkedOrNot;

        public CaracteristicaImovelRow () {

            loading.Opacity = 0.5;
            loading.VerticalOptions = LayoutOptions.CenterAndExpand;

            loadingLayout = new StackLayout () {
                VerticalOptions = LayoutOptions.FillAndExpand,
                   BackgroundColor = Color.FromRgba(200,200,200,100),
                Children = {
                    loading
                }
            };

            loading.IsRunning = false;
            // The overlay starts hidden and is only shown while a save is running.
            loadingLayout.IsVisible = false;



            fakeLabel = new Label ();
            fakeLabel.SetBinding (Label.TextProperty, "Id");
            fakeLabel.IsVisible = false;


            checkbox = new Xamarin.Forms.Image () { Source = "CheckboxPreta.png" };
            checkbox.WidthRequest = 20;
            checkbox.HeightRequest = 20;
            checkbox.VerticalOptions = LayoutOptions.Center;
            checkbox.SetBinding (Image.SourceProperty, "EstadoImage");

            string imgName = "";
            if (checkbox.Source is FileImageSource) {
                imgName = ((FileImageSource)checkbox.Source).File;
            }

            // Only the two known file names set state; any other source, such as a non-file image,
            // leaves state at its default null.
            if (imgName == "CheckboxPretaAtiva.png") {
                state = "1";
            }
            else if (imgName == "CheckboxPreta.png") {
                state = "0";
            }

            var tapGestureRecognizer = new TapGestureRecognizer ();
            tapGestureRecognizer.Tapped += (s, e) => {
                if (Global.thisImovel.AcedeFicha == "1") 
                {
                    string str = "";

                    if (checkbox.Source is FileImageSource) {
                        str = ((FileImageSource)checkbox.Source).File;
                    }

                    // The toggle happens before the save: an active box becomes plain with state
                    // "0", a plain one becomes active with state "1", and SaveCaracteristica
                    // undoes the change if the call fails.
                    if (str == "CheckboxPretaAtiva.png") {
                        checkbox.Source = "CheckboxPreta.png";
                        state = "0";
                    } else if (str == "CheckboxPreta.png") {
                        checkbox.Source = "CheckboxPretaAtiva.png";
                        state = "1";
                    }

                    // The overlay covers the row until SaveCaracteristica finishes, showing the
                    // spinner over the content.
                    loadingLayout.IsVisible = true;
                    loading.IsRunning = true;

                    SaveCaracteristica ();
                }
            };






            var stackIcon = new StackLayout {
                Children = { checkbox, fakeLabel },
                Padding = 5,
                VerticalOptions = LayoutOptions.Center
            };

            var nomeLabel = new Label {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
            };
            nomeLabel.SetBinding (Xamarin.Forms.Label.TextProperty, "Nome");

            var stackText = new StackLayout {
                Children = {
                    nomeLabel
                                },
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var mainStackLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    stackIcon,
                    stackText
                },
                Padding = 5
            };


            var mainLayout = new RelativeLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Content and overlay are both placed at the origin with the parent's width and a
            // height of 60, so the overlay sits exactly on top of the row.
            mainLayout.Children.Add (mainStackLayout,
                Constraint.Constant (0),
                Constraint.Constant (0),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Width;
                }),
                Constraint.Constant (60)
            );

            mainLayout.Children.Add (loadingLayout,
                Constraint.Constant (0),
                Constraint.Constant (0),
                Constraint.RelativeToParent ((parent) => {
                    return parent.Width;
                }),
                Constraint.Constant (60)

            );

            // The recognizer is on the whole relative layout, so a tap anywhere on the row, name
            // included, toggles the box.
            mainLayout.GestureRecognizers.Add (tapGestureRecognizer);
            View = mainLayout;
        }

        async public void RunAndLoad(string id, string accao, string rota) {
        }

        async public void SaveCaracteristica () {
            // A false result from AtualizarCaracteristica means the save failed; the same file
            // name checks as the tap handler reverse the earlier toggle.
            if (! await webcalls.AtualizarCaracteristica (Global.accaoImovel, fakeLabel.Text, state)) {
                string imgName = "";
                if (checkbox.Source is FileImageSource) {
                    imgName = ((FileImageSource)checkbox.Source).File;
                }

                if (imgName == "CheckboxPretaAtiva.png") {
                    checkbox.Source = "CheckboxPreta.png";
                    state = "0";
                }
                else if (imgName == "CheckboxPreta.png") {
                    checkbox.Source = "CheckboxPretaAtiva.png";
                    state = "1";
                }

                Application.Current.MainPage.DisplayAlert ("Erro", "Ocorreu um erro ao tentar guardar a caracteristica. Tente de novo", "Ok");
            }
            // Reached after both success and failure, so the overlay is hidden once the call
            // returns.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
