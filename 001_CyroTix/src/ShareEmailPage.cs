/*
 * A Xamarin.Forms page that gathers a recipient, sender, optional copy address, language, subject
 * and message, then sends them through WebCalls.sendImoveisCombinacoesEmail. The constructor
 * builds the form and hides a loading overlay. OnAppearing shows the overlay and starts GetEmails,
 * which reads Global.combo.Emails after webcalls.getEntidadesContactos(entidade) succeeds and
 * fills the address picker. The send button checks the input and calls EnviarEmail, which sends
 * either a contact Id from the picker or the typed address, then leaves the page on success. Each
 * checkbox image carries its own on/off state in its file name, mirrored into a "0"/"1" string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix
{
	public class ShareEmailPage : ContentPage
	{
		ActivityIndicator loading = new ActivityIndicator();
		string entidade, imovel;
		Label clienteNome;
		Picker emailPicker;
		Picker idioma;
		Entry emailEntry, remetente, assunto, copiaRemetente;
		Editor mensagem;
		Image assinaturaCheck, copiaCheck;
		/// <summary>
		/// strFileName is shared by both tap handlers. assinaturaState and copiaState stay null
		/// until their box is first tapped, so EnviarEmail passes null for the signature flag if
		/// that box was never touched.
		/// </summary>
		string strFileName, assinaturaState, copiaState;
		StackLayout loadingLayout, hiddenEmailLayout, emailPickerLayout;
		WebCalls webcalls = new WebCalls();

		List<Contacto> emails;
		List<string> idiomas;

		public ShareEmailPage(string imo, string cliente, string nomeCliente, string emailRemetente, bool alterarRemetente, bool alterarAssinatura)
		{
			BackgroundColor = Color.White;
			entidade = cliente;
			imovel = imo;

			idiomas = new List<string>();
			idiomas.Add("Português");
			idiomas.Add("English");
			idiomas.Add("Deutsche");
			idiomas.Add("Français");
			idiomas.Add("Español");
			idiomas.Add("Italiano");
			idiomas.Add("Pусский");
			idiomas.Add("普通话");
			idiomas.Add("Nederlands");
			idiomas.Add("Svenska");

			emailEntry = new Entry { Text = "", HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };
			remetente = new Entry { Text = emailRemetente, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };

			// A disabled sender field still has its text sent by EnviarEmail.
			if (alterarRemetente == false)
			{
				remetente.IsEnabled = false;
			}

			copiaRemetente = new Entry { HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };
			assunto = new Entry { HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand };
			mensagem = new Editor { HeightRequest = 150, HorizontalOptions = LayoutOptions.FillAndExpand };

			hiddenEmailLayout = new StackLayout { Spacing = 5, Padding = 0 };
			hiddenEmailLayout.Children.Add(CreateRow(AppResources.NovoEmail + "*", emailEntry));
			hiddenEmailLayout.Children.Add(new MyLineSeparator());



			StackLayout hiddenCCLayout = new StackLayout { Spacing = 5, Padding = 0 };
			hiddenCCLayout.Children.Add(CreateRow(AppResources.CopiaRemetente, copiaRemetente));
			hiddenCCLayout.Children.Add(new MyLineSeparator());
			// The copy row starts hidden and is shown only while the copy checkbox is ticked, but
			// copiaRemetente.Text is sent whether or not the row is visible.
			hiddenCCLayout.IsVisible = false;

			Button enviar = new Button
			{
				Text = AppResources.Enviar,
				FontAttributes = FontAttributes.Bold,
				HeightRequest = 50,
				FontSize = 18,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White,
				BorderRadius = 2
			};

			assinaturaCheck = new Image { Source = "CheckboxPreta.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
			copiaCheck = new Image { Source = "CheckboxPreta.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };

			TapGestureRecognizer assinaturaTap = new TapGestureRecognizer();
			assinaturaTap.Tapped += (s, e) =>
			{
				// If the source is not a FileImageSource, strFileName keeps the name from the
				// previous tap of either checkbox.
				if (assinaturaCheck.Source is FileImageSource)
				{
					FileImageSource check = (FileImageSource)assinaturaCheck.Source;
					strFileName = check.File;
				}
				// Toggle by file name: CheckboxPreta.png becomes CheckboxPretaAtiva.png with state
				// "1", and a second tap returns it to "0". Any other file name leaves everything
				// unchanged.
				if (strFileName == "CheckboxPretaAtiva.png")
				{
					assinaturaCheck.Source = "CheckboxPreta.png";
					assinaturaState = "0";
				}
				else
				{
					if (strFileName == "CheckboxPreta.png")
					{
						assinaturaCheck.Source = "CheckboxPretaAtiva.png";
						assinaturaState = "1";
					}
				}
			};

			StackLayout check1Layout = new StackLayout { Spacing = 2, Padding = 0, Orientation = StackOrientation.Horizontal, Children = { assinaturaCheck, new Label { Text = AppResources.UsarAssinatura, FontSize = 14, TextColor = Color.Gray } } };
			check1Layout.GestureRecognizers.Add(assinaturaTap);
			StackLayout check1 =  new StackLayout { Padding = 0, Children = { check1Layout, new MyLineSeparator() } };

			TapGestureRecognizer copiaTap = new TapGestureRecognizer();
			copiaTap.Tapped += (s, e) =>
			{
				if (copiaCheck.Source is FileImageSource)
				{
					FileImageSource check = (FileImageSource)copiaCheck.Source;
					strFileName = check.File;
				}
				if (strFileName == "CheckboxPretaAtiva.png")
				{
					copiaCheck.Source = "CheckboxPreta.png";
					copiaState = "0";
					// Unticking also hides the copy address row; ticking shows it again.
					hiddenCCLayout.IsVisible = false;
				}
				else
				{
					if (strFileName == "CheckboxPreta.png")
					{
						copiaCheck.Source = "CheckboxPretaAtiva.png";
						copiaState = "1";
						hiddenCCLayout.IsVisible = true;
					}
				}
			};

			StackLayout check2Layout = new StackLayout { Spacing = 5, Padding = 0, Orientation = StackOrientation.Horizontal, Children = { copiaCheck, new Label { Text = AppResources.EnviarCopia, FontSize = 14, TextColor = Color.Gray } } };
			check2Layout.GestureRecognizers.Add(copiaTap);

			clienteNome = new Label { Text = nomeCliente, FontSize = 14, TextColor = Color.Gray };

			emailPicker = new Picker { HeightRequest = 50, WidthRequest = 150, SelectedItem = AppResources.Seleccione, Title = "Email" };
			emailPicker.SelectedIndexChanged += (sender, e) =>
			{
				// Index 0 is the "new email" entry, so only that choice reveals the typed address
				// row.
				if (emailPicker.SelectedIndex == 0)
				{
					hiddenEmailLayout.IsVisible = true;
				}
				else
				{
					hiddenEmailLayout.IsVisible = false;
				}
			};

			emailPickerLayout = new StackLayout { Spacing = 5, Padding = 0 };
			emailPickerLayout.Children.Add(CreateRow("Email*", emailPicker));
			emailPickerLayout.Children.Add(new MyLineSeparator());

			idioma = new Picker { TextColor = Global.JALVIROBlueColor, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 50, SelectedItem = AppResources.Idioma, Title = AppResources.Idioma };
			idioma.ItemsSource = idiomas;
			// Português at index 0 is the default. EnviarEmail sends "PT" for index 0 and "PT"
			// plus the index otherwise, e.g. English at index 1 gives "PT1".
			idioma.SelectedIndex = 0;

			enviar.Clicked += (sender, e) =>
			{
				// Shows an error when contacts exist, "new email" is chosen and the typed address
				// is invalid; when no contacts exist and the typed address is invalid; or when the
				// subject is blank. Example: with three contacts and index 2 chosen, only the
				// subject is checked. The message and copy address are never checked.
				if ((emailPicker.Items.Count() > 1 && emailPicker.SelectedIndex == 0 && Global.IsValidEmail(emailEntry.Text) == false) || ((emailPicker.Items.Count() <= 1 && Global.IsValidEmail(emailEntry.Text) == false) || string.IsNullOrWhiteSpace(assunto.Text)))
				{
					DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposAlerta + "(*)", "Ok");
				}
				else
				{
					EnviarEmail();
				}
			};

			var info = new ScrollView
			{
				Content = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = 20,
					Spacing = 15,
					Children = {
						new StackLayout{ Children = {
								new Label{ Text = AppResources.InfoCliente, FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)), TextColor = Color.Black,FontAttributes=FontAttributes.Bold,}
							}},
						CreateRow(AppResources.Nome, clienteNome),
						new MyLineSeparator(),
						emailPickerLayout,
						hiddenEmailLayout,
						new StackLayout{ Children = {
								new Label{ Text = "Email", FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)), TextColor = Color.Black,FontAttributes=FontAttributes.Bold,}
							}},
						CreateRow(AppResources.Remetente, remetente),
						new MyLineSeparator(),
						check2Layout,
						new MyLineSeparator(),
						hiddenCCLayout,
						CreateRow(AppResources.Idioma, idioma),
						new MyLineSeparator(),
						CreateRow(AppResources.Assunto + "*", assunto),
						new MyLineSeparator(),
						CreateRow(AppResources.Mensagem, mensagem),
						new MyLineSeparator(),
						check1,
						enviar

					}
				}
			};

			StackLayout mainLayout = new StackLayout
			{
				Spacing = 0,
				Children = { info }
			};

			// The overlay's alpha is 0, so it is see-through. Its purpose is to cover the form
			// while the spinner runs.
			loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100, 100, 100, 0) };
			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};
			loadingLayout.Children.Add(loading);

			var parent = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			parent.Children.Add(mainLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((p) => { return p.Width; }),
				Constraint.RelativeToParent((p) => { return p.Height; })
			);

			// This is added after mainLayout so it lies on top at full size and takes touches
			// while visible.
			parent.Children.Add(loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((p) => { return p.Width; }),
				Constraint.RelativeToParent((p) => { return p.Height; })
			);

			Content = parent;

			// The signature checkbox is shown only when alterarAssinatura is true; otherwise
			// assinaturaState stays null.
			if (alterarAssinatura == true)
			{
				check1.IsVisible = true;
			}
			else
			{
				check1.IsVisible = false;
			}


			// The overlay starts hidden; OnAppearing shows it again every time the page appears.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			loadingLayout.IsVisible = true;
			loading.IsRunning = true;
			// The shared list is reset on each appearance, before GetEmails reads it, so the
			// picker is rebuilt every time the page is shown.
			Global.combo.Emails = new List<Contacto>();
			GetEmails();
		}

		/// <summary>
		/// async void means OnAppearing does not wait for this method. The overlay is hidden at the
		/// end on every path that returns normally, including a failed login check.
		/// </summary>
		public async void GetEmails()
		{
			if (await Global.CheckLogged())
			{
				if (await webcalls.getEntidadesContactos(entidade))
				{
					emails = null;
					// emails holds the same list reference that EnviarEmail indexes with the
					// picker offset.
					emails = Global.combo.Emails;
					// Index 0 is always the "new address" option, so picker index i maps to
					// emails[i - 1]. EnviarEmail relies on this offset. The items of an earlier
					// appearance go first.
					emailPicker.Items.Clear();
					emailPicker.Items.Add(AppResources.NovoEmail);

					for (int i = 0; i < Global.combo.Emails.Count; i++)
					{
						emailPicker.Items.Add(Global.combo.Emails[i].Valor);
						// The selection moves on each pass. The block below then settles it on
						// index 1, the first contact, e.g. items [new, a, b] end with a selected.
						emailPicker.SelectedIndex = i + 1;
					}
					if (emailPicker.Items.Count() > 1)
					{
						emailPicker.SelectedIndex = 1;
					}
					else
					{
						// With no contacts, only the typed address row is shown, and the send
						// check takes its Count <= 1 branch.
						emailPickerLayout.IsVisible = false;
						hiddenEmailLayout.IsVisible = true;
					}
				}
				else
				{
					// When fetching contacts fails, the page falls back to typed-address entry.
					emailPickerLayout.IsVisible = false;
					hiddenEmailLayout.IsVisible = true;
				}
				Global.isLoadingList = false;
			}

			loading.IsRunning = false;
			loadingLayout.IsVisible = false;
		}

		public async void EnviarEmail()
		{
			if (await Global.CheckLogged())
			{
				string idContacto = "";
				string emailEnviar = "";
				string traducao = "";

				// A picked contact sends its Id with an empty address. Otherwise the typed address
				// is sent with an empty Id. Example: SelectedIndex 2 sends emails[1].Id.
				if (emailPicker.Items.Count() > 1 && emailPicker.SelectedIndex > 0)
				{
					idContacto = emails[emailPicker.SelectedIndex - 1].Id;
				}
				else
				{
					emailEnviar = emailEntry.Text;
				}
				if (idioma.SelectedIndex > 0)
				{
					traducao = idioma.SelectedIndex.ToString();
				}

				// The entity and property ids come from Global.combo, not from the constructor's
				// entidade and imovel fields.
				if (await webcalls.sendImoveisCombinacoesEmail(Global.combo.IdEntidade, idContacto, Global.combo.IdImovel, emailEnviar, remetente.Text, copiaRemetente.Text, assunto.Text, mensagem.Text, "PT" + traducao, assinaturaState))
				{
					await DisplayAlert(AppResources.Sucesso, "", "Ok");
					// The page is popped only on success. On failure the user stays on the form
					// with the entered data intact.
					await Navigation.PopAsync(true);
				}
				else
				{
					await DisplayAlert(AppResources.TituloErroAlerta, "", "Ok");
				}
			}
		}

		/// <summary>
		/// Stacks a small grey caption above the given view. It also sets the view's
		/// HorizontalOptions to FillAndExpand, overriding whatever the caller set.
		/// </summary>
		StackLayout CreateRow(string nome, View view)
		{
			view.HorizontalOptions = LayoutOptions.FillAndExpand;

			return new StackLayout
			{
				Padding = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center },
					view
				}
			};
		}
	}
}
