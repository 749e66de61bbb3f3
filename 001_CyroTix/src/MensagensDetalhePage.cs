/*
 * Shows one Mensagem on a read-only page: the sender name with date and time at the top, then
 * labelled rows for subject, body, client and property, separated by lines. The client and
 * property labels open their own detail pages when tapped, but only when the message carries a
 * non-blank id for them. A grey overlay with an activity indicator sits over the scrolling content
 * in a RelativeLayout and starts hidden. A toolbar item that opens CriarMensagemPage with this
 * message's id is added unless the sender id is "0".
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace CyroTix
{
    public class MensagensDetalhePage : ContentPage
    {
        GlobalSideMenuLayout _layout;
        Label nomeLabel, telefLabel, emailLabel, msgLabel, assuntoLabel, dataLabel, descLabel, imovelLabel, entidadeLabel;

        StackLayout loadingLayout;
        ActivityIndicator loading;

        Mensagem thisMensagem;

        public MensagensDetalhePage(Mensagem mess)
        {
            Title = mess.NomeEnviado;
            // An empty back button title means pages pushed from here show no text beside their
            // back arrow.
            NavigationPage.SetBackButtonTitle(this, "");
            thisMensagem = mess;
            BackgroundColor = Color.White;

            nomeLabel = new Label { Text = mess.NomeEnviado, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold };
            // Data and Hora are joined with one space, so a message missing either still shows the
            // other with a stray space.
            dataLabel = new Label { Text = mess.Data + " " + mess.Hora, FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), TextColor = Global.JALVIROSilverColor };
            assuntoLabel = new Label { Text = mess.Assunto, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Start };
            msgLabel = new Label { Text = mess.Message, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), VerticalOptions = LayoutOptions.Fill };

            entidadeLabel = new Label { Text = mess.Cliente, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            // Without a non-blank IdCliente no tap handler is attached, so the client name stays
            // plain text.
            if (!string.IsNullOrWhiteSpace(mess.IdCliente))
            {
                entidadeLabel.GestureRecognizers.Add(
                new TapGestureRecognizer()
                {
                    Command = new Xamarin.Forms.Command(async () =>
                    {
                        // EditCliente and TipoCliente are passed through unchanged; the true
                        // argument animates the push.
                        await Navigation.PushAsync(new EntidadeDetailPage(mess.IdCliente, mess.EditCliente, mess.TipoCliente), true);
                    })
                });
            }

            imovelLabel = new Label { Text = mess.Imovel, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            // Same rule as the client row: a blank IdImovel leaves the property name as plain,
            // untappable text.
            if (!string.IsNullOrWhiteSpace(mess.IdImovel))
            {
                imovelLabel.GestureRecognizers.Add(
                           new TapGestureRecognizer()
                           {
                               Command = new Xamarin.Forms.Command(async () =>
                               {
                                   await Navigation.PushAsync(new ImovelDetalhePage(mess.IdImovel, mess.EditImovel), true);
                               })
                           });
            }

            var nomeDataStackLayout = new StackLayout
            {
                Padding = 10,
                Children =
                {
                    nomeLabel, dataLabel
                }
            };

            // Row order on screen is subject, message, client, property, each wrapped by CreateRow
            // and split by a separator.
            var messageStackLayout = new StackLayout
            {
                Spacing = 10,
                Padding = 10,
                Children =
                {
                    nomeDataStackLayout,
                    new MyLineSeparator(),
                    CreateRow(AppResources.Assunto,assuntoLabel),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Mensagem,msgLabel),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Cliente,entidadeLabel),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Imovel,imovelLabel)
                }
            };

            var scrollView = new ScrollView
            {
                Content = messageStackLayout
            };

            // FromRgba with ints takes 0–255 values, so alpha 150 gives a light grey at about 59%
            // opacity.
            loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(200, 200, 200, 150) };
            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
            loadingLayout.Children.Add(loading);

            var layout = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            // Anchored at the origin with the parent's full width and height, the scroll view
            // fills the page.
            layout.Children.Add(scrollView,
                      Constraint.Constant(0),
                      Constraint.Constant(0),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Width;
                      }),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Height;
                      })
            );

            // Added after the scroll view with the same bounds, so when visible the overlay is
            // drawn on top of it.
            layout.Children.Add(loadingLayout,
                      Constraint.Constant(0),
                      Constraint.Constant(0),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Width;
                      }),
                      Constraint.RelativeToParent((parent) =>
                      {
                          return parent.Height;
                      })
            );


            // Both are switched off here, so the page opens without the overlay showing.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            Content = layout;

            // The comparison is against the string "0", so a null IdEnviado still gets the toolbar
            // item.
            if (mess.IdEnviado != "0")
                ToolbarItems.Add(new ToolbarItem { Icon = "Mais.png", Name = "Responder", Command = new Xamarin.Forms.Command(() => { Navigation.PushAsync(new CriarMensagemPage(mess.Id)); }) });


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Stacks a small silver caption above the given view, since a StackLayout is vertical by
        /// default. It also sets the passed view's HorizontalOptions to FillAndExpand, changing the
        /// caller's label in place.
        /// </summary>
        StackLayout CreateRow(string nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            var stack = new StackLayout { Padding = 10, HorizontalOptions = LayoutOptions.FillAndExpand };
            stack.Children.Add(new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center });
            stack.Children.Add(view);
            return stack;
        }



    }
}
