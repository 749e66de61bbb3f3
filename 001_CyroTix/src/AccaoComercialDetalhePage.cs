/*
 * Shows one commercial action read-only and lets the user finalize it. The constructor copies the
 * passed AccaoComercial into labels and lays them out as caption/value rows built by CreateRow,
 * with separators between them. The scrollable body sits above a bottom button. A grey overlay
 * with a spinner is layered over the whole page in a RelativeLayout and is hidden in OnAppearing.
 * Pressing the button runs FecharAccao, which asks WebCalls to finalize the action by its Id and,
 * on success, pops back to the previous page.
 */
using System;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace CyroTix
{
    public class AccaoComercialDetalhePage : ContentPage
    {
		Label nomeAngariadorLabel;
        Label tempoLabel;
		Label refLabel;
		Label titImoLabel;
		Label nomeEntLabel;
        Label assuntoLabel;
        Label resumoLabel;
        Button concluir;
        WebCalls webcalls;
        StackLayout loadingLayout;
        /// <summary>
        /// Kept so FecharAccao can send the action's Id after the constructor has finished.
        /// </summary>
        AccaoComercial acc;
        ActivityIndicator loading = new ActivityIndicator();

        public AccaoComercialDetalhePage(AccaoComercial accao)
        {

            Title = AppResources.AcoesComerciais;
            BackgroundColor = Color.White;
             
            acc = accao;

            NavigationPage.SetBackButtonTitle(this, "");

            webcalls = new WebCalls();

			nomeAngariadorLabel = new Label()
			{
				Text = accao.NomeAngariador,
				TextColor = Color.Gray,
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.End,
			};

			tempoLabel = new Label()
			{
				Text = accao.Tempo,
				TextColor = Color.Gray,
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.End,
			};

			refLabel = new Label()
			{
				Text = accao.Ref,
				TextColor = Color.Gray,
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.End,
			};

			titImoLabel = new Label()
			{
				Text = accao.TituloImovel,
				TextColor = Color.Gray,
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.End,
			};

            // Only an action with a non-blank IdImovel makes its property title tappable; with a
            // null, empty or whitespace IdImovel the label stays plain text and nothing opens.
            if (!string.IsNullOrWhiteSpace(accao.IdImovel)) 
            {
                titImoLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                 {
                     Navigation.PushAsync(new ImovelDetalhePage(accao.IdImovel, accao.EditImovel));
                 })

                });
            }

			nomeEntLabel = new Label()
			{
				Text = accao.NomeEntidade,
				TextColor = Color.Gray,
				FontSize = 12,
				HorizontalTextAlignment = TextAlignment.End,
			};

            // Same rule for the entity name: a blank IdCliente leaves it untappable. A tap passes
            // the edit flag and client type on to the detail page.
            if (!string.IsNullOrWhiteSpace(accao.IdCliente)) 
            {
                nomeEntLabel.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                 {
                     Navigation.PushAsync(new EntidadeDetailPage(accao.IdCliente, accao.EditCliente,accao.TipoCliente));
                 })
                });

            }

            assuntoLabel = new Label()
            {
                Text = accao.Assunto,
                FontSize = 18,
                TextColor = Global.JALVIROBlueColor,
                FontAttributes = FontAttributes.Bold,
            };

            resumoLabel = new Label()
            {
                Text = accao.Texto,
                FontSize = 12,
                TextColor = Color.Gray,
            };

			concluir = new Button()
			{
				Text = AppResources.Finalizar,
				FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,

			};
				concluir.HeightRequest = 50;
				concluir.FontSize = 18;
				concluir.BackgroundColor = Global.JALVIROBlueColor;
				concluir.TextColor = Color.White;
				concluir.BorderRadius = 2;

			concluir.Clicked += delegate
			{
				FecharAccao();
			};

			// Body order: captioned rows first, then subject and text as full-width labels without
			// captions, each followed by a separator.
			StackLayout stackLayout = new StackLayout
            {
				Spacing = 20,
                Padding = new Thickness(10, 20, 10, 5),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
            };
            stackLayout.Children.Add(CreateRow(AppResources.NomeAngariador, nomeAngariadorLabel));
            stackLayout.Children.Add(new MyLineSeparator());
			stackLayout.Children.Add(CreateRow(AppResources.Tempo, tempoLabel));
			stackLayout.Children.Add(new MyLineSeparator());
			stackLayout.Children.Add(CreateRow(AppResources.Referencia, refLabel));
			stackLayout.Children.Add(new MyLineSeparator());
			stackLayout.Children.Add(CreateRow(AppResources.TituloImovel, titImoLabel));
			stackLayout.Children.Add(new MyLineSeparator());
			stackLayout.Children.Add(CreateRow(AppResources.NomeEntidade, nomeEntLabel));
			stackLayout.Children.Add(new MyLineSeparator());
            stackLayout.Children.Add(assuntoLabel);
			stackLayout.Children.Add(new MyLineSeparator());
			stackLayout.Children.Add(resumoLabel);
			stackLayout.Children.Add(new MyLineSeparator());

            StackLayout sl = new StackLayout { Spacing = 0 };
            sl.Children.Add(new ScrollView
            {
                Content = stackLayout,
            });
			// EndAndExpand pushes the finalize button toward the bottom of the page, outside the
			// ScrollView, so the button does not scroll with the body.
			sl.Children.Add(new StackLayout() 
            { 
                Padding = 10, 
                VerticalOptions = LayoutOptions.EndAndExpand, 
                Children =
			{
				concluir,
			}})

			;

            // Translucent grey (alpha 50 of 255), so the page shows through while busy.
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

			var relativeLayout = new RelativeLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			// Both children get the same full-size constraints. loadingLayout is added second, so
			// it is drawn over sl and covers it whenever it is visible.
			relativeLayout.Children.Add(sl,
				Constraint.Constant(0),
					 Constraint.Constant(0),
								   Constraint.RelativeToParent((parent) =>
								   {
									   return parent.Width;
								   }),
								   Constraint.RelativeToParent((parent) =>
								   {
									   return parent.Height;
								   }));

			relativeLayout.Children.Add(loadingLayout,
				Constraint.Constant(0),
					 Constraint.Constant(0),
								   Constraint.RelativeToParent((parent) =>
								   {
									   return parent.Width;
								   }),
								   Constraint.RelativeToParent((parent) =>
								   {
									   return parent.Height;
								   }));

			Content = relativeLayout;

			// Exact string comparison: only "1" counts as finalized and hides the button. Any
			// other value, null included, leaves the button shown.
			if(acc.Finalizado == "1")
			{
				concluir.IsVisible = false;
			}
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Nothing hides the overlay before this point, so the page needs this step to uncover
			// its content each time it appears.
			loadingLayout.IsVisible = false;
			loading.IsRunning = false;
		}

		public StackLayout CreateRow(string nome, View view)
		{
			// Changes the passed view's alignment in place, so the value hugs the right edge while
			// the bold caption stays at the left.
			view.HorizontalOptions = LayoutOptions.EndAndExpand;
			StackLayout row = new StackLayout {  Orientation = StackOrientation.Horizontal };
            row.HorizontalOptions = LayoutOptions.FillAndExpand;
            row.Children.Add(new Label
			{
				Text = nome,
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Start,
				VerticalTextAlignment = TextAlignment.Center,
			});
			row.Children.Add(view);

			return row;
		}

		/// <summary>
		/// The bool from finalizarAccaoComercial picks the branch. True shows a success toast for
		/// 1000 ms and leaves the page. False shows an error alert and keeps the page open.
		/// Global.CheckLogged runs after either branch.
		/// </summary>
		public async void FecharAccao()
		{
			if (await webcalls.finalizarAccaoComercial(acc.Id))
			{
                UserDialogs.Instance.ShowSuccess(AppResources.CorpoSucessoDadosAtualizadosAlerta,1000);
                Navigation.PopAsync();
			}
			else
			{
				await DisplayAlert(AppResources.TituloErroAlerta,AppResources.CorpoErroFecharAccaoAlerta,"Ok");
			}
            await Global.CheckLogged ();
		}
    }
}
