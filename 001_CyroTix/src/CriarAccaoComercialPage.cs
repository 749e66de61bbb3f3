/*
 * Builds a form page for creating a commercial action. It collects a type, subject, date, start
 * and end times, duration, description, two flags and a link to either a client or a property,
 * then sends them through WebCalls.setAccaoComercial. The constructor lays out the controls, fills
 * the type picker from the local cache through LoadData and AddAccoes, and hides one of the two
 * link rows based on its tipo argument. The client or property is chosen on separate search pages
 * that write into shared Global fields; OnAppearing copies the chosen id into Global.accaoEntidade
 * or Global.accaoImovel, and OnDisappearing clears it. The create button checks the required
 * fields, shows the loading overlay and runs CriarAccao, which closes the page on success.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

using Newtonsoft.Json;

namespace CyroTix
{
	public class CriarAccaoComercialPage:ContentPage
	{
		GlobalSideMenuLayout _layout;
		StackLayout loadingLayout;
        /// <summary>
        /// This first indicator is replaced in the constructor by the one created later, and only
        /// that later instance is placed in the overlay.
        /// </summary>
        ActivityIndicator loading = new ActivityIndicator();
        Picker tipoAccaoPicker;
		DatePicker data;
		TimePicker horaini;
		TimePicker horafim;
		Entry assunto;
		Entry tempo;
		Editor descricao;
		Label proprietario;
		Label imovelChoice;
		StackLayout imoArea;
        StackLayout propArea;
        Switch finalizadoSwitch;
        Switch agendaSwitch;
        WebCalls webcalls = new WebCalls();
        /// <summary>
        /// Set from the constructor argument: "0" selects the client link and hides the property
        /// row, and any other value selects the property link and hides the client row.
        /// </summary>
        String fromCliOrImo;
        public CriarAccaoComercialPage(string tipo)
		{
			BackgroundColor = Color.White;
            // Fresh empty selections mean OnAppearing, which runs when the page first shows, finds
            // no pick left from an earlier use of the search pages, so the prompt labels stay in
            // place.
            Global.proprietarioEscolhido = new Entidade();
            Global.imovelEscolhido = new Imovel();
            fromCliOrImo = tipo;
            Title = AppResources.NovaAccaoComercial;

            NavigationPage.SetBackButtonTitle(this, "");

			// Item 0 will be the placeholder added by AddAccoes, and both the create button and
			// CriarAccao treat only an index above 0 as a real type.
			tipoAccaoPicker = new Picker { Title = AppResources.TipoDeAccao + "*", SelectedItem = AppResources.Seleccione, HeightRequest = 50, WidthRequest = 150 };

            assunto = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50 };

			data = new DatePicker { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50 };

            // Duration in minutes. It starts empty and is filled either by the time pickers'
            // Unfocused handlers or by typing, and its text is sent unchanged.
            tempo = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, Keyboard= Keyboard.Numeric };

			horaini = new TimePicker { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, Time = DateTime.Now.TimeOfDay };
			// Keeps the start time before the end time. If the start moves past the end, the end
			// is pushed to one minute after it. For example, start 10:00 and end 09:30 become
			// 10:00 to 10:01, and the time field shows "1". From 23:59 on there is no later minute
			// in the day, so the end takes the start time. horafim is assigned further down, but
			// it exists before this handler can run.
			horaini.Unfocused += (object sender, FocusEventArgs e) => {
				{
					if (horaini.Time > horafim.Time)
					{ horafim.Time = horaini.Time < new TimeSpan(23, 59, 0) ? horaini.Time.Add(new TimeSpan(0, 1, 0)) : horaini.Time; }
					tempo.Text = Convert.ToInt32(horafim.Time.Subtract(horaini.Time).TotalMinutes).ToString();
				}
			};

			// Starts one minute after the start time. For example, start 14:20 gives end 14:21, a
			// gap of 1 minute. At 23:59 or later both pickers hold the same time.
			horafim = new TimePicker { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, Time = horaini.Time < new TimeSpan(23, 59, 0) ? horaini.Time.Add(new TimeSpan(0, 1, 0)) : horaini.Time };
			// Mirror of the start-time rule: an end before the start pulls the start back to one
			// minute earlier (or to the end time itself before 00:01), then the duration is
			// recomputed.
			horafim.Unfocused += (object sender, FocusEventArgs e) => { if (horaini.Time > horafim.Time) { horaini.Time = horafim.Time >= new TimeSpan(0, 1, 0) ? horafim.Time.Subtract(new TimeSpan(0, 1, 0)) : horafim.Time; }; tempo.Text = Convert.ToInt32(horafim.Time.Subtract(horaini.Time).TotalMinutes).ToString(); };

			descricao = new Editor { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 150 };

            finalizadoSwitch = new Switch { HorizontalOptions = LayoutOptions.Start };

            agendaSwitch = new Switch { HorizontalOptions = LayoutOptions.Start };

            // Disabled label that serves as a prompt. Taps are caught by the gesture on the
            // surrounding imovelSL instead.
            imovelChoice = new Label { Text=AppResources.PesquisarImovel, FontSize = 16,   HeightRequest = 50,WidthRequest=200, TextColor = Global.GrayColor, IsEnabled=false, VerticalTextAlignment = TextAlignment.Center };

			var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) => {
				{
                    // The search page stores its pick in Global.imovelEscolhido, which OnAppearing
                    // reads when this page shows again.
                    Navigation.PushAsync(new PesquisarImovelAccaoPage());
				};
			};

            var innerFrame = new Frame { Padding = 0, OutlineColor = Color.Transparent, BackgroundColor = Color.Transparent, CornerRadius = 2, HasShadow = false };
			var innerView = new StackLayout { Padding = 5, Orientation = StackOrientation.Horizontal, Children = { imovelChoice, new Image { Source = "arrowIconBlue.png", HeightRequest=30, HorizontalOptions = LayoutOptions.EndAndExpand } } };

            innerFrame.Content = innerView;

            var imovelSL = new StackLayout { BackgroundColor = Color.Transparent, Padding = 10, Children = { innerFrame , new MyLineSeparator() } };

            imovelSL.GestureRecognizers.Add(tapGesture);

            proprietario = new Label { Text = AppResources.PesquisarCliente, FontSize = 16, HeightRequest = 50, WidthRequest = 200, TextColor = Global.GrayColor, IsEnabled = false, VerticalTextAlignment = TextAlignment.Center };

            var tap2Gesture = new TapGestureRecognizer();
            tap2Gesture.Tapped += (s, e) => {
                {
                    // The client search page stores its pick in Global.proprietarioEscolhido,
                    // which OnAppearing reads when this page shows again.
                    Navigation.PushAsync(new EscolhaProprietarioAccaoPage(""));
                };
            };

            var innerFrame2 = new Frame { Padding = 0, OutlineColor = Color.Transparent, BackgroundColor = Color.Transparent, CornerRadius = 2, HasShadow = false };
            var innerView2 = new StackLayout { Padding = 5, Orientation = StackOrientation.Horizontal, Children = { proprietario, new Image { Source = "arrowIconBlue.png", HeightRequest = 30, HorizontalOptions = LayoutOptions.EndAndExpand } } };

            innerFrame2.Content = innerView2;
            var propSL = new StackLayout { BackgroundColor = Color.Transparent, Padding = 10, Children = { innerFrame2, new MyLineSeparator() } };

            propSL.GestureRecognizers.Add(tap2Gesture);

            var gravar = new Button { Text = AppResources.Criar,  FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, FontSize = 18, BackgroundColor = Global.JALVIROBlueColor, TextColor = Color.White, BorderRadius = 2 };
			gravar.Clicked += (object sender, EventArgs e) => {
				// Index 0 is the placeholder, so both a type and a non-blank subject are required
				// before the overlay is shown and CriarAccao runs. Otherwise only an alert
				// appears.
				if (tipoAccaoPicker.SelectedIndex > 0 && !string.IsNullOrWhiteSpace(assunto.Text))
				{ loadingLayout.IsVisible = true; loading.IsRunning = true; CriarAccao(); }
				else { DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposObrigatoriosAlerta, "Ok"); };
			};

			var imovelRow = CreateRow(AppResources.Imovel, imovelSL);
			var propRow = CreateRow(AppResources.Cliente, propSL);

			var stackInner = new StackLayout()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 20,
                Spacing = 20,
                Children = {
                CreateRow(AppResources.TipoDeAccao+"*", tipoAccaoPicker), new MyLineSeparator(),
                CreateRow(AppResources.Assunto+"*", assunto), new MyLineSeparator(),
                CreateRow(AppResources.Data, data), new MyLineSeparator(),
                CreateRow(AppResources.HoraInicio, horaini), new MyLineSeparator(),
                CreateRow(AppResources.HoraFim, horafim), new MyLineSeparator(),
                CreateRow(AppResources.Tempo, tempo), new MyLineSeparator(),
                CreateRow(AppResources.Descricao, descricao), new MyLineSeparator(),
                CreateRow(AppResources.Finalizado, finalizadoSwitch), new MyLineSeparator(),
                CreateRow(AppResources.AddAgenda, agendaSwitch), new MyLineSeparator(),
                imovelRow,propRow,gravar
				}
			};

            var pesquisarBut = new Button { Text = AppResources.Pesquisar, FontSize = 13, WidthRequest = 120, HorizontalOptions = LayoutOptions.EndAndExpand, BackgroundColor = Global.JALVIROBlueColor, TextColor = Color.White };

            var sl = new StackLayout() { Spacing = 0, Children = { new ScrollView() { Content = stackInner } } };

            // Semi-transparent gray layer that covers the form while the types load and while an
            // action is being saved.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 50)
            };

            loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };

            loadingLayout.Children.Add(loading);
            var layout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            layout.Children.Add(sl,
                         Constraint.Constant(0),
                         Constraint.Constant(0),
                         Constraint.RelativeToParent((parent) => { return parent.Width; }),
                         Constraint.RelativeToParent((parent) => { return parent.Height; }));

            // Added after sl with the same full-size constraints, so it is drawn on top of the
            // form and covers it.
            layout.Children.Add(loadingLayout,
                         Constraint.Constant(0),
                         Constraint.Constant(0),
                         Constraint.RelativeToParent((parent) => { return parent.Width; }),
                         Constraint.RelativeToParent((parent) => { return parent.Height; }));

            loadingLayout.IsVisible = true;
            loading.IsRunning = true;
            Content = layout;
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            // LoadData contains no await, so it runs to completion here and hides the overlay
            // shown above before the constructor returns.
            LoadData();
            if (fromCliOrImo == "0")
            {
                imovelRow.IsVisible = false;
            }else
            {
                propRow.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on first display and again on return from the search pages, which store their
            // pick in Global.proprietarioEscolhido or Global.imovelEscolhido. The label keeps its prompt text while no
            // name or title is set. The id is copied on every appearance.
            if (fromCliOrImo == "0")
            {
                if (!string.IsNullOrWhiteSpace(Global.proprietarioEscolhido.Nome))
                { proprietario.Text = Global.proprietarioEscolhido.Nome; }
                Global.accaoEntidade = Global.proprietarioEscolhido.Id;
            }else
            {
                if (!string.IsNullOrWhiteSpace(Global.imovelEscolhido.Title))
                { imovelChoice.Text = Global.imovelEscolhido.Title; }
                Global.accaoImovel = Global.imovelEscolhido.Id;
            }
        }

        /// <summary>
        /// Clears the id this page set. This also runs when a search page is pushed on top, and
        /// OnAppearing copies the id back on return.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (fromCliOrImo == "0")
            {
                Global.accaoEntidade = "";
            }else
            {
                Global.accaoImovel = "";
            }
        }

		StackLayout CreateRow(string nome, View view)
		{
			// Forces the field to fill the row width. The caption label sits above it in the
			// vertical stack.
			view.HorizontalOptions = LayoutOptions.FillAndExpand;
			return new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center }, view } };
		}

        public async void LoadData()
        {
                // Fills the type picker synchronously from the cache, then hides the overlay.
                AddAccoes(tipoAccaoPicker);
                loadingLayout.IsVisible = false;
                loading.IsRunning = false;
        }

        public async void CriarAccao()
        {
            // Nothing is sent unless Global.CheckLogged reports a logged-in session.
            if (await Global.CheckLogged())
            {
                string accao = "";
                List<AccaoCache> accoes = (List<AccaoCache>)Global.database.GetAccoes(); ;

                // Picker items are offset by one from the cache list because of the placeholder,
                // so index 3 maps to accoes[2]. This relies on GetAccoes returning the same list
                // in the same order as when AddAccoes ran.
                if (tipoAccaoPicker.SelectedIndex > 0)
                { accao = accoes[tipoAccaoPicker.SelectedIndex - 1].MyId.ToString(); }

                string finalizado = "0";
                if (finalizadoSwitch.IsToggled)
                { finalizado = "1"; };

                string agenda = "0";
                if (agendaSwitch.IsToggled)
                { agenda = "1"; };

                // Hours and minutes are joined without zero padding, so 09:05 is sent as "9:5".
                string hIni = horaini.Time.Hours + ":" + horaini.Time.Minutes;
                string hFim = horafim.Time.Hours + ":" + horafim.Time.Minutes;

                // The date goes as day/month/year with two-digit day and month, the flags go as
                // "1" or "0", and the client and property ids come from the Global fields set in
                // OnAppearing.
                if (await webcalls.setAccaoComercial(accao, Global.accaoImovel, Global.accaoEntidade, data.Date.ToString("dd/MM/yyyy"), hIni, hFim, tempo.Text, assunto.Text, descricao.Text, agenda, finalizado))
                {
                    // Success closes this page and returns to the previous one.
                    Navigation.PopAsync(true);
                }
                else
                {
                    DisplayAlert("Erro", "Ocorreu um problema ao tentar criar a acção. Verifique os campos preenchidos.", "Ok");
                }
                // Reached after both success and failure, hiding the overlay that the create
                // button showed.
                loading.IsRunning = false;
                loadingLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Inserts the placeholder first so that picker indices are offset by one from the cache
        /// list. The language setting picks which name column is shown: blank uses Nome, "PT" uses
        /// NomePT, "EN" uses NomeEN, "FR" uses NomeFR, "ES" uses NomeES.
        /// </summary>
        public void AddAccoes(Picker picker)
		{

			List<AccaoCache> accoes = (List<AccaoCache>)Global.database.GetAccoes();

			picker.Items.Add(AppResources.Seleccione);
			for (int i = 0; i < accoes.Count; i++)
			{
				if (Global.language == "")
				{ picker.Items.Add(accoes[i].Nome); }
				else if (Global.language == "PT")
				{ picker.Items.Add(accoes[i].NomePT); }
				else if (Global.language == "EN")
				{ picker.Items.Add(accoes[i].NomeEN); }
				else if (Global.language == "FR")
				{ picker.Items.Add(accoes[i].NomeFR); }
				else if (Global.language == "ES")
				{ picker.Items.Add(accoes[i].NomeES); }
			}

			// Selects the placeholder, so the create button refuses to submit until a type is
			// picked.
			picker.SelectedIndex = 0;
		}
	}
}
