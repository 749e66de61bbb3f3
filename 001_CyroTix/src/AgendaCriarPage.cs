/*
 * Builds the form for creating an agenda appointment: date, start and end time, action type,
 * subject, summary, and a property and client picked on pages pushed from this one. Choices come
 * back through shared Global state: the constructor resets Global.proprietarioEscolhido and
 * Global.imovelEscolhido, OnAppearing copies their names into the labels and their ids into
 * Global.accaoEntidade and Global.accaoImovel, and OnDisappearing blanks those ids. The Create
 * button shows a grey overlay and calls CriarEvento, which sends every field to
 * WebCalls.setAgenda, then pops the page on success or shows an alert. The action-type picker is
 * filled from the local database behind a leading placeholder, so picker indexes run one ahead of
 * the action list.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace CyroTix
{
    public class AgendaCriarPage : ContentPage
    {
        /// <summary>
        /// Full-page grey overlay with a spinner, laid over the form while data loads or the
        /// appointment is being sent.
        /// </summary>
        StackLayout loadingLayout;
        /// <summary>
        /// The constructor replaces this instance before adding the spinner to the overlay, so only
        /// that later object is ever shown or toggled.
        /// </summary>
        ActivityIndicator loading = new ActivityIndicator();

        public AgendaCriarPage(DateTime daytotake)
        {

            this.BackgroundColor = Color.White;
            // Fresh empty objects mean OnAppearing keeps the placeholder labels and copies the ids
            // of blank objects until a search page sets a choice, and a choice left by an earlier
            // page is not reused.
            Global.proprietarioEscolhido = new Entidade();
            Global.imovelEscolhido = new Imovel();
            Title = AppResources.AdicionarCompromisso;
            // Sets the back-button text that appears on pages pushed from this one, such as the
            // two search pages, to empty.
            NavigationPage.SetBackButtonTitle(this, "");

            var estadoPicker = new Picker
            {
                HeightRequest = 50,
                Title = AppResources.Estado,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            estadoPicker.Items.Add(AppResources.Pendente);
            estadoPicker.Items.Add(AppResources.EmCurso);
            estadoPicker.Items.Add(AppResources.Finalizado);

            // Filled by AddAccoes through LoadData at the end of the constructor, with the
            // placeholder at index 0.
            tipoAccaoPicker = new Picker
            {
                HeightRequest = 50,

                WidthRequest = 150,
                SelectedItem = AppResources.Seleccione,
                Title = AppResources.TipoDeAccao,
            };

            assunto = new Entry
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            data = new DatePicker
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The date starts on the day the caller passed in; only its Date part is sent later.
            data.Date = daytotake;

            // Both time pickers start at 08:00, so their Unfocused handlers, which only act when
            // start is strictly after end, leave equal times alone.
            horaini = new TimePicker
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Time = new TimeSpan(08, 00, 00)
            };

            horaini.Unfocused += (object sender, FocusEventArgs e) => {
                // If the start time is moved past the end time, the end is pushed to one minute
                // after the start. For example, a start of 09:30 with an end of 08:00 becomes an
                // end of 09:31. From 23:59 on there is no later minute in the day, so the end
                // takes the start time.
                if(horaini.Time > horafim.Time){
                    horafim.Time = horaini.Time < new TimeSpan(23, 59, 0) ? horaini.Time.Add(new TimeSpan(0, 1, 0)) : horaini.Time;
                }
            };
            horafim = new TimePicker
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Time = new TimeSpan(08, 00, 00)
            };

            horafim.Unfocused += (object sender, FocusEventArgs e) => {
                if (horaini.Time > horafim.Time)
                {
                    // The mirror rule for the end picker: an end earlier than the start pulls the
                    // start to one minute before it. For example, an end of 07:00 gives a start of
                    // 06:59. An end before 00:01 has no earlier minute, so the start takes the end time.
                    horaini.Time = horafim.Time >= new TimeSpan(0, 1, 0) ? horafim.Time.Subtract(new TimeSpan(0, 1, 0)) : horafim.Time;
                }
            };

            descricao = new Editor
            {
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The label only displays the choice; taps are handled by the recognizer on the
            // surrounding row.
            imovelChoice = new Label
            {
                Text = AppResources.PesquisarImovel,
                FontSize = 16,
                HeightRequest = 50,
                WidthRequest = 200,
                TextColor = Global.GrayColor,
                IsEnabled = false,
                VerticalTextAlignment = TextAlignment.Center
            };

            var imovelChoiceTap = new TapGestureRecognizer();
            imovelChoiceTap.Tapped += (s, e) =>
            {
                // The property search page is pushed on top of this one. When it closes,
                // OnAppearing picks up whatever is now in Global.imovelEscolhido.
                Navigation.PushAsync(new PesquisarImovelAccaoPage());
            };

            var imoFrame = new Frame()
            {
                Padding = 0,
                OutlineColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                HasShadow = false,

                Content = new StackLayout
                {
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                         imovelChoice,
                         new Image{Source = "arrowIconBlue.png", HorizontalOptions = LayoutOptions.EndAndExpand, HeightRequest = 30}
                    }
                }
            };

            var imoArea = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children = {
                    imoFrame,
                    new MyLineSeparator()
                }
            };

            // The recognizer sits on the whole row, so a tap on the label, the arrow image or the
            // padding opens the search page.
            imoArea.GestureRecognizers.Add(imovelChoiceTap);

            proprietario = new Label
            {
                Text = AppResources.PesquisarCliente,
                FontSize = 16,
                HeightRequest = 50,
                WidthRequest = 200,
                TextColor = Global.GrayColor,
                IsEnabled = false,
                VerticalTextAlignment = TextAlignment.Center
            };

            var proprietarioTap = new TapGestureRecognizer();
            proprietarioTap.Tapped += (s, e) =>
            {
                // Same pattern as the property row, but for the client: OnAppearing later reads
                // Global.proprietarioEscolhido.
                Navigation.PushAsync(new EscolhaProprietarioAccaoPage(""));
            };

            var propFrame = new Frame()
            {
                Padding = 0,
                OutlineColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                HasShadow = false,

                Content = new StackLayout
                {
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal,
                    Children = {
                         proprietario,
                         new Image{Source = "arrowIconBlue.png", HorizontalOptions = LayoutOptions.EndAndExpand, HeightRequest = 30},
                    }
                }
            };

            // Built like imoArea, with its tap recognizer added just below.
            var propArea = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children = {
                    propFrame,
                    new MyLineSeparator()
                }
            };

            propArea.GestureRecognizers.Add(proprietarioTap);

            var button = new Button
            {
                Text = AppResources.Criar,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                HeightRequest = 50,
                FontSize = 18,
                BorderRadius = 2,
            };

            // The overlay is shown here and hidden at the end of CriarEvento, after the web call
            // has answered either way.
            button.Clicked += (object sender, EventArgs e) =>
            {
                loadingLayout.IsVisible = true;
                loading.IsRunning = true;
                CriarEvento();
            };

            // Each CreateRow puts a small caption above its control; MyLineSeparator rows divide
            // the fields.
            var formLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 20,
                Spacing = 15,
                Children = {

                    new StackLayout{
                        Children = {
                            new Label
                            {
                                Text = AppResources.Quando_,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            },
                        }
                    },
                    CreateRow(AppResources.Data, data),
                    new MyLineSeparator(),
                    CreateRow(AppResources.HoraInicio, horaini),
                    new MyLineSeparator(),
                    CreateRow(AppResources.HoraFim, horafim),
                    new MyLineSeparator(),
                    new StackLayout
                    {
                        Children = {
                            new Label
                            {
                                Text = AppResources.DadosDoCompromisso,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            },
                        }
                    },
                    CreateRow(AppResources.TipoDeAccao, tipoAccaoPicker),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Assunto, assunto),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Resumo, descricao),
                    new MyLineSeparator(),
                    CreateRow(AppResources.Imovel, imoArea),
                    CreateRow(AppResources.Cliente, propArea),
                    button
                }
            };

            var pesquisar = new Button
            {
                Text = AppResources.Pesquisar,
                FontSize = 13,
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
            };
            var searchstack = new StackLayout
            {
                Spacing = 0
            };
            // Only the form scrolls; the overlay, a sibling in the RelativeLayout, stays fixed
            // over the whole page.
            searchstack.Children.Add(
                new ScrollView
                {
                    Content = formLayout
                }
            );

            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 50)
            };

            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand

            };

            loadingLayout.Children.Add(loading);


            // Both children are pinned at 0,0 and sized to the parent's width and height; the
            // overlay is added second so it is drawn over the form.
            var rootPage = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            rootPage.Children.Add(
                searchstack,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            rootPage.Children.Add(
                loadingLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            Content = rootPage;
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            // LoadData contains no await, so it runs to completion here and the overlay is already
            // hidden when the constructor returns.
            LoadData();
        }

        /// <summary>
        /// Runs on first display and again each time a pushed search page is popped.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A blank or null name leaves the label as it is, so the placeholder stays until a
            // named choice arrives.
            if (!string.IsNullOrWhiteSpace(Global.proprietarioEscolhido.Nome))
            {
                proprietario.Text = Global.proprietarioEscolhido.Nome;
            }

            // The id is copied even when blank, so CriarEvento always sends whatever id the
            // current object holds.
            Global.accaoEntidade = Global.proprietarioEscolhido.Id;

            if (!string.IsNullOrWhiteSpace(Global.imovelEscolhido.Title))
            {
                imovelChoice.Text = Global.imovelEscolhido.Title;
            }

            Global.accaoImovel = Global.imovelEscolhido.Id;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pushing a search page also fires OnDisappearing, so these fields are cleared there
            // too. OnAppearing rebuilds them from proprietarioEscolhido and imovelEscolhido when the page returns.
            Global.accaoEntidade = "";
            Global.accaoImovel = "";
        }


        /// <summary>
        /// Stacks a small silver caption above the given view in a vertical StackLayout; the view's
        /// own HorizontalOptions is overwritten to FillAndExpand.
        /// </summary>
        StackLayout CreateRow(string nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.FillAndExpand;

            return new StackLayout
            {
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new Label {
                           Text = nome,
                        FontSize = 11,
                        TextColor = Global.JALVIROSilverColor,
                        VerticalTextAlignment = TextAlignment.Center
                   },
                   view
                }
            };
        }

        private Entry assunto;
        private DatePicker data;
        private TimePicker horaini;
        private TimePicker horafim;
        private Editor descricao;
        private Label proprietario;
        private Label imovelChoice;
        private Picker tipoAccaoPicker;


        private StackLayout imoArea;
        private StackLayout propArea;

        /// <summary>
        /// Client for the server calls; CriarEvento uses its setAgenda to create the appointment.
        /// </summary>
        WebCalls webcalls = new WebCalls();



        /// <summary>
        /// Fills the action picker and then hides the overlay the constructor showed.
        /// </summary>
        public async void LoadData()
        {
            AddAccoes(tipoAccaoPicker);
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        /// <summary>
        /// Called from the Create button after the overlay is shown.
        /// </summary>
        public async void CriarEvento()
        {
            // The login check is awaited before any field is read or sent.
            await Global.CheckLogged();

            var tipoAccao = "";

            // The list is read again here, and the picker indexes are mapped onto it, so it has to
            // come back in the same order as when AddAccoes filled the picker.
            List<AccaoCache> accoes = (List<AccaoCache>)Global.database.GetAccoes();

            // Index 0 is the placeholder and -1 means nothing selected; both leave tipoAccao
            // empty. For example, index 3 maps to accoes[2].
            if (tipoAccaoPicker.SelectedIndex > 0)
            {
                tipoAccao = accoes[tipoAccaoPicker.SelectedIndex - 1].MyId.ToString();
            }

            // The date goes as day/month/four-digit year, and the times use the "c" TimeSpan
            // format, so 09:30 is sent as "09:30:00". The ids come from the Global fields
            // OnAppearing filled.
            if (await webcalls.setAgenda("", tipoAccao, Global.accaoImovel, Global.accaoEntidade, data.Date.ToString("dd/MM/yyyy"), horaini.Time.ToString("c"), horafim.Time.ToString("c"), assunto.Text, descricao.Text))
            {
                // The call is not awaited; the method goes straight on to hide the overlay.
                Navigation.PopAsync(true);
            }
            else
            {
                // On failure the page stays open with every field kept, so the user can retry.
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroCriacaoCompromissoAlerta, "Ok");
            }

            // Runs after either outcome, so the form is usable again.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

        /// <summary>
        /// The placeholder goes first, so picker index i + 1 corresponds to accoes[i].
        /// </summary>
        public void AddAccoes(Picker picker)
        {

            List<AccaoCache> accoes = (List<AccaoCache>)Global.database.GetAccoes();
            picker.Items.Add(AppResources.Seleccione);
            for (int i = 0; i < accoes.Count; i++)
            {

                // The name column is chosen by the current language: an empty language uses Nome,
                // "PT" uses NomePT, "EN" uses NomeEN, "FR" uses NomeFR and "ES" uses NomeES.
                if (Global.language == "")
                {
                    picker.Items.Add(accoes[i].Nome);
                }
                else if (Global.language == "PT")
                {
                    picker.Items.Add(accoes[i].NomePT);
                }
                else if (Global.language == "EN")
                {
                    picker.Items.Add(accoes[i].NomeEN);
                }
                else if (Global.language == "FR")
                {
                    picker.Items.Add(accoes[i].NomeFR);
                }
                else if (Global.language == "ES")
                {
                    picker.Items.Add(accoes[i].NomeES);
                }


            }
            // Selects the placeholder, so an untouched picker sends an empty action type.
            picker.SelectedIndex = 0;
        }
    }
}
