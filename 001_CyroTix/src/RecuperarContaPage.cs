/*
 * Builds a password recovery screen that asks for a company identifier and an email, then sends
 * them through WebCalls.semPass when the send button is pressed. The constructor puts the form, a
 * full-screen background image and a translucent loading overlay into one RelativeLayout, and
 * wires up the two buttons. The send handler checks both fields, shows the overlay and starts
 * RecoverPass without awaiting it. RecoverPass hides the overlay again when the call finishes, and
 * on success closes the page. Both paths share and toggle the loadingLayout and loading fields.
 */
using System;

using Xamarin.Forms;

namespace CyroTix
{
	public class RecuperarContaPage : ContentPage
	{
		Button enviar;
		Button cancelar;
		/// <summary>
		/// The constructor replaces this first indicator. The click handler reads the field when
		/// the button is tapped, so it works with the indicator placed in the overlay.
		/// </summary>
		ActivityIndicator loading = new ActivityIndicator();
		WebCalls webcalls;
		Label information;

		Entry email;
		Entry empresa;

		StackLayout loadingLayout;

		/// <summary>
		/// empresatext fills in the company entry unless it is null, empty or only whitespace, in
		/// which case the placeholder shows.
		/// </summary>
		public RecuperarContaPage(string empresatext)
		{
			webcalls = new WebCalls();

			information = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = AppResources.DescRecuperarPass,
				FontSize = 12,
				TextColor = Color.Silver,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			StackLayout Informacao = new StackLayout
			{
				Padding = new Thickness(5, 0),
				Orientation = StackOrientation.Horizontal,
				Children = {
					information
				}
			};

			empresa = new Entry
			{
				TextColor = Color.White,
				PlaceholderColor = Color.White,
				BackgroundColor = Color.Transparent,
				Placeholder = AppResources.IdEmpresaPlaceholder,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			if (!string.IsNullOrWhiteSpace(empresatext))
			{
				empresa.Text = empresatext;
			}

			Frame empresaFrame = new Frame
			{
				BackgroundColor = Color.Transparent,
				CornerRadius = 0,
				Padding = 10,
				OutlineColor = Color.FromRgba(240, 240, 240, 40),
				Content = new StackLayout
				{
					Padding = new Thickness(5, 0),
					Orientation = StackOrientation.Horizontal,
					Children = {
						new Image {
							Source = "Login_icon_empresa.png"
						},
						empresa
					}
				}
			};

			email = new Entry
			{
				TextColor = Color.White,
				PlaceholderColor = Color.White,
				BackgroundColor = Color.Transparent,
				Placeholder = "Email",
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			Frame emailFrame = new Frame
			{
				BackgroundColor = Color.Transparent,
				CornerRadius = 0,
				Padding = 10,
				OutlineColor = Color.FromRgba(240, 240, 240, 40),
				Content = new StackLayout
				{
					Padding = new Thickness(5, 0),
					Orientation = StackOrientation.Horizontal,
					Children = {
						new Image {
							Source = "Login_icon_username.png"
						},
						email
					}
				}
			};

			enviar = new Button
			{
				Text = AppResources.Enviar,
				FontSize = 18,
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = Global.JALVIROBlueColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.White,
				// Define a bordar do botao
				BorderRadius = 0
			};

			// Both fields must hold non-whitespace text, or an alert is shown and no request is
			// made. RecoverPass is async void, so this handler returns at once while the request
			// runs, and the overlay stays visible until RecoverPass clears it.
			enviar.Clicked += (sender, e) =>
			{
				if (!string.IsNullOrWhiteSpace(email.Text) && !string.IsNullOrWhiteSpace(empresa.Text))
				{
					loadingLayout.IsVisible = true;
					loading.IsRunning = true;
					RecoverPass();
				}
				else
				{
					DisplayAlert(AppResources.TituloFaltaCamposAlerta, AppResources.CorpoFaltaCamposAlerta, "Ok");
				}
			};

			cancelar = new Button
			{
				BackgroundColor = Color.Transparent,
				Text = AppResources.Cancelar,
				TextColor = Color.White,
				FontSize = 12
			};

			cancelar.Clicked += (sender, e) =>
			{
				// Closing pops the modal stack, so the page is expected to have been pushed
				// modally.
				Navigation.PopModalAsync(true);
			};

			Label version = new Label
			{
				Text = "v.1.4.6",
				BackgroundColor = Color.Transparent,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.Silver,
				FontSize = 12,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			StackLayout linksStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 20,
				Children = {
					new Image {
						// The logo is two thirds of App.ScreenWidth wide, for example 240 units on
						// a screen 360 units wide.
						Source = "logo.png",
						WidthRequest = 2 * App.ScreenWidth / 3,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand
					}
				}
			};

			StackLayout entriesStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.EndAndExpand,
				Padding = 0,
				Spacing = 10,
				Children =
				{
					linksStack,
					Informacao,
					empresaFrame,
					emailFrame,
					enviar,
					cancelar
				}
			};

			loadingLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromRgba(200, 200, 200, 150)
			};

			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			loadingLayout.Children.Add(loading);

			// Children are stacked in the order they are added: the background image, then the
			// form, then the overlay on top. Each is pinned at 0,0 and sized to the parent's width
			// and height.
			RelativeLayout layout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			layout.Children.Add(
				new Image
				{
					Source = "image_login.png",
					Aspect = Aspect.AspectFill,
					WidthRequest = Global.ScreenWidth,
					HeightRequest = Global.ScreenHeight,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				},
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			layout.Children.Add(
				new StackLayout
				{
					BackgroundColor = Color.Transparent,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(20, 50, 20, 50),
					Spacing = 50,
					Children = { entriesStack }
				},
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			layout.Children.Add(
				loadingLayout,
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; }),
				Constraint.RelativeToParent((parent) => { return parent.Height; })
			);

			loadingLayout.IsVisible = true;
			loading.IsRunning = true;

			Content = layout;

			// The overlay ends hidden, so the form is usable when the page first appears.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		/// <summary>
		/// Awaits the boolean result of WebCalls.semPass for the current company and email text. On
		/// true it waits until the success alert is dismissed before closing the page. On false it
		/// shows the error title with an empty message and leaves the page open for another try.
		/// Because the method is async void, the click handler never sees an exception thrown by
		/// the call.
		/// </summary>
		public async void RecoverPass()
		{
			if (await WebCalls.semPass(empresa.Text, email.Text))
			{
				await DisplayAlert(AppResources.Sucesso, AppResources.AlertaEmailEnviadoCorpo, "Ok");
				Navigation.PopModalAsync(true);
			}
			else
			{
				DisplayAlert(AppResources.TituloErroAlerta, "", "Ok");
			}

			// Both outcomes reach this point, so the overlay is cleared whether the request
			// succeeded or failed.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}
	}
}
