/*
 * Builds a list row for one contact entry that shows its bound Tipo and Valor and an action icon,
 * and acts on the bound Id. Ids "1" and "2" get a call icon. Tapping it checks that Valor
 * translates to a number, asks for phone permission on Android and then dials. Id "4" gets a
 * message icon, and tapping it opens an email addressed to Valor. The tap handler reads both
 * labels at tap time, so it always acts on the currently bound entry.
 */
using System;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace CyroTix
{
    public class EntidadeContactoRow : ViewCell
    {
        Label valorLabel{ get; set; }
        /// <summary>
        /// Invisible label that holds the bound Id as text; its value picks both the icon and what
        /// a tap does.
        /// </summary>
        Label hiddenid { get; set; }

        Image btn { get; set; }

        public EntidadeContactoRow()
        {
            var lbl = new Label()
            {
                TextColor = Color.Silver,
                FontSize = 12
            };
            lbl.SetBinding(Label.TextProperty, "Tipo");

            // Shows the contact value and is the single source read by the tap handler, OnCall
            // and OnEmail.
            valorLabel = new Label()
            {
                FontSize = 15
            };

            valorLabel.SetBinding(Label.TextProperty, "Valor");

            hiddenid = new Label()
            {
                IsVisible = false,
                FontSize = 15
            };

            hiddenid.SetBinding(Label.TextProperty, "Id");

            // The call icon is only the starting source; OnBindingContextChanged replaces it for
            // Ids "1", "2" and "4", and any other Id keeps whatever source the image last had.
            btn  = new Image {
                                Source = "icon_call_blue.png",
                                WidthRequest = 40,
                                HeightRequest = 40,
                                HorizontalOptions = LayoutOptions.EndAndExpand
                            };


            var tgr = new TapGestureRecognizer();
            // Tapping a row whose Id is not "1", "2" or "4" does nothing.
            tgr.Tapped += (s, e) =>
            {
                if (hiddenid.Text == "1" || hiddenid.Text == "2")
                {
                    // A value that cannot be translated into a number stops here, before any
                    // permission prompt appears.
                    if (!string.IsNullOrEmpty(valorLabel.Text) && OnTranslate(valorLabel.Text))
                    {
                        PermissionsPhone();
                    }
                }
                else if (hiddenid.Text == "4")
                {
                    if (valorLabel.Text != "")
                        OnEmail();
                }
            };

            btn.GestureRecognizers.Add(tgr);

            var stack = new StackLayout
            {
                Children =
                        {


                            lbl,

                          valorLabel,hiddenid
                        },

                        HorizontalOptions = LayoutOptions.FillAndExpand,

                        BackgroundColor = Color.White,

                        Spacing = 5,
                        Padding = new Thickness(15, 10),

            };

            var stack2 = new StackLayout
            {
               
                Children =
                {
                    btn
                },
                VerticalOptions = LayoutOptions.CenterAndExpand

                

            };


            // Places the text column and the icon column side by side, with the icon pushed to the
            // right edge by its EndAndExpand option.
            View = new StackLayout
            {

                Children = {
                    stack,
                    stack2,
                },

                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5,
                Padding = new Thickness(15, 10),
                BackgroundColor =  Color.White
            };

            View.VerticalOptions = LayoutOptions.FillAndExpand;

        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The base call has already passed the new context down to the child labels, so
            // hiddenid now holds the new row's Id.
            if (hiddenid.Text == "1" || hiddenid.Text == "2")
            {
                btn.Source= "icon_call_blue.png";
            }
            else if (hiddenid.Text == "4")
            {
                btn.Source = "icon_send_message_blue.png";
            }
            
        }

        /// <summary>
        /// Before translating, "+" becomes "00" and spaces are removed, so "+351 912" becomes
        /// "00351912". Any non-blank result counts as dialable, but the translated number itself is
        /// discarded.
        /// </summary>
        bool OnTranslate(string result)
        {
            if (!string.IsNullOrWhiteSpace(Core.PhonewordTranslator.ToNumber(result.Replace("+","00").Replace(" ",""))))

            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Without a registered IDialer nothing happens. The dialed text is Valor with spaces
        /// removed and the plus kept, so "+351 912" dials "+351912".
        /// </summary>
        private async void OnCall()
        {
            var dialer = DependencyService.Get<IDialer>();
            if (dialer != null)
            {
                if (valorLabel.Text != null)
                    dialer.Dial(valorLabel.Text.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Subject and body are fixed strings. If the device cannot send email, the user gets an
        /// alert instead.
        /// </summary>
        async void OnEmail()
        {
            var email = CrossMessaging.Current.EmailMessenger;
            if (email.CanSendEmail)
            {
                email.SendEmail(valorLabel.Text, "Assunto", "Mensagem");
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
            }
        }
        public async void PermissionsPhone()
        {

            try
            {
                // Only Android goes through the permission check; other platforms dial straight
                // away.
                if (Device.OS == TargetPlatform.Android)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                    if (status != PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Phone))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permissão necessario", "É preciso permissão para aceder ao seu telefone", "OK");
                        }

                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Phone });
                        // Replaces the earlier status with the user's answer, so the checks below
                        // act on what was just granted or refused.
                        status = results[Permission.Phone];
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        OnCall();
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Permissão negada", "Não é possivel continuar, tente novamente.", "OK");
                    }
                }
                else
                {
                    OnCall();
                }
            }
            catch (Exception)
            {
                // Any exception thrown while awaiting the permission calls or alerts is reported
                // as a phone access failure.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Acesso ao telefone falhou.", "Verifique que a sua aplicação de telefone está a funcionar corretamente.", "OK");
            }
        }
    }
}
