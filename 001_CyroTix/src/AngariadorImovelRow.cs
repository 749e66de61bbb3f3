/*
 * Builds a list row that shows a bound person's photo and name, with call and email buttons. The
 * cell reads Foto, Nome, Telef, Email, CanCall and CanEmail from its binding context. Telef and
 * Email are held in invisible labels, so the tap handlers read the bound values from those labels.
 * A call tap checks the number with OnTranslate, then goes through PermissionsPhone to OnCall. An
 * email tap goes straight to OnEmail.
 */
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using Xamarin.Forms;
using CyroTix.Core;

namespace CyroTix
{
    public class AngariadorImovelRow : ViewCell
    {
        /// <summary>
        /// Invisible label bound to Telef; the call tap handler, OnTranslate and OnCall read the
        /// phone number from it.
        /// </summary>
        Label hiddentelef;
        /// <summary>
        /// Invisible label bound to Email; OnEmail uses its text as the recipient.
        /// </summary>
        Label hiddenemail;
        public AngariadorImovelRow()
        {
            
            // A 50x50 box that stacks a placeholder image under the cached photo. Both are
            // stretched to the box size.
            RelativeLayout relstack = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50
            };

            Image imgnoimage = new Image
            {
                BackgroundColor = Color.Transparent,
                Source = "",
                WidthRequest = 50,
                HeightRequest = 50
            };

            var imgFoto = new FFImageLoading.Forms.CachedImage
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 50,
                HeightRequest = 50,
                Aspect = Aspect.AspectFill
            };
            // The cached photo is bound to Foto. It is added to the box after the placeholder, so
            // it is drawn on top of it.
            imgFoto.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Foto");

