/*
 * Builds a horizontal contact row whose labels are bound to Tipo, Valor and Id of the row's
 * binding context, with an icon on the right that acts on the bound value. Tapping the icon routes
 * on the hidden Id text: "1" or "2" treat Valor as a phone number, and "4" treats it as an email
 * address. On the phone path, OnTranslate first checks that the value converts to a number.
 * PermissionsPhone then obtains the Android phone permission before OnCall dials. The email path
 * opens the email composer from the messaging plugin. The handlers read the label texts when the
 * icon is tapped, so they always act on the item that is bound at that moment.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    public class EntidadeContactoRow2 : StackLayout
    {
        Label valorLabel;
        /// <summary>
        /// Never shown; its bound text is only a key that selects the tap action.
        /// </summary>
        Label hiddenid;
        Image btn;


        public EntidadeContactoRow2(string tipo, string id,string valor)
        {
            var titulo = new Label { TextColor = Color.Silver, FontSize = 12 };
            titulo.SetBinding(Label.TextProperty, "Tipo");

            valorLabel = new Label { FontSize = 15 };
            valorLabel.SetBinding(Label.TextProperty, "Valor");

            

            hiddenid = new Label { FontSize = 15 ,IsVisible = false};
            hiddenid.SetBinding(Label.TextProperty, "Id");


            // This icon is the only tappable part of the row.
            btn = new Image { Source = "icon_call_blue.png", WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.EndAndExpand };

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) => {
                // The comparisons are on strings, so the bound Id must be exactly "1" or "2".
                if (hiddenid.Text =="1" || hiddenid.Text =="2")
                {
                    // The empty check comes first, so an empty value never reaches the translator.
                    if (!string.IsNullOrEmpty(valorLabel.Text) && OnTranslate(valorLabel.Text))
                    {
                    PermissionsPhone();
                    }
                }

                if (hiddenid.Text == "4" && valorLabel.Text != "")
                {
                    OnEmail();
                }


               
            };
            btn.GestureRecognizers.Add(tapGestureRecognizer2);
           

            var intslayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, Spacing = 5, Padding = new Thickness(15, 10) };

            intslayout.Children.Add(titulo);
            intslayout.Children.Add(valorLabel);
            intslayout.Children.Add(hiddenid);

            var intslayoutbotao = new StackLayout {   VerticalOptions = LayoutOptions.CenterAndExpand };


            intslayoutbotao.Children.Add(btn);



            // The row places the text column and the icon side by side; the text column expands
            // and pushes the icon to the end.
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            BackgroundColor = Color.White;
            Spacing = 5;
            Padding = new Thickness(15, 10);
            Children.Add(intslayout);
            Children.Add(intslayoutbotao);




        }

        bool OnTranslate(string result)
        {         
            // The value is normalised before translation: "+" becomes the "00" prefix and spaces
            // are dropped, so "+351 912 345 678" is passed as "00351912345678". The row counts as
            // dialable when the translator returns a non-blank string.
            var number = Core.PhonewordTranslator.ToNumber(result.Replace("+","00").Replace(" ", ""));
            if (!string.IsNullOrWhiteSpace(number))
            {
                return true;
            }
            return false;
        }

        async void OnCall()
        {
            // The dialer is resolved at call time, and nothing happens if none is registered. The
            // number is dialled without its spaces but keeps any "+", unlike the value checked in
            // OnTranslate.
            var dialer = DependencyService.Get<IDialer>();
            if (dialer != null && valorLabel.Text != null)
                dialer.Dial(valorLabel.Text.Replace(" ", ""));
        }

        async void OnEmail()
        {
            var emailMessenger = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
            // The bound value is the recipient, and the subject and body are fixed texts. Devices
            // that cannot send mail get an alert instead.
            if (emailMessenger.CanSendEmail)
            {
                emailMessenger.SendEmail(valorLabel.Text, "Assunto", "Mensagem");
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
            }
        }

        /// <summary>
        /// On Android, this checks the phone permission, shows an explanation when the plugin says
        /// a rationale is due, and then requests it. It dials only when the final status is
        /// Granted. Other platforms dial straight away, and any exception ends the attempt without
        /// a message.
        /// </summary>
        public async void PermissionsPhone()
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {

                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Phone);
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Phone))
                        {
                            await Application.Current.MainPage.DisplayAlert("Permissão necessario", "É preciso permissão para aceder ao seu telefone", "OK");
                        }

                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Phone });
                        // The request returns a result for each permission asked for, and the
                        // phone entry replaces the earlier status.
                        status = results[Plugin.Permissions.Abstractions.Permission.Phone];
                    }

                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        OnCall();
                    }
                    else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                    {
                        // A final status of Unknown skips this alert and ends without dialling.
                        await Application.Current.MainPage.DisplayAlert("Permissão negada", "Não é possivel continuar, tente novamente.", "OK");
                    }
                }
                else
                {
                    OnCall();
                }
            }
            catch (Exception)
            {

            }
        }



    }
}
