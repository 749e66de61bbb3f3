/*
 * Builds a form page for creating a record, with entries grouped under three headed sections, a
 * reference row and Save/Cancel buttons. The form sits in a scroll view below a fixed header whose
 * hamburger button opens and closes a side menu panel. A switch controls the reference entry:
 * turning it on locks the entry and calls GetNewRef, and turning it off unlocks and clears it.
 * CreateRow lays out a label on the left with a control pushed to the right edge.
 */
using System;

using Xamarin.Forms;

namespace CyroTix
{
    public class ImoveisCriarPage : ContentPage
	{
		GlobalSideMenuLayout _layout;
	
		/// <summary>
		/// The controls are kept as fields, not locals, so that code outside the constructor, such
		/// as the switch handler, can reach them.
		/// </summary>
		Entry referencia, nome;
		Entry telefone, teleemprego, email, morada1, morada2, morada3, codpostal, localidade;
		Entry nomefiscal, nif, responsavelfinanceiro, telefonefinanceiro, emailfinanceiro, banco, balcao;
		Entry conta;
		Entry cae, empresa;
		Picker tipoempresa;
		Switch refSwitch;
		/// <summary>
		/// Each block holds one section's inputs and sits in the page stack right after the heading
		/// for that section.
		/// </summary>
		StackLayout refBlock, mainBlock, financialBlock, extraBlock;
		public ImoveisCriarPage()
		{
			Title = AppResources.Criar;
			BackgroundColor = Color.White;
			nome = new Entry { Placeholder = AppResources.Nome };
			telefone = new Entry { Placeholder = AppResources.Telefone };
			teleemprego = new Entry { Placeholder = AppResources.EmpregoTelefone };
			email = new Entry { Placeholder = "Email" };
			morada1 = new Entry { Placeholder = AppResources.Morada1 };
			morada2 = new Entry { Placeholder = AppResources.Morada2 };
			morada3 = new Entry { Placeholder = AppResources.Morada3 };
			codpostal = new Entry { Placeholder = AppResources.CodigoPostal };
			localidade = new Entry { Placeholder = AppResources.Localidade };
			nomefiscal = new Entry { Placeholder = AppResources.NomeFiscal };
			nif = new Entry { Placeholder = AppResources.Contribuinte };
			responsavelfinanceiro = new Entry { Placeholder = AppResources.ResponsavelFinanceiro };
			telefonefinanceiro = new Entry { Placeholder = AppResources.TelefFinanceiro };
			emailfinanceiro = new Entry { Placeholder = AppResources.EmailFinanceiro };
			banco = new Entry { Placeholder = "" };
			balcao = new Entry { Placeholder = "Balcão" };
			conta = new Entry { Placeholder = "Conta" };
			cae = new Entry { Placeholder = "CAE" };
			empresa = new Entry { Placeholder = "Empresa" };
			tipoempresa = new Picker();
			var criarBtn = new Button
			{
				Text = AppResources.Guardar,
				WidthRequest = 120,
				FontSize = 15,
				BackgroundColor = Global.headerRedColor,
				TextColor = Color.White,
				BorderRadius = 2
			};
			var CancelBtn = new Button
			{
				Text = AppResources.Cancelar,
				WidthRequest = 120,
				FontSize = 15,
				BackgroundColor = Global.GrayColor,
				TextColor = Color.White,
				BorderRadius = 2
			};
			var buttons = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				Children = {
					criarBtn,
					CancelBtn
				}
			};
			referencia = new Entry { Placeholder = AppResources.Referencia};
			refSwitch = new Switch();
			// While the switch is on, the reference entry is disabled so typed and automatic
			// values cannot mix. Turning it off re-enables the entry and clears any value left
			// from the automatic mode.
			refSwitch.Toggled += (object sender, ToggledEventArgs e) =>
			{
				if (refSwitch.IsToggled)
				{
					referencia.IsEnabled = false;
					// GetNewRef is async void and is not awaited, so the handler returns without
					// waiting for it to finish.
					GetNewRef();


				}
				else
				{
					referencia.IsEnabled = true;
					referencia.Text = "";
				}
			};

