/*
 * Shows a list of recipients read from the local database, with two extra entries for everyone and
 * for everyone in the agency placed at the top. Each tap appends the chosen entry to the static
 * destinatarios list of CriarMensagemPage and shows a one-second success toast. A transparent
 * overlay with a spinner sits over the list and is shown only while AddDivisao awaits
 * Global.CheckLogged.
 */
namespace CyroTix
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Acr.UserDialogs;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using Plugin.Share;
    using Plugin.Media;
    using FFImageLoading.Forms;
    using Newtonsoft.Json;
    using Plugin.Share.Abstractions;
    using Plugin.Permissions.Abstractions;
    using Plugin.MediaManager;
    using Plugin.Media.Abstractions;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;
    using Syncfusion.SfChart.XForms;
    using Telerik.XamarinForms.Input;

    public class DestinatariosPage : ContentPage
    {
        /// <summary>
        /// The constructor replaces this initial indicator, and only that second instance is placed
        /// in the overlay.
        /// </summary>
        readonly ActivityIndicator loading = new ActivityIndicator();

        WebCalls webcalls;
        StackLayout loadingLayout;
        List<AngariadorCache> source;

        ListView listView;
        SearchBar searchBar;
        string idimovel;

        public DestinatariosPage()
        {
            this.Title = AppResources.AdicionarDestinatarios;
            this.BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");

             source = new List<AngariadorCache>();

			
			listView = new ListView
            {
                RowHeight = 50, 
                 SeparatorColor = Color.Silver,
                 ItemTemplate = new DataTemplate(() =>
    {
        return new DivisaoRow();
    }),VerticalOptions=LayoutOptions.FillAndExpand
            };

			// Copying into a List allows the two synthetic entries to be inserted at the front
			// below.
			var Destinatarios = Global.database.GetAngariadores().ToArray().ToList();
			AngariadorCache tAngariador = new AngariadorCache();
			tAngariador.Nome = AppResources.Todos;
			// The ids "0" and "-1" mark these two entries apart from the database rows.
			tAngariador.MyId = "0";

			AngariadorCache tAgencia = new AngariadorCache();
			tAgencia.Nome = AppResources.TodosNaAgencia;
			tAgencia.MyId = "-1";

			Destinatarios.Insert(0,tAgencia);
			Destinatarios.Insert(0, tAngariador);
			listView.ItemsSource=Destinatarios;
            

			listView.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					var data = e.SelectedItem as AngariadorCache;

					// The list is static, so selections stay there after this page is closed and
					// the message page can read them.
					CriarMensagemPage.destinatarios.Add(data);
					UserDialogs.Instance.ShowSuccess(AppResources.CorpoDestAdicionadoSucessoAlerta, 1000);
                    
				}
				// Clearing the selection lets the same row be tapped again; the ItemSelected event
				// this raises carries a null item, which the check above skips.
				listView.SelectedItem = null;
			};

			var mainLayout = new StackLayout { Spacing = 2 };
			mainLayout.Padding = 5;
			mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			mainLayout.Children.Add(listView);


	
			

			this.loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };

			loading = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,

			};
			loadingLayout.Children.Add(loading);

            var relative = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
			relative.Children.Add(mainLayout,
			xConstraint: Constraint.Constant(0),
			yConstraint: Constraint.Constant(0),
                  widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }),
			 	heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }));

			// Added after mainLayout, the overlay is drawn on top of the list at the same full
			// size.
			relative.Children.Add(loadingLayout,
			xConstraint: Constraint.Constant(0),
			yConstraint: Constraint.Constant(0),
                  widthConstraint: Constraint.RelativeToParent((parent) => { return parent.Width; }),
			 	heightConstraint: Constraint.RelativeToParent((parent) => { return parent.Height; }));
			
			this.Content = relative;
            // Hidden at start so that the overlay does not block taps on the list.
            this.loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

		

		protected override void OnAppearing()
        {
            base.OnAppearing();

            // As set in the constructor, the source always holds at least the two inserted
            // entries, so the list is hidden only if ItemsSource is later set to an empty
            // collection.
            if (listView.ItemsSource.ToArray(typeof(Object)).Length > 0)
            {
                listView.IsVisible = true;
            }
            else
            {
                listView.IsVisible = false;
            }
		}

		public async void AddDivisao(string divi)
        {


			// If CheckLogged throws, the two lines after the await are skipped and the overlay
			// stays visible.
			loading.IsRunning = true;
			this.loadingLayout.IsVisible = true;
			await Global.CheckLogged();
			loading.IsRunning = false;
			this.loadingLayout.IsVisible = false;

		}
    }
}
