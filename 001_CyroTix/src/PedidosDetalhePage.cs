/*
 * Shows a read-only detail screen for one Pedido: a photo header with price, title, reference and
 * location, then caption/value rows for origin, phone, email and message inside a ScrollView. The
 * constructor copies the pedido's fields into labels and attaches tap gestures to two icon images.
 * A phone tap checks the label text with OnTranslate, then runs PermissionsPhone, which on Android
 * checks and requests the phone permission before OnCall hands the number to the platform IDialer.
 * An email tap opens the Plugin.Messaging composer through OnEmail, or shows an alert when no
 * email can be sent.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace CyroTix
{
    public class PedidosDetalhePage : ContentPage
    {
        GlobalSideMenuLayout _layout;

        /// <summary>
        /// Set once in the constructor; the tap handlers read telefLabel.Text and emailLabel.Text
        /// when tapped, so what gets dialed or emailed is the label text, not a value re-read from
        /// the Pedido.
        /// </summary>
        readonly Label nomeLabel;
        readonly Label telefLabel;
        readonly Label emailLabel;
        readonly Label msgLabel;
        readonly Label assuntoLabel;
        readonly Label dataLabel;
        readonly Label tipoLabel;
        readonly Label referLabel;
        readonly Label origemLabel;
        readonly Label descricaoLabel;
        Pedido thisPedido;
        /// <summary>
        /// Plain images act as buttons through the TapGestureRecognizers added below; they are
        /// hidden after the layout is built when their contact field is blank.
        /// </summary>
        Image telefButton;
        Image emailButton;

        public PedidosDetalhePage(Pedido pedido)
        {
            thisPedido = pedido;

            Title = pedido.Tipo;
            BackgroundColor = Color.White;

            // AspectFill crops the photo to fill the whole header box instead of letterboxing it,
            // and 0.8 opacity lets the white page background lighten it slightly.
            var imovelFoto = new Image
            {
                Source = pedido.ImovelFoto,
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                Opacity = 0.8
            };

            var shade = new Image
            {
                Source = "shade_foto_imo.png",
                Aspect = Aspect.AspectFill,
                IsOpaque = true
            };

            // The fixed 250 height sets the header's size; both children added below take their
            // width and height from this container.
            var nestedContainer = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 250
            };

            var imovelTitulo = new Label
            {
                Text = pedido.ImovelTitulo,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            var imovelLocal = new Label
            {
                TextColor = Global.JALVIROSilverColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = pedido.ImovelLocalizacao,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var preco = new Label
            {
                TextColor = Color.White,
                Text = pedido.Preco,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold
            };

            // A fixed 100 width with end alignment keeps the reference in a right-hand column next
            // to the title in the horizontal title row.
            referLabel = new Label
            {
                WidthRequest = 100,
                TextColor = Color.Silver,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = pedido.RefImovel,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };

            var precoLayout = new StackLayout
            {
                Padding = 10,
                BackgroundColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10,
                Children =
                {
                    preco
                }
            };

            var title = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 5),
                Spacing = 10,
                Children =
                {
                    imovelTitulo,
                    referLabel
                }
            };

            // Photo and price box get the same constraints: origin 0,0 and the parent's full width
            // and height, recomputed when the container resizes. The price box is added second, so
            // it is drawn above the photo.
            nestedContainer.Children.Add(imovelFoto,
                                                Constraint.Constant(0),
                                                Constraint.Constant(0),
                                                Constraint.RelativeToParent((RelativeLayout parent) =>
                                                {
                                                    return parent.Width;
                                                }),
                                                Constraint.RelativeToParent((RelativeLayout parent) =>
                                                {
                                                    return parent.Height;
                                                })
                                               );
            nestedContainer.Children.Add(precoLayout,
                                                Constraint.Constant(0),
                                                Constraint.Constant(0),
                                                Constraint.RelativeToParent((RelativeLayout parent) =>
                                                {
                                                    return parent.Width;
                                                }),
                                                Constraint.RelativeToParent((RelativeLayout parent) =>
                                                {
                                                    return parent.Height;
                                                })
                                               );

            // Groups the photo container, the title row and the location line into one white block
            // that sits as a single child of the form.
            var headerStackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 10,
                Spacing = 5,
                Children =
                {
                    nestedContainer,
                    title,
                    imovelLocal
                }
            };
            nomeLabel = new Label
            {
                Text = pedido.NomeCliente,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            origemLabel = new Label
            {
                Text = pedido.Origem,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            telefLabel = new Label
            {
                Text = pedido.NomeTelef,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Global.JALVIROBlueColor
            };
            emailLabel = new Label
            {
                Text = pedido.NomeEmail,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            msgLabel = new Label
            {
                Text = pedido.Mensagem,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.Fill,
            };
            // String concatenation treats a null part as empty, so a missing Data with Hora "x"
            // gives " x" rather than throwing.
            dataLabel = new Label
            {
                Text = pedido.Data + " " + pedido.Hora,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Global.JALVIROSilverColor
            };
            tipoLabel = new Label
            {
                Text = pedido.Tipo,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };

            telefButton = new Image
            {
                Source = "icon_call_blue.png",
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            emailButton = new Image
            {
                Source = "icon_send_message_blue.png",
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            // Dialing goes ahead only when the label text differs from "" and OnTranslate finds
            // digits in it; otherwise the tap does nothing.
            var telefTap = new TapGestureRecognizer();
            telefTap.Tapped += (s, e) =>
            {
                if (telefLabel.Text != "" && OnTranslate(telefLabel.Text))
                {
                    PermissionsPhone(telefLabel.Text);
                }
            };
            telefButton.GestureRecognizers.Add(telefTap);

            // A non-empty email label opens the composer with that address as recipient; an empty
            // label makes the tap a no-op.
            var emailTap = new TapGestureRecognizer();
            emailTap.Tapped += (s, e) =>
            {
                if (emailLabel.Text != "")
                {
                    OnEmail(emailLabel.Text);
                }
            };
            emailButton.GestureRecognizers.Add(emailTap);

            // Name and date come first, above the photo header; each CreateRow block is separated
            // by a MyLineSeparator, and the phone and email rows pair the value label with its
            // action icon.
            var areaFormulario = new StackLayout
            {
                Spacing = 8,
                Padding = 10,
                Children =
                {
                    nomeLabel,
                    dataLabel,
                    headerStackLayout,
                    new MyLineSeparator(),
                    CreateRow(AppResources.Origem, new StackLayout{ Orientation = StackOrientation.Horizontal , Children = { origemLabel} }),
                    new MyLineSeparator(),
                    CreateRow(AppResources.PessoalTelefone, new StackLayout{ Orientation = StackOrientation.Horizontal , Children = { telefLabel, telefButton } }),
                    new MyLineSeparator(),
                    CreateRow(AppResources.PessoalEmail, new StackLayout{ Orientation = StackOrientation.Horizontal , Children = { emailLabel, emailButton } }),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Mensagem, msgLabel),
                }
            };

            // Null, empty or whitespace-only contact fields hide their icon, so no action is
            // offered for an absent phone or email.
            if (string.IsNullOrWhiteSpace(telefLabel.Text))
            {
                telefButton.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(emailLabel.Text))
            {
                emailButton.IsVisible = false;
            }

            // Wrapping the form lets a long message or a small screen scroll instead of cutting
            // off the lower rows.
            var scrollViewWrapper = new ScrollView
            {
                Content = areaFormulario
            };
            Content = scrollViewWrapper;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Builds a vertical stack (the default orientation) with a small silver caption of font
        /// size 11 above the given view. It also sets the passed view's HorizontalOptions to
        /// FillAndExpand, replacing whatever the caller had set, so the value stretches across the
        /// row.
        /// </summary>
        StackLayout CreateRow(string nome, View view)
        {
            StackLayout retorno = new StackLayout
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center }, view }
            };
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            return retorno;
        }

        /// <summary>
        /// Turns a leading "+" into "00" and strips spaces before asking
        /// PhonewordTranslator.ToNumber, then reports only whether the result is non-blank; for
        /// example "+12 34" is passed as "001234". The translated number is not returned, and
        /// OnCall later dials the original text with only spaces removed.
        /// </summary>
        bool OnTranslate(string result)
        {
            if (!string.IsNullOrWhiteSpace(Core.PhonewordTranslator.ToNumber(result.Replace("+", "00").Replace(" ", ""))))
            {
                return true;
            }
            return false;
        }
                  
        /// <summary>
        /// Looks up the platform IDialer through DependencyService; when none is registered or the
        /// number is null nothing happens, otherwise spaces are stripped before dialing.
        /// </summary>
        private async void OnCall(string t)
        {
            var dialer = DependencyService.Get<IDialer>();
            if (dialer != null && t != null)
                dialer.Dial(t.Replace(" ", ""));
        }

        /// <summary>
        /// The message uses the resource strings for subject and body, not the pedido's own
        /// message; when CanSendEmail is false an alert is shown instead of opening the composer.
        /// </summary>
        private async void OnEmail(string e)
        {
            var emailMessenger = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
            if (emailMessenger.CanSendEmail)
            {
                emailMessenger.SendEmail(e, AppResources.Assunto, AppResources.Mensagem);
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
            }
        }

        /// <summary>
        /// Android alone goes through the runtime permission flow; other platforms dial at once.
        /// Any exception in the flow is caught and ignored, so the user then sees neither a call
        /// nor an alert.
        /// </summary>
        public async void PermissionsPhone(string t)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    // When the permission is already granted, the request step is skipped and the
                    // call goes straight ahead.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Phone);
                    if (status != PermissionStatus.Granted)
                    {
                        // The rationale alert is awaited, so the system permission prompt appears
                        // only after the user dismisses it.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Phone))
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoTelefoneAlerta, "OK");
                        }
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Phone });
                        // The status is replaced by the Phone entry of the request results, so the
                        // checks below act on the user's answer.
                        status = results[Plugin.Permissions.Abstractions.Permission.Phone];
                    }
                    // Granted leads to the call; any other status except Unknown shows a
                    // permission-denied alert, and Unknown ends the flow with no call and no
                    // message.
                    if (status == PermissionStatus.Granted)
                    {
                        OnCall(t);
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoNegadaAlerta, AppResources.CorpoPermissaoNegadaAlerta, "OK");
                    }
                }
                else
                {
                    OnCall(t);
                }
            }
            catch (System.Exception) { }
        }
    }
}
