/*
 * Builds a form for writing a message, or a reply when a non-blank idAnswer is given, with a
 * recipients strip, subject and description fields, and tappable rows that push picker pages for a
 * property and a client. Recipients live in the static destinatarios list, which this page clears
 * in its constructor, redraws as DestinatarioLine rows in OnAppearing and trims through
 * RemoverDestinatario. When the page reappears after a picker page, OnAppearing copies the picked
 * objects' Id values into Global.accaoImovel and Global.accaoEntidade. The send button shows a
 * grey overlay and calls CriarMensagem, which joins the recipients' MyId values with commas and
 * passes them, the two Global ids, subject, description and answerId to setMensagem, popping the
 * page if that call returns true.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;

namespace CyroTix
{
    public class CriarMensagemPage : ContentPage
    {
        /// <summary>
        /// Static, so the list outlives the page instance; the constructor swaps in a new empty
        /// list each time a page is built, so recipients picked for an earlier message are not
        /// carried into this one.
        /// </summary>
        public static List<AngariadorCache> destinatarios = new List<AngariadorCache>();
        Entry assunto, tempo;
        Editor descricao;
        Label proprietario, imovelChoice;
        StackLayout imoArea, propArea;
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        WebCalls webcalls = new WebCalls();
        Picker destPicker;
        ListView listView;
        Label destChoice;
        StackLayout placeForDestinatarios;
        /// <summary>
        /// Passed unchanged to setMensagem; a blank value means a new message and anything else a
        /// reply, as the title choice at the end of the constructor shows.
        /// </summary>
        string answerId;
        public CriarMensagemPage(string idAnswer)
        {
            destinatarios = new List<AngariadorCache>();
            answerId = idAnswer;
            // Global.proprietarioEscolhido and Global.imovelEscolhido are filled by the pushed picker pages and read in
            // OnAppearing; clearing them here keeps a client or property chosen for an earlier
            // message from being linked to this one.
            Global.proprietarioEscolhido = null;
            Global.accaoEntidade = null;
            Global.imovelEscolhido = null;
            Global.accaoImovel = null;

            // Holds one DestinatarioLine per recipient; OnAppearing and RemoverDestinatario are
            // the only places that fill it.
            placeForDestinatarios = new StackLayout()
            {
                BackgroundColor = Color.FromRgb(240, 240, 240),
                MinimumHeightRequest = 40,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            var destinatarioFrame = new Frame { Padding = 5, OutlineColor = Color.Transparent, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Fill, CornerRadius = 1, HasShadow = false, Content = placeForDestinatarios };

            // The recognizer sits on the whole recipients area, not only the arrow; when
            // DestinatariosPage is popped, OnAppearing runs again and redraws the strip from
            // destinatarios.
            var tapDestinatarios = new TapGestureRecognizer();
            tapDestinatarios.Tapped += (s, e) => {
                Navigation.PushAsync(new DestinatariosPage());
            };
            var destinatarioArea = new StackLayout
            {
                Padding = 5,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(250, 250, 250),
                Orientation = StackOrientation.Horizontal,
                Children = {
                     new StackLayout { Children = {
                                            new Label { Text = AppResources.Destinatarios, FontSize = 11, TextColor = Color.Silver, VerticalTextAlignment = TextAlignment.Center },
                                            destinatarioFrame,
                                        }
                    },
                    new Image { Source = "arrowIconBlue.png", WidthRequest = 20, HeightRequest = 20, HorizontalOptions = LayoutOptions.EndAndExpand }
                }, GestureRecognizers = { tapDestinatarios }
            };

            assunto = new Entry { HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };
            descricao = new Editor { HeightRequest = 150, HorizontalOptions = LayoutOptions.FillAndExpand };
            // Placeholder text; OnAppearing replaces it with the Title of Global.imovelEscolhido
            // once a property has been picked.
            imovelChoice = new Label { Text = AppResources.PesquisarImovel, FontSize = 16, HeightRequest = 50, WidthRequest = 200, TextColor = Global.GrayColor, VerticalOptions = LayoutOptions.Fill, IsEnabled = false, VerticalTextAlignment = TextAlignment.Center };
            var imoFrame = new Frame { Padding = 0, OutlineColor = Color.Transparent, BackgroundColor = Color.Transparent, CornerRadius = 2, HasShadow = false };

            var imoArea = new StackLayout
            {
                Padding = 5,
                Orientation = StackOrientation.Horizontal,
                Children = {
                        imovelChoice,
                        new Image { Source = "arrowIconBlue.png", HorizontalOptions = LayoutOptions.EndAndExpand,HeightRequest=30 },
                    }
            };
            imoFrame.Content = imoArea;
            // Attached to imoArea1, so the padded row and its separator both react to a tap, not
            // only the label.
            var tapImovel = new TapGestureRecognizer();
            tapImovel.Tapped += (s, e) => {
                Navigation.PushAsync(new PesquisarImovelAccaoPage());
            };
            var imoArea1 = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children = { imoFrame, new MyLineSeparator() },
                GestureRecognizers = { tapImovel }
            };


            proprietario = new Label { Text = AppResources.PesquisarCliente, FontSize = 16, HeightRequest = 50, WidthRequest = 200, TextColor = Global.GrayColor, IsEnabled = false, VerticalTextAlignment = TextAlignment.Center };
            var tapButton = new TapGestureRecognizer();
            tapButton.Tapped += (s, e) => Navigation.PushAsync(new EscolhaProprietarioAccaoPage(""));
            var propFrame = new Frame { Padding = 0, OutlineColor = Color.Transparent, BackgroundColor = Color.Transparent, CornerRadius = 2, HasShadow = false };

            var propArea = new StackLayout
            {
                Padding = 5,
                Orientation = StackOrientation.Horizontal,
                Children = {
                        proprietario,
                        new Image { Source = "arrowIconBlue.png", HorizontalOptions = LayoutOptions.EndAndExpand,HeightRequest=30 },
                    }
            };
            propFrame.Content = propArea;
            // Same pattern as the property row: a tap anywhere on propArea1 opens the client
            // picker with an empty string argument, and the chosen Nome shows up in proprietario
            // on return.
            var tapProprietario = new TapGestureRecognizer();
            tapProprietario.Tapped += (s, e) => {
                Navigation.PushAsync(new EscolhaProprietarioAccaoPage(""));
            };
            var propArea1 = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children = { propFrame, new MyLineSeparator() },
                GestureRecognizers = { tapProprietario }
            };


            var enviar_mensagem = new Button
            {
                Text = AppResources.Enviar,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                FontSize = 18,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                BorderRadius = 2
            };
            // The overlay is shown before CriarMensagem runs; because that method is async void,
            // the handler returns at its first await and the overlay stays up until CriarMensagem
            // hides it at its end.
            enviar_mensagem.Clicked += (sender, e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                CriarMensagem();
            };

            StackLayout menu = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = 10,
                Children = { enviar_mensagem }
            };

            // Rows are shown top to bottom in this order, with separators after recipients,
            // subject and description.
            var landing = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 20,
                Spacing = 20,
                Children =
                {
                    destinatarioArea,new MyLineSeparator(),
                    CreateRow(AppResources.Assunto, assunto),new MyLineSeparator(),
                    CreateRow(AppResources.Descricao, descricao),new MyLineSeparator(),
                    CreateRow(AppResources.Imovel, imoArea1),
                    CreateRow(AppResources.Cliente, propArea1),
                }
            };



            // The send button sits outside the ScrollView, so it stays at the bottom while the
            // form scrolls.
            var container = new StackLayout { Spacing = 0 };
            container.Children.Add(new ScrollView { Content = landing });
            container.Children.Add(menu);

            // A grey layer with alpha 50 out of 255, so the form stays faintly visible beneath it.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 50),
            };
            // Replaces the indicator made at the field declaration; the one added to loadingLayout
            // is this one, and the later IsRunning toggles act on it because they read the field.
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            loadingLayout.Children.Add(loading);

            var page = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // Container and overlay are both pinned at 0,0 and sized to the parent; the overlay is
            // added second, so it is drawn above the form.
            page.Children.Add(
                container, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            page.Children.Add(
                loadingLayout, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
            );


            // The page starts covered; OnAppearing hides the overlay, so it shows only until the
            // page first appears.
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            BackgroundColor = Color.White;
            Content = page;

            // In reply mode the recipients area is hidden, so the recipient string sent is
            // whatever destinatarios holds, normally empty after the constructor reset it.
            if (string.IsNullOrWhiteSpace(idAnswer))
            {
                Title = AppResources.CriarMensagem;
                destinatarioArea.IsVisible = true;
            }
            else
            {
                Title = AppResources.ResponderMensagem;
                destinatarioArea.IsVisible = false;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing only when the list is non-empty leaves whatever was already shown if every
            // recipient was removed elsewhere; RemoverDestinatario handles removals made on this page
            // itself.
            if (destinatarios.Count > 0)
            {
                placeForDestinatarios.Children.Clear();
            }

            // Rows are rebuilt from scratch each time, so every entry in the list gets exactly one
            // row.
            foreach (AngariadorCache d in destinatarios)
            {
                placeForDestinatarios.Children.Add(new DestinatarioLine(d, this));
            }
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;

            // The picker pages store whole objects; only their Id is kept in Global.accaoEntidade
            // and Global.accaoImovel, which setMensagem sends.
            if (Global.proprietarioEscolhido != null)
            {
                proprietario.Text = Global.proprietarioEscolhido.Nome;
                Global.accaoEntidade = Global.proprietarioEscolhido.Id;
            }
            if (Global.imovelEscolhido != null)
            {
                imovelChoice.Text = Global.imovelEscolhido.Title;
                Global.accaoImovel = Global.imovelEscolhido.Id;
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        /// <summary>
        /// Puts a small caption label above the given view and sets that view's HorizontalOptions
        /// to FillAndExpand, overwriting any value the caller set.
        /// </summary>
        private StackLayout CreateRow(string nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center }, view },
            };
        }
        /// <summary>
        /// Awaits Global.CheckLogged, builds the recipient string, awaits setMensagem and then pops
        /// or alerts; the overlay is hidden on both outcomes.
        /// </summary>
        public async void CriarMensagem()
        {
            await Global.CheckLogged();
            // Builds a comma list: MyId values "7", "12" and "30" give "7,12,30". Because the
            // check is on the accumulated string, a blank first MyId leaves it blank and the next
            // id is added without a leading comma.
            string destinatariosString = "";
            foreach(AngariadorCache destinatario in destinatarios)
            {
                if (string.IsNullOrWhiteSpace(destinatariosString))
                {
                    destinatariosString += destinatario.MyId;
                }
                else { destinatariosString += "," + destinatario.MyId; }
            }
            // Global.accaoImovel and Global.accaoEntidade are still null here when nothing was
            // picked, since the constructor cleared them and only OnAppearing sets them.
            if (await webcalls.setMensagem(destinatariosString, Global.accaoImovel, Global.accaoEntidade, assunto.Text, descricao.Text, answerId))
            {
                // PopAsync is not awaited, so the picked objects are cleared while the page is
                // leaving; the accao ids are left as they are until the next page's constructor
                // resets them.
                Navigation.PopAsync(true);
                Global.proprietarioEscolhido = null;
                Global.imovelEscolhido = null;
            }
            else
            {
                // On failure the page stays open with its fields intact so the user can try again;
                // the alert is not awaited, so the overlay is hidden while it is still showing.
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroCriarMessageAlerta, "Ok");
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
        /// <summary>
        /// Removes every entry with that MyId, duplicates included, then rebuilds the strip; unlike
        /// OnAppearing it clears even when the list ends up empty, so removing the last recipient
        /// leaves the strip blank.
        /// </summary>
        public void RemoverDestinatario (string id)
        {
            destinatarios.RemoveAll(x => x.MyId == id);
            this.placeForDestinatarios.Children.Clear();

            foreach (AngariadorCache d in destinatarios)
            {
                placeForDestinatarios.Children.Add(new DestinatarioLine(d, this));
            }

        }
    }

    /// <summary>
    /// One row for a single recipient, showing its Nome and a remove icon; it keeps a reference to
    /// the owning page so the icon can call back into RemoverDestinatario.
    /// </summary>
    class DestinatarioLine : StackLayout
    {
        public AngariadorCache angariador;
        public string thisId;
        public DestinatarioLine(AngariadorCache ang, CriarMensagemPage p)
        {
            this.HeightRequest = 40;
            this.BackgroundColor = Color.FromRgb(240, 240, 240);
            angariador = ang;

            // Captured once at construction; the tap handler sends this id, not the current state
            // of angariador.
            thisId = ang.MyId;

            var nomeLabel = new Label { Text = ang.Nome, FontSize = 16, VerticalOptions = LayoutOptions.Fill,TextColor = Global.GrayColor,IsEnabled=false,VerticalTextAlignment = TextAlignment.Center };
            var remove = new Image { Source = "Repor.png", WidthRequest = 20, HeightRequest = 20 };
            var tapRemove = new TapGestureRecognizer();
            tapRemove.Tapped += (s, e) => {
                p.RemoverDestinatario(thisId);
            };
            remove.GestureRecognizers.Add(tapRemove);
            this.Children.Add(nomeLabel);
            this.Children.Add(remove);
            this.Orientation = StackOrientation.Horizontal;
        }
    }


}
