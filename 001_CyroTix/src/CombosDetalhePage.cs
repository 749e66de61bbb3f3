/*
 * Shows the detail of one record that links a property to a client. The constructor builds a
 * scrollable page with a translucent loading overlay on top and then starts GetCombosDetalhe
 * without awaiting it. That method checks the login, fetches the record by id, and then copies
 * values from the shared Global.combo object into the labels and visibility flags. The tap
 * handlers, the toolbar command and AddSelecao also read Global.combo, at the moment they run, so
 * they use whatever that object holds then.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace CyroTix
{
	public class CombosDetalhePage : ContentPage
	{
		/// <summary>
		/// Spinner shown inside loadingLayout. It runs from construction until GetCombosDetalhe
		/// finishes its logged-in branch.
		/// </summary>
		private ActivityIndicator loading = new ActivityIndicator();
		/// <summary>
		/// One instance serves both the detail fetch and the add-selection call.
		/// </summary>
		WebCalls webcalls = new WebCalls();

		/// <summary>
		/// Stays without a source unless the fetched record has a non-blank UrlFoto.
		/// </summary>
		private Image backgroundHeader;

		/// <summary>
		/// Several of these start with placeholder text. Each keeps it whenever the matching
		/// Global.combo field comes back null, empty or whitespace.
		/// </summary>
		Label titulo, morada, valor, referLabel, tipoL, tipologiaL, nQuartosL, objectivoL, estadoL, precoL, paisL, distritoL, concelhoL, freguesiaL, cliente, angariadorImovel, angariadorCliente;
		StackLayout loadingLayout;
		Image emailButton, goToImovel, goToCliente;

		/// <summary>
		/// The id is only forwarded to GetCombosDetalhe. The whole layout is built before the fetch
		/// starts, so the fields exist when the results arrive.
		/// </summary>
		public CombosDetalhePage(string id)
		{
			Title = AppResources.Combinacoes;
			BackgroundColor = Color.White;

			backgroundHeader = new Image { Aspect = Aspect.AspectFill, IsOpaque = true, Opacity = 0.8 };

			var sombra = new Image { Source = "shade_foto_imo.png", Aspect = Aspect.AspectFill, IsOpaque = true };


			// A fixed 250-unit header in which children are placed by constraints rather than
			// stacked.
			RelativeLayout backimagelayout = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 250 };


			titulo = new Label { Text = "Apartment T2", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold };

			valor = new Label
			{
				Text = "150.000€",
				TextColor = Color.White,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				FontAttributes = FontAttributes.Bold
			};

			referLabel = new Label { Text = "Ref. n. 123573", WidthRequest = 100, TextColor = Color.Silver, FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)) };

			var goImovelTapped = new TapGestureRecognizer();
			goImovelTapped.Tapped += (sender, e) =>
			{
				// Reads Global.combo.IdImovel when tapped, not when the page was built. The arrow
				// may be hidden later by GetCombosDetalhe.
				Navigation.PushAsync(new ImovelDetalhePage(Global.combo.IdImovel, "0"), true);
			};
			goToImovel = new Image { Source = "arrowIconBlue.png", HeightRequest = 40, WidthRequest = 40, HorizontalOptions = LayoutOptions.EndAndExpand };
			goToImovel.GestureRecognizers.Add(goImovelTapped);


			// A blue box holding the price. The EndAndExpand options push it to the bottom-right
			// of the full-size area it is given in the header.
			StackLayout bottomlabels = new StackLayout { Padding = 10, BackgroundColor = Global.JALVIROBlueColor, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Spacing = 10, Children = { valor } };

			StackLayout topfixedoptions = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Padding = new Thickness(0, 5), Spacing = 10, Children = { new StackLayout { Children = { titulo, referLabel } }, goToImovel } };


			var mailButtonCallEvent = new TapGestureRecognizer();

			mailButtonCallEvent.Tapped += (s, e) =>
			{
				// Every argument comes from Global.combo at tap time. The button is hidden unless
				// DifundirImovelEmail is "1".
				Navigation.PushAsync(new ShareEmailPage(Global.combo.IdImovel, Global.combo.IdEntidade, Global.combo.NomeCliente, Global.combo.RemetenteEmail, Global.combo.EditaRemetente, Global.combo.AlterarAssinatura), true);
			};

			emailButton = new Xamarin.Forms.Image { Source = "icon_send_message_blue.png", HeightRequest = 40, WidthRequest = 40 };

			emailButton.GestureRecognizers.Add(mailButtonCallEvent);

			StackLayout emailButtonLayout = new StackLayout { HorizontalOptions = LayoutOptions.End, Orientation = StackOrientation.Vertical, Children = {  emailButton } };


			// Children added later in a RelativeLayout draw above earlier ones, so the image goes
			// first and the price box and email button sit over it.
			backimagelayout.Children.Add(backgroundHeader, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
			backimagelayout.Children.Add(bottomlabels, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
			// X is the parent width minus 50, for a 45-wide box. With a 400-wide header it spans
			// 350 to 395, leaving 5 units at the right edge.
			backimagelayout.Children.Add(emailButtonLayout, Constraint.RelativeToParent((parent) => parent.Width - 50), Constraint.Constant(10), Constraint.Constant(45), Constraint.Constant(45));



			var mainStack = new StackLayout { BackgroundColor = Color.White, Padding = 10, Spacing = 5, Children = { backimagelayout, topfixedoptions } };

			precoL = new Label { Text = AppResources.Preco, FontSize = 16, FontAttributes = FontAttributes.Bold };

			tipoL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			tipologiaL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };


			StackLayout tipoLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { tipoL, tipologiaL } };

			// The "0 - 0" placeholder matches the min - max format GetCombosDetalhe writes later.
			nQuartosL = new Label { Text = "0 - 0", FontSize = 14, TextColor = Color.Gray };
			objectivoL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			estadoL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };

			precoL = new Label { Text = "0 - 0", FontSize = 14, TextColor = Color.Gray };

			paisL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			distritoL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			concelhoL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			freguesiaL = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };


			cliente = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };



			var goClienteTapped = new TapGestureRecognizer();
			goClienteTapped.Tapped += (sender, e) =>
			{
				Navigation.PushAsync(new EntidadeDetailPage(Global.combo.IdEntidade, "0", "0"), true);
			};
			goToCliente = new Image { Source = "arrowIconBlue.png", HeightRequest = 40, WidthRequest = 40, HorizontalOptions = LayoutOptions.EndAndExpand };
			goToCliente.GestureRecognizers.Add(goClienteTapped);

			// The client name and the arrow to the client's page share one horizontal row.
			StackLayout clienteLayout = new StackLayout { Padding = 15, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { cliente, goToCliente } };

			angariadorImovel = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };
			angariadorCliente = new Label { Text = "", FontSize = 14, TextColor = Color.Gray };


			// The sections are stacked in this order: header, recruiters, client, then the
			// client's preference rows, each separated by a line.
			StackLayout formContent = new StackLayout { Padding = new Thickness(5, 10), Spacing = 10, Children = {
					mainStack,
					new MyLineSeparator(),
					new StackLayout{
						Padding = new Thickness (10, 15),
						Children = {
							new Label {
								Text = AppResources.Angariadores,
								FontSize = 20,
								FontAttributes = FontAttributes.Bold
							},
						}
					},
					CreateRow(AppResources.Imovel, angariadorImovel),
					new MyLineSeparator (),
					CreateRow(AppResources.Cliente, angariadorCliente),
					new MyLineSeparator (),
					new StackLayout{
						Padding = new Thickness (10, 15),
						Children = {
							new Label {
								Text = AppResources.Cliente,
								FontSize = 20,
								FontAttributes = FontAttributes.Bold
							},
						}
					},
					clienteLayout,
					new MyLineSeparator(),
					new StackLayout{
						Padding = new Thickness (10, 15),
						Children = {
							new Label {
								Text = AppResources.PreferenciaDoCliente,
								FontSize = 20,
								FontAttributes = FontAttributes.Bold
							},
						}
					},

					CreateRow(AppResources.TipoImovel, tipoLayout),
					new MyLineSeparator(),
					CreateRow(AppResources.Quartos, nQuartosL),
					new MyLineSeparator(),
					CreateRow(AppResources.Objectivo, objectivoL),
					new MyLineSeparator(),
					CreateRow(AppResources.Estado, estadoL),
					new MyLineSeparator(),
					CreateRow(AppResources.Preco, precoL),
					new MyLineSeparator(),
					CreateRow(AppResources.Pais, paisL),
					new MyLineSeparator(),
					CreateRow(AppResources.Distrito, distritoL),
					new MyLineSeparator(),
					CreateRow(AppResources.Concelho, concelhoL),
					new MyLineSeparator(),
					CreateRow(AppResources.Freguesia, freguesiaL),
					new MyLineSeparator(),

				}
			};

			var cont = new ScrollView { Content = formContent };

			// Alpha 50 on the 0–255 scale gives a faint grey wash. The overlay covers the content
			// while loading.
			loadingLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(100, 100, 100, 50) };

			loading.HorizontalOptions = LayoutOptions.CenterAndExpand;
			loading.VerticalOptions = LayoutOptions.CenterAndExpand;
			loadingLayout.Children.Add(loading);

			var relativeContent = new RelativeLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			relativeContent.Children.Add(cont, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
			// Added after the scroll view so it draws on top of it at the same full size.
			relativeContent.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => parent.Width), Constraint.RelativeToParent((parent) => parent.Height));
			// The overlay starts visible and running because the fetch begins at the end of this
			// constructor.
			loadingLayout.IsVisible = true;
			loading.IsRunning = true;
			Content = relativeContent;

			// Started without await. The fields below are filled in whenever the web call
			// completes; the overlay stays up until then.
			GetCombosDetalhe(id);

		}
		#region Overrides
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		#endregion
		/// <summary>
		/// Declared async void, so the constructor cannot await it or observe its exceptions. It
		/// updates the UI after each await and hides the overlay only when the login check passes,
		/// whether or not the fetch succeeded.
		/// </summary>
		public async void GetCombosDetalhe(string id)
		{
			if (await Global.CheckLogged())
			{
				if (await webcalls.getImoveisCombinacoesShow(id))
				{
					// Defaults so that a blank bound still prints as 0 in the ranges built at the
					// end.
					string minquartos = "0";
					string maxquartos = "0";
					string minpreco = "0";
					string maxpreco = "0";

					if (!string.IsNullOrWhiteSpace(Global.combo.UrlFoto))
					{
						backgroundHeader.Source = Global.combo.UrlFoto;
					}

					if (!string.IsNullOrWhiteSpace(Global.combo.Preco))
					{
						// The euro sign is appended to the raw string, so "150000" shows as
						// "150000€".
						valor.Text = Global.combo.Preco + "€";
					}

					if (!string.IsNullOrWhiteSpace(Global.combo.Titulo))
					{
						titulo.Text = Global.combo.Titulo;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.Ref))
					{
						referLabel.Text = Global.combo.Ref;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeTipo))
					{
						tipoL.Text = Global.combo.PrefNomeTipo;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeTipologia))
					{
						tipologiaL.Text = Global.combo.PrefNomeTipologia;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeObjectivos))
					{
						objectivoL.Text = Global.combo.PrefNomeObjectivos;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeEstados))
					{
						estadoL.Text = Global.combo.PrefNomeEstados;
					}					
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomePais))
					{
						paisL.Text = Global.combo.PrefNomePais;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeDistrito))
					{						
						distritoL.Text = Global.combo.PrefNomeDistrito;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeConcelho))
					{
						concelhoL.Text = Global.combo.PrefNomeConcelho;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNomeFreguesias))
					{
						freguesiaL.Text = Global.combo.PrefNomeFreguesias;
					}
					// The room and price bounds are collected into locals and only joined into
					// range text after all the checks.
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNQuartosMin))
					{
						minquartos = Global.combo.PrefNQuartosMin;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefNQuartosMax))
					{
						maxquartos = Global.combo.PrefNQuartosMax;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefPrecoMin))
					{
						minpreco = Global.combo.PrefPrecoMin;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.PrefPrecoMax))
					{
						maxpreco = Global.combo.PrefPrecoMax;
					}
					
					if (!string.IsNullOrWhiteSpace(Global.combo.NomeAngariadorCliente))
					{
						angariadorCliente.Text = Global.combo.NomeAngariadorCliente;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.NomeAngariadorImovel))
					{
						angariadorImovel.Text = Global.combo.NomeAngariadorImovel;
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.NomeCliente))
					{
						cliente.Text = Global.combo.NomeCliente;
					}
					// Visibility changes only when EditaImovel is non-blank. A blank value leaves
					// the arrow in its default visible state.
					if (!string.IsNullOrWhiteSpace(Global.combo.EditaImovel))
					{
						if(Global.combo.EditaImovel == "1")
						{
							goToImovel.IsVisible = true;
						}
						else
						{
							goToImovel.IsVisible = false;
						}
					}
					if (!string.IsNullOrWhiteSpace(Global.combo.EditaCliente))
					{
						// Value "1" both shows the client arrow and adds a toolbar item. That item
						// asks for confirmation before calling AddSelecao. Any other non-blank
						// value hides the arrow and adds no item.
						if (Global.combo.EditaCliente == "1")
						{
							goToCliente.IsVisible = true;
							ToolbarItems.Add(new ToolbarItem
							{
								Icon = "Mais.png",
								Name = "Add. Selecção",
								Command = new Command(async () =>
								{
									if (await DisplayAlert(AppResources.TituloAvisoAlerta, AppResources.CertezaSelecaoAlerta, AppResources.RespostaPositiva, AppResources.RespostaNegativa))
									{
										AddSelecao();
									}

								})
							});
						}
						else
						{
							goToCliente.IsVisible = false;
						}
					}
					// There is no blank check here, so null, empty or any value other than "1"
					// hides the email button.
					if (Global.combo.DifundirImovelEmail == "1")
					{
						emailButton.IsVisible = true;
					}
					else
					{
						emailButton.IsVisible = false;
					}

					

					
					// With PrefNQuartosMin "2" and PrefNQuartosMax blank, this yields "2 - 0".
					nQuartosL.Text = minquartos + " - " + maxquartos;
					// With bounds "100000" and "250000", this shows "100000 - 250000 €".
					precoL.Text = minpreco + " - " + maxpreco + " €";
				}
				
				// Reached after a failed fetch as well, so the placeholders stay visible without
				// the overlay.
				loadingLayout.IsVisible = false;
				loading.IsRunning = false;
			}
		}
		/// <summary>
		/// Sends Global.combo.Id to the add-selection call and reports the outcome in an alert with
		/// an empty message. It is reached only from the confirmed toolbar command.
		/// </summary>
		public async void AddSelecao()
		{
			if (await Global.CheckLogged())
			{
				// A true result counts as success. A false result shows the error title instead.
				if (await webcalls.getImoveisCombinacoesAddSelecao(Global.combo.Id))
				{
					await DisplayAlert(AppResources.Sucesso, "", "Ok");
				}
				else
				
				{					
					await DisplayAlert(AppResources.TituloErroAlerta, "", "Ok");
				}
			}
			// Runs even when the login check fails. It does not show the overlay first, so here it
			// only makes sure the overlay is hidden.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}
		/// <summary>
		/// Builds a vertical row with a small silver caption above the given view. It also changes
		/// the passed view's HorizontalOptions to fill the row width.
		/// </summary>
		StackLayout CreateRow(string nome, View view)
		{
			view.HorizontalOptions = LayoutOptions.FillAndExpand;

			return new StackLayout { Padding = 10, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new Label { Text = nome, FontSize = 11, TextColor = Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center }, view } };
		}
	}
}
