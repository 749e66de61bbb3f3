/*
 * Lists commercial actions and opens the detail page for a chosen row. The constructor builds a
 * ListView of AccaoListRow cells over an empty source, plus a spinner overlay that starts shown.
 * Each OnAppearing restores the Global values captured at construction. GetAccoesList then fetches
 * through WebCalls, swaps in Global.accoesComerciais on success, hides the overlay, and hides the
 * list when it has no items. With canEdit, a toolbar item opens CriarAccaoComercialPage.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;

using System.Resources;

namespace CyroTix
{
	public class AccaoComercialListPage : ContentPage
    {
        GlobalSideMenuLayout _layout;
        List<Entidade> source;
        ListView listView;
        StackLayout loadingLayout;
        ActivityIndicator loading = new ActivityIndicator();
		Picker tipoAccaoPicker;
		DatePicker data;
        Entry assunto;
        Entry tempo;
		Entry descricao;

		WebCalls webcalls = new WebCalls();
		// The contact or property this list is for: pages opened from here set Global to others.
		string imovel = Global.accaoImovel, entidade = Global.accaoEntidade;

        public AccaoComercialListPage(bool canEdit)
        {
   
            Title = AppResources.AcoesComerciais;
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = Color.White;
            
            // Empty placeholder, so the list has a source before the first fetch. It stays in
            // place if that fetch fails.
            source = new List<Entidade>();
            listView = new ListView
            {
				RowHeight = 100,
				SeparatorColor = Color.Silver,
                BackgroundColor = Color.White,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new AccaoListRow();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            listView.ItemsSource = source;
            listView.ItemSelected += (sender, e) =>
            {
                // Null selections are ignored; any other item is cast to AccaoComercial for the
                // detail page.
                if (e.SelectedItem != null)
                {
                    var accaoDetailPage = new AccaoComercialDetalhePage(e.SelectedItem as AccaoComercial);
                    Navigation.PushAsync(accaoDetailPage);
                }
            };

			var pesquisarButton = new Button
			{
				Text = AppResources.Pesquisar,
				FontSize = 13,
				WidthRequest = 120,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				BackgroundColor = Global.JALVIROBlueColor,
				TextColor = Color.White
			};

            
            if (canEdit) 
            {
				ToolbarItems.Add(new ToolbarItem 
				{ 
				    Icon = "Mais.png", 
					Name = "Adicionar",
				    Command = new Command(() =>
				             {
								// The flag passed depends only on Global.accaoImovel at tap time:
								// blank gives "1", non-blank gives "0".
								if(string.IsNullOrWhiteSpace(Global.accaoImovel))
								{
									Navigation.PushAsync(new CriarAccaoComercialPage("1"), true); 
								}
								else
								{
									Navigation.PushAsync(new CriarAccaoComercialPage("0"), true);
								}
				             }),
				});
            }

            StackLayout sl = new StackLayout {  Spacing = 0 };
            sl.Children.Add(listView);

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

            // The overlay covers the page from construction until GetAccoesList finishes.
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;
			Content = relativeLayout;

            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
        }

		protected override void OnAppearing()
		{

			base.OnAppearing();
			// Restored on every appearance, before the reload, so values that pages pushed from
			// here left in Global do not carry over.
			Global.accaoImovel = imovel;
			Global.accaoEntidade = entidade;
            // Reloads each time the page shows, so returning from a detail or create page
            // refreshes the list.
            GetAccoesList();
		}

		public async void GetAccoesList()
		{
			// On false, ItemsSource keeps what it had, which is the empty source on the first
			// load.
			if (await webcalls.getAccoesComerciaisLista())
			{
				listView.ItemsSource = Global.accoesComerciais;
			}

            await Global.CheckLogged ();

            loading.IsRunning = false;
            loadingLayout.IsVisible = false;

            // Counts items through an array copy of ItemsSource. Zero items hides the ListView,
            // and any item shows it again.
            if (Extensions.ToArray(listView.ItemsSource, typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;

            }
            else { listView.IsVisible = true; }
		}

    }
}