			// The effect is looked up by its registered group and export name, joined by a dot.
			refSwitch.Effects.Add(Effect.Resolve("EffectsSample.BlueSwitchEffect"));
			// The switch goes on a CreateRow line with its caption, and the reference entry it
			// controls sits directly below.
			refBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children = {
					CreateRow(AppResources.ReferenciaAutomatica, refSwitch),
					referencia
				}
			};
			mainBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children = {
					nome,
					telefone,
					teleemprego,
					email,
					morada1,
					codpostal,
					localidade
				}
			};
			// All three section headings use the same pattern: an 18-point label above a
			// separator, with padding 20 and spacing 15.
			var sbl1 = new Label { Text = AppResources.DadosPrincipais, FontSize = 18 };
			var ssl1 = new StackLayout
			{
				Padding = 20,
				Orientation = StackOrientation.Vertical,
				Spacing = 15,
				Children = {
					sbl1,
					new MyLineSeparator(){}
				}
			};

			financialBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children = { nif, responsavelfinanceiro, telefonefinanceiro, emailfinanceiro}

			};
			var sbl2 = new Label { Text = AppResources.DadosFinanceiros, FontSize = 18 };
			var ssl2 = new StackLayout
			{
				Padding = 20,
				Orientation = StackOrientation.Vertical,
				Spacing = 15,
				Children = {
					sbl2,
					new MyLineSeparator(){}
				}
			};
			extraBlock = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 20,
				Padding = 20,
				Children = { cae, empresa, tipoempresa }
			};
			var sbl3 = new Label { Text = AppResources.DadosAdicionais, FontSize = 18 };
			var ssl3 = new StackLayout
			{
				Padding = 20,
				Orientation = StackOrientation.Vertical,
				Spacing = 15,
				Children = {
					sbl3,
					new MyLineSeparator(){}
				}
			};
			ScrollView sc = new ScrollView();
			// Child order sets the on-screen order: each heading comes before its block, and the
			// buttons come last.
			var st = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 30,
				Spacing = 10,
				Children = {
					ssl1,
					refBlock,
					mainBlock,
					ssl2,
					financialBlock,
					ssl3,
					extraBlock,
					buttons
				}
			};
			sc.Content = st;
			_layout = new GlobalSideMenuLayout();
			var hamburgerButton = new Button
			{
				HorizontalOptions = LayoutOptions.Start,
				Image = "icon_hamburger.png",
				BackgroundColor = Color.Transparent,
				WidthRequest = 40,
			};
			// Flips PanelShowing first and then calls AnimatePanel, so each tap alternates between
			// showing and hiding the panel.
			hamburgerButton.Clicked += (object sender, EventArgs e1) =>
			{
				_layout.PanelShowing = !_layout.PanelShowing;
				_layout.AnimatePanel();
			};

			var headerStack = new StackLayout
			{
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 10,
				Spacing = 10,
				Children = { hamburgerButton }
			};
			// The header sits outside the ScrollView, so it stays in place while the form scrolls.
			// Spacing 0 keeps the header flush against the form.
			var pageContent = new StackLayout
			{
				Spacing = 0,
				Children = {
					headerStack,
					sc
				}
			};
			Content = pageContent;
		}
			/// <summary>
			/// This changes the passed view's HorizontalOptions to EndAndExpand. Because the row
			/// fills the width, the view is pushed to the right edge and the label stays at the
			/// start. For example, refSwitch ends up at the far right of its caption row.
			/// </summary>
			StackLayout CreateRow(string nome, View view)
		{
			view.HorizontalOptions = LayoutOptions.EndAndExpand;
			var sl = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = {
					new Label { Text = nome, FontSize= 12, HorizontalOptions = LayoutOptions.Start,
								VerticalTextAlignment = TextAlignment.Center }
				}
			};
			sl.HorizontalOptions = LayoutOptions.FillAndExpand;
			sl.Children.Add(view);
			return sl;
		}
		public async void GetNewRef()
		{
	
		}

	}
}