            relstack.Children.Add(imgnoimage,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; }));

            relstack.Children.Add(imgFoto,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; }));
           
            Label namelabel = new Label
            {
                TextColor = Color.Black,
                Text = "Nome",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            namelabel.SetBinding(Label.TextProperty, "Nome");
            
            // Not visible to the user. Holds the phone number. 
            hiddentelef = new Label();
            hiddentelef.SetBinding(Label.TextProperty, "Telef");
            hiddentelef.IsVisible = false;

            hiddenemail = new Label();
            hiddenemail.SetBinding(Label.TextProperty, "Email");
            hiddenemail.IsVisible = false;

            RelativeLayout rellayout1 = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40
            };

            RelativeLayout rellayout2 = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40
            };

            // The blue call icon is the only tappable call image. Its visibility follows CanCall,
            // so when CanCall is false only the grey icon under it shows, and taps do nothing.
            Image imagecallblue = new Image { HorizontalOptions = LayoutOptions.EndAndExpand, WidthRequest = 40, Source = "icon_call_blue.png" };

            TapGestureRecognizer TapGestureRecognizertel = new TapGestureRecognizer();
            TapGestureRecognizertel.Tapped += (s, e) =>
            {
                // A call needs non-empty bound text that OnTranslate accepts. Only then does the
                // permission flow, and then the dial, begin.
                if (hiddentelef.Text != "" && OnTranslate(hiddentelef.Text))
                {
                    PermissionsPhone();
                }
            };

            imagecallblue.GestureRecognizers.Add(TapGestureRecognizertel);
            imagecallblue.SetBinding(Image.IsVisibleProperty, "CanCall");

            Image imagecall = new Image { HorizontalOptions = LayoutOptions.EndAndExpand, WidthRequest = 40, Source = "icon_call.png" };

            // The grey icon goes in first and the blue one second, so the blue icon covers the
            // grey one while it is visible.
            rellayout1.Children.Add(imagecall,
           Constraint.Constant(0),
           Constraint.Constant(0),
           Constraint.RelativeToParent((parent) => { return parent.Width; }),
           Constraint.RelativeToParent((parent) => { return parent.Height; }));

            rellayout1.Children.Add(imagecallblue,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; }));


            // The blue email icon works the same way as the call icon: it is tappable and its
            // visibility follows CanEmail, over a grey icon that has no tap handler.
            Image imagemail = new Image { HorizontalOptions = LayoutOptions.End, WidthRequest = 40, Source = "icon_send_message_blue.png" };

            TapGestureRecognizer TapGestureRecognizeremail = new TapGestureRecognizer();
            TapGestureRecognizeremail.Tapped += (s, e) =>
            {
                if (hiddenemail.Text != "")
                {
                    OnEmail();
                }
            };

            imagemail.GestureRecognizers.Add(TapGestureRecognizeremail);
            imagemail.SetBinding(Image.IsVisibleProperty, "CanEmail");


            Image imagemailh = new Image { HorizontalOptions = LayoutOptions.End, WidthRequest = 40, Source = "icon_send_message.png" };

            // Same stacking order as the call icons: grey first, blue on top.
            rellayout2.Children.Add(imagemailh,
           Constraint.Constant(0),
           Constraint.Constant(0),
           Constraint.RelativeToParent((parent) => { return parent.Width; }),
           Constraint.RelativeToParent((parent) => { return parent.Height; }));

            rellayout2.Children.Add(imagemail,
           Constraint.Constant(0),
           Constraint.Constant(0),
           Constraint.RelativeToParent((parent) => { return parent.Width; }),
           Constraint.RelativeToParent((parent) => { return parent.Height; }));

            StackLayout slayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Spacing = 15,
                Padding = 10
            };


            // The hidden labels are added first. Since they are invisible they take no space, and
            // the visible order is photo, name, call, email.
            slayout.Children.Add(hiddentelef);
            slayout.Children.Add(hiddenemail);
            slayout.Children.Add(relstack);
            slayout.Children.Add(namelabel);
            slayout.Children.Add(rellayout1);
            slayout.Children.Add(rellayout2);


            // Makes this horizontal stack the cell's content.
            View = slayout;
            View.VerticalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// Checks whether the text can be turned into a number. A leading "+" becomes "00" and
        /// spaces are removed, so "+351 912" is passed to PhonewordTranslator.ToNumber as
        /// "00351912". Any non-blank result counts as valid. The converted number is used only for
        /// this check and is never dialled.
        /// </summary>
        private bool OnTranslate(string result)
        {
            var number = PhonewordTranslator.ToNumber(result.Replace("+", "00").Replace(" ", ""));

            if (!string.IsNullOrWhiteSpace(number))
            {
                return true;
            }

            return false;
        }

        private async void OnCall()
        {
            // Gets the platform dialer from DependencyService. Nothing happens if no IDialer is
            // registered or the phone text is null. The text is dialled with only its spaces
            // removed, so "+351 912" is dialled as "+351912".
            var dialer = DependencyService.Get<IDialer>();
            if (dialer != null && hiddentelef.Text != null)
                dialer.Dial(hiddentelef.Text.Replace(" ", ""));
        }

        private async void OnEmail()
        {
            // If the platform email messenger can send, it sends a message with a fixed subject
            // and body to the bound email address. Otherwise an alert asks the user to check their
            // email app.
            var emailMessenger = CrossMessaging.Current.EmailMessenger;
            if (emailMessenger.CanSendEmail)
                emailMessenger.SendEmail(hiddenemail.Text, "Assunto", "Mensagem");
            else
                Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
        }

        /// <summary>
        /// On Android, checks and if needed requests phone permission before calling; other
        /// platforms call directly. Any exception ends in an alert, so a failure produces no call
        /// but a message.
        /// </summary>
        public async void PermissionsPhone()
        {
            // The try also covers OnCall on the non-Android branch, so an exception raised there
            // before OnCall first awaits ends in the alert below.
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);
                    if (status != PermissionStatus.Granted)
                    {
                        // The rationale alert is awaited before the request, so the user dismisses
                        // it before the system permission prompt appears.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Phone))
                        {
                            await Application.Current.MainPage.DisplayAlert("Permissão necessario", "É preciso permissão para aceder ao seu telefone", "OK");
                        }

                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Phone });
                        // The status from the request replaces the checked status, so the checks
                        // below use the user's answer.
                        status = results[Permission.Phone];
                    }

                    // Granted leads to dialling. A status of Unknown ends quietly. Any other
                    // status, such as Denied, shows the denial alert.
                    if (status == PermissionStatus.Granted)
                    {
                        OnCall();
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await Application.Current.MainPage.DisplayAlert("Permissão negada", "Não é possivel continuar, tente novamente.", "OK");
                    }
                }
                else
                {
                    OnCall();
                }
            }
            catch (Exception ex)
            {
                // Every exception shows the same alert, and no call is made.
                await Application.Current.MainPage.DisplayAlert("Acesso ao telefone falhou.", "Verifique que a sua aplicação de telefone está a funcionar corretamente.", "OK");
            }
        }
    }


}
