/*
 * Builds a detail screen for one lead. The screen shows a property photo with a price box over it,
 * then title, reference, location, client name, date, collector name, phone, email and message,
 * all read from the Lead given to the constructor. Tapping the phone icon checks the number with
 * the phoneword translator, then on Android checks or requests the phone permission before
 * dialing. Tapping the email icon opens the email composer. When WebCalls.PermissaoLeads is "1", a
 * transfer panel lets the user pick an entry from the local database, optionally reassign the
 * client, and send it through TransferLead, which hides the shared loading overlay when it
 * finishes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Net.Http;
using Plugin.Messaging;
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;

namespace CyroTix
{
	public class LeadsDetalhePage : ContentPage
	{



		/// <summary>
		/// Lists AngariadorCache entries loaded from Global.database, displayed by their Nome
		/// property. Changing the selection copies the entry's MyId into atribuicaoToSend.
		/// </summary>
		Picker atribuicao;
		/// <summary>
		/// Sent to the server as the string "1" when on and "0" when off.
		/// </summary>
		Switch reatribuirCliente;
		Button transferLeadButton;
		protected override void OnAppearing () {
			base.OnAppearing ();

		}


		GlobalSideMenuLayout _layout;
		Label nomeLabel;
		Label telefLabel;
		Label emailLabel;
		Label msgLabel;
		Label assuntoLabel;
		Label dataLabel;
		Label tipoLabel;
		Label referLabel;
		Label descricaoLabel;
		Label angariadorLabel;
		Lead thisLead;
		Image telefButton;
		Image emailButton;
		WebCalls webcalls;
		/// <summary>
		/// Translucent layer stacked over the whole page together with the activity indicator. It
		/// is shown while a transfer request is in progress.
		/// </summary>
		StackLayout loadingLayout;
		ActivityIndicator loading = new ActivityIndicator();


		/// <summary>
		/// Id of the selected entry, sent as the transfer target. It starts as an empty string
		/// until the picker's selection handler runs.
		/// </summary>
		string atribuicaoToSend;

		public	LeadsDetalhePage(Lead lead)
		{
			webcalls = new WebCalls();
			atribuicaoToSend = "";
			thisLead = lead;
			this.Title = lead.Tipo;
			BackgroundColor = Color.White;


			// Drawn at 0.8 opacity so the white background shows slightly through the photo.
			Image foto = new Image { Source = lead.ImovelFoto, Aspect=Aspect.AspectFill, IsOpaque = true, Opacity = 0.8 };
			Image im = new Image { Source = "shade_foto_imo.png", Aspect = Aspect.AspectFill, IsOpaque = true };
			RelativeLayout rl = new RelativeLayout{HorizontalOptions=LayoutOptions.FillAndExpand, HeightRequest=250 };

			Label titolo = new Label { Text =  lead.ImovelTitulo, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)), FontAttributes=FontAttributes.Bold };
			Label ubicazione = new Label { TextColor = Global.JALVIROSilverColor, HorizontalOptions = LayoutOptions.FillAndExpand, Text = lead.ImovelLocalizacao, FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))};
			Label price = new Label { TextColor = Color.White, Text = lead.Preco, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)), HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };


			referLabel = new Label { WidthRequest = 100, TextColor = Color.Silver, HorizontalOptions = LayoutOptions.EndAndExpand, Text = lead.RefImovel, FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

			StackLayout precoLayout = new StackLayout
			{
				Padding = 10,
				BackgroundColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand, Spacing=10,
				Children = { price }
			};

			StackLayout tituloRefLayout = new StackLayout
			{
				Orientation= StackOrientation.Vertical,
				HorizontalOptions  = LayoutOptions.FillAndExpand, VerticalOptions=LayoutOptions.EndAndExpand,
				Padding = new Thickness(0, 5), Spacing = 10,
				Children = { titolo, referLabel }
			};

			// Both the photo and precoLayout fill the whole 250-high RelativeLayout. precoLayout
			// is added second, so it draws on top, and its EndAndExpand options push the blue
			// price box to the bottom-right corner of the photo.
			rl.Children.Add(foto,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);
			rl.Children.Add (precoLayout,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			StackLayout imovelLayout = new StackLayout {
				BackgroundColor=Color.White, Padding=10, Spacing=5,
				Children = { rl, tituloRefLayout, ubicazione }};

			angariadorLabel = new Label { Text=lead.NomeAngariador, FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)), FontAttributes=FontAttributes.Bold  };

			nomeLabel = new Label { Text=lead.NomeCliente, FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)), FontAttributes=FontAttributes.Bold };
			telefLabel = new Label { Text = lead.NomeTelef, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)), TextColor= Global.JALVIROBlueColor };
			emailLabel = new Label { Text = lead.NomeEmail, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)) };
			msgLabel = new Label { Text=lead.Mensagem, FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)), VerticalOptions=LayoutOptions.Fill};
			// Date and time are joined with a single space, e.g. "12/03" and "14:30" give "12/03
			// 14:30".
			dataLabel = new Label {Text = lead.Data +" "+ lead.Hora, FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)), TextColor = Global.JALVIROSilverColor};

			tipoLabel = new Label { Text =  lead.Tipo, FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label))};


			telefButton = new Image { Source = "icon_call_blue.png", WidthRequest=40, HorizontalOptions=LayoutOptions.EndAndExpand };


			emailButton = new Image {
				Source="icon_send_message_blue.png", WidthRequest=40,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			TapGestureRecognizer tgr = new TapGestureRecognizer();
			tgr.Tapped += (s, e) =>
			{
				// The phone flow starts only when the label is not empty and OnTranslate finds a
				// dialable number in it.
				if (telefLabel.Text != "" && OnTranslate(telefLabel.Text))
				{
					PermissionsPhone(telefLabel.Text);
				}
			};
			telefButton.GestureRecognizers.Add(tgr);

			TapGestureRecognizer tgr2 = new TapGestureRecognizer();
			tgr2.Tapped += (s, e) =>
			{
				if (emailLabel.Text != "")
				{
					OnEmail(emailLabel.Text);
				}
			};
			emailButton.GestureRecognizers.Add(tgr2);

			StackLayout angTitleLayout = new StackLayout {
				Orientation= StackOrientation.Horizontal,
				Children = { angariadorLabel}
			};

			StackLayout telefNumberLayout = new StackLayout {
				Orientation= StackOrientation.Horizontal,
				Children = { telefLabel, telefButton}
			};

			StackLayout emailAdressLayout = new StackLayout {
				Orientation= StackOrientation.Horizontal,
				Children = { emailLabel, emailButton}
			};
			// Null or whitespace-only contact fields hide their icon, so those empty values can
			// never be tapped.
			if (String.IsNullOrWhiteSpace (telefLabel.Text))
				telefButton.IsVisible = false;
			if (String.IsNullOrWhiteSpace (emailLabel.Text))
				emailButton.IsVisible = false;

			atribuicao = new Picker { TextColor = Global.JALVIROBlueColor, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, Title = AppResources.AtribuirA };
			var agens = Global.database.GetAngariadores().ToList();
			atribuicao.ItemsSource = agens;
			atribuicao.ItemDisplayBinding = new Binding("Nome");
			// The selected item is cast back to AngariadorCache, because ItemsSource holds the
			// objects themselves and not the displayed names.
			atribuicao.SelectedIndexChanged += delegate(object sender, EventArgs e) {
				AngariadorCache ango = atribuicao.SelectedItem as AngariadorCache;
				atribuicaoToSend = ango.MyId;
			};
			// Setting the index after the handler is attached fires SelectedIndexChanged, so
			// atribuicaoToSend already holds the first entry's id even if the user never opens the
			// picker.
			atribuicao.SelectedIndex = 0;
			reatribuirCliente = new Switch { HorizontalOptions = LayoutOptions.Start };

			StackLayout switchLayout = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Children = { new Label { Text=AppResources.AtribuirCliente, VerticalTextAlignment = TextAlignment.Center }, reatribuirCliente },
				Spacing = 10
			};

			transferLeadButton = new Button {
				Text = AppResources.Enviar,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 50,
				FontSize = 18,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White,
				BorderRadius = 2,
			};
			Button cancelButton = new Button
			{
				Text = AppResources.Cancelar,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 50,
				FontSize = 18,
				BackgroundColor = Global.JALVIRORedColor,
				TextColor = Color.White,
				BorderRadius = 2,
			};

			StackLayout buttonslayout = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0, 0,0,0),
				Spacing = 5,
				Children = { transferLeadButton, cancelButton}

			};

			// Starts hidden. showTransfer and cancelButton swap its visibility with the
			// showTransfer button, so only one of the two is on screen at a time.
			StackLayout transferControlsLayout = new StackLayout
			{
				IsVisible = false,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = new Thickness(0, 10),
				Spacing = 20,
				Children = {atribuicao, switchLayout, buttonslayout}
			};

			Button showTransfer = new Button
			{
				Text = AppResources.TransferirLead,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 50,
				FontSize = 18,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White,
				BorderRadius = 2,
			};

			showTransfer.Clicked += delegate(object sender, EventArgs e) {
				showTransfer.IsVisible = false;
				transferControlsLayout.IsVisible = true;
			};

			cancelButton.Clicked += delegate(object sender, EventArgs e) {
				showTransfer.IsVisible = true;
				transferControlsLayout.IsVisible = false;
			};
			// The overlay is shown before TransferLead starts, because TransferLead only hides it
			// after its awaited calls return.
			transferLeadButton.Clicked += delegate(object sender, EventArgs e) {
				loading.IsRunning = true;
				loadingLayout.IsVisible = true;
				TransferLead();
			};

			// Stays hidden unless the permission check at the end of the constructor makes it
			// visible.
			StackLayout transferLayout = new StackLayout {
				IsVisible =false,
				VerticalOptions=LayoutOptions.EndAndExpand,
				Padding = new Thickness (0, 5), Spacing=10,
				Children = { showTransfer, transferControlsLayout }
			};

			// The transfer panel sits at the top of the scrolled content, above the client name.
			// Each information row is separated by a line.
			StackLayout contentLayout = new StackLayout{ Spacing=8.0, Padding=10,
				Children = { transferLayout, new MyLineSeparator(), nomeLabel, dataLabel, imovelLayout, new MyLineSeparator(),
					CreateRow(AppResources.NomeAngariador, angTitleLayout), new MyLineSeparator(),
					CreateRow(AppResources.PessoalTelefone, telefNumberLayout),  new MyLineSeparator(),
					CreateRow(AppResources.PessoalEmail,emailAdressLayout),  new MyLineSeparator(),
					CreateRow(AppResources.Mensagem,msgLabel) }
			};

			ScrollView sc = new ScrollView {Content = contentLayout };

			// The int overload of FromRgba uses a 0–255 scale, so alpha 50 is about 20% opacity
			// over a mid grey.
			loadingLayout = new StackLayout{ HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100,100,100,50) };
			loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
			loadingLayout.Children.Add(loading);

			RelativeLayout main = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

			main.Children.Add(sc,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			// Added after the scroll view, so it draws on top and covers the content whenever it
			// is visible.
			main.Children.Add(loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			loadingLayout.IsVisible = true;
			loading.IsRunning = true;
			Content = main;

			// The flag is compared as a string. Any value other than "1", including null, keeps
			// the transfer panel hidden.
			if (WebCalls.PermissaoLeads == "1") {
				transferLayout.IsVisible = true;
			}
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}


		/// <summary>
		/// async void, so callers cannot await it or catch its exceptions. An exception thrown by
		/// CheckLogged or reatribuirLead skips the lines that hide the overlay and leaves it covering
		/// the page.
		/// </summary>
		async public void TransferLead()
		{
			// If CheckLogged returns false, no request is sent and execution goes straight to
			// hiding the overlay.
			if (await Global.CheckLogged())
			{
				string reatribuir = "0";
				if (reatribuirCliente.IsToggled) {
					reatribuir = "1";
				}
				// Sends the lead id, the chosen target id and the "0"/"1" flag. The boolean result
				// chooses between the success alert and the error alert.
				if (await WebCalls.reatribuirLead(thisLead.Id, atribuicaoToSend, reatribuir)){
					await DisplayAlert (AppResources.Sucesso, AppResources.CorpoSuccessoCriarLeadAlerta, "Ok");
					// The page is popped without awaiting the animation. The two shared selections
					// in Global are then cleared.
					Navigation.PopAsync (true);
					Global.proprietarioEscolhido = null;
					Global.imovelEscolhido = null;
				}
				else {
					await DisplayAlert (AppResources.TituloErroAlerta, AppResources.CorpoErroCriarLeadAlerta, "Ok");
				}

			}
			// Reached after a success, a failure or a not-logged-in result, so the overlay is
			// hidden in each of these cases.
			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}


		/// <summary>
		/// Places a small silver caption above the given view in a vertical stack. It also sets the
		/// passed view's own HorizontalOptions to FillAndExpand, so the view is changed, not
		/// copied.
		/// </summary>
		private StackLayout CreateRow(string nome, View view) {
			view.HorizontalOptions = LayoutOptions.FillAndExpand;

			StackLayout stack = new StackLayout {Padding = 10, HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new Label{ Text = nome, FontSize=11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment=TextAlignment.Center},
					view
				}
			};
			return stack;
		}


		/// <summary>
		/// Replaces "+" with "00" and removes spaces before translating, e.g. "+351 912 345"
		/// becomes "00351912345". It returns true when ToNumber gives back a non-blank string. Only
		/// this test is used; dialing still uses the label's own text.
		/// </summary>
		private bool OnTranslate(string result)
		{
			string translatedNumber = Core.PhonewordTranslator.ToNumber(result.Replace("+", "00").Replace(" ",""));
			if (!string.IsNullOrWhiteSpace (translatedNumber))
			{
				return true;
			}
			return false;
		}


		/// <summary>
		/// Uses the platform IDialer registered with DependencyService. Spaces are removed but a
		/// leading "+" is kept. Nothing happens if no dialer is registered or the number is null.
		/// </summary>
		private async void OnCall(string t)
		{
			var dialer = DependencyService.Get<IDialer>();
			if (dialer != null && t != null)
			{
				dialer.Dial(t.Replace(" ", ""));
			}
		}



		/// <summary>
		/// Opens the composer with the subject and body taken from the resource strings. If the
		/// device reports it cannot send email, an alert is shown on the application's main page
		/// instead.
		/// </summary>
		private async void OnEmail(string e)
		{
			var email = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
			if (email.CanSendEmail)
			{
				email.SendEmail(e, AppResources.Assunto, AppResources.Mensagem);
			}
			else
				Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Acesso ao email falhou.", "Verifique que a sua aplicação de email está a funcionar corretamente.", "OK");
		}

		/// <summary>
		/// On Android, checks the Phone permission first. If it is not granted, it may show the
		/// rationale alert, then requests the permission and uses the status that comes back.
		/// Granted dials; Unknown does nothing; any other status shows the denied alert. On other
		/// platforms it dials directly. Any exception along the way shows a generic phone-access
		/// alert.
		/// </summary>
		async public void PermissionsPhone(string t)
		{
			try
			{
				if (Device.OS == TargetPlatform.Android)
				{
					var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Phone);
					if (status != PermissionStatus.Granted)
					{
						if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Phone))
						{
							await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoTelefoneAlerta, "OK");
						}

						var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Phone);
						// RequestPermissionsAsync returns a dictionary keyed by permission, so the
						// Phone entry is read from it to replace the earlier status.
						status = results[Plugin.Permissions.Abstractions.Permission.Phone];
					}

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
			catch (Exception)
			{
				await Application.Current.MainPage.DisplayAlert("Acesso ao telefone falhou.", "Verifique que a sua aplicação de telefone está a funcionar corretamente.", "OK");
			}
		}
	}
}
