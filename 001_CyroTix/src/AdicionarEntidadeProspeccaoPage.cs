/*
 * Builds a form to create a proprietario: a name, a four-level location chosen through cascading
 * pickers, phone, email, mobile and notes. The country picker is filled from the local database at
 * construction. Each later choice reloads the picker below it using the chosen item's code and
 * clears those further down. The button runs SaveProprietario, which reads the selected codes and
 * sends them with the entered text to the server through WebCalls. It then either leaves the page
 * or shows an error, and a transparent overlay with a spinner shows only while that request runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CyroTix {
    public class AdicionarEntidadeProspeccaoPage : ContentPage {

        /// <summary>
        /// Pickers for country, district, municipality and parish; each one's items depend on the
        /// selection in the one before it.
        /// </summary>
        JALVIROPicker paisP, distritoP, concelhoP, freguesiaP;
        /// <summary>
        /// Their Text is read as it stands when saving and passed straight to the request.
        /// </summary>
        Entry nome, telefone, email, telemovel;
        Editor observacoes;

        Button guardarButton;

        StackLayout loadingLayout;
        WebCalls webcalls;
        ActivityIndicator loading = new ActivityIndicator();

        public AdicionarEntidadeProspeccaoPage() {

            Title = AppResources.CriarProprietario;
            BackgroundColor = Color.White;

            webcalls = new WebCalls();

            paisP = new JALVIROPicker(AppResources.Pais);



            List<PaisCache> paisesCacheList = Global.database.GetPaises().ToList();

            paisP.ItemsSource = paisesCacheList;
            // The displayed property is picked at run time from Global.language; all four pickers
            // use the same pattern.
            paisP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            // The handler uses distritoP, concelhoP and freguesiaP, which are created further
            // down; this works because a selection can only happen after the constructor has
            // assigned them.
            paisP.SelectedIndexChanged += (sender, e) => {
                PaisCache pais = paisP.SelectedItem as PaisCache;
                // An item that is null or not a PaisCache leaves the lower pickers as they are.
                if (pais == null)
                    return;

                // Choosing a country refills the district picker with only that country's
                // districts, looked up by its PD code, and empties the lower pickers.
                List<DistritoCache> distritos = Global.database.GetDistritos(pais.PD).ToList();
                distritoP.ItemsSource = distritos;
                concelhoP.ItemsSource = null;
                freguesiaP.ItemsSource = null;
            };

            distritoP = new JALVIROPicker(AppResources.Distrito);
            distritoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            distritoP.SelectedIndexChanged += (sender, e) => {
                DistritoCache dd = distritoP.SelectedItem as DistritoCache;
                if (dd == null)
                    return;

                // Choosing a district limits the municipalities to those with its DD code and
                // empties the parish picker.
                List<ConcelhoCache> conc = Global.database.GetConcelhos(dd.DD).ToList();
                concelhoP.ItemsSource = conc;
                freguesiaP.ItemsSource = null;
            };

            concelhoP = new JALVIROPicker(AppResources.Concelho);
            concelhoP.ItemDisplayBinding = new Binding("Nome" + Global.language);
            concelhoP.SelectedIndexChanged += (sender, e) => {
                ConcelhoCache cc = concelhoP.SelectedItem as ConcelhoCache;
                if (cc == null)
                    return;

                // Parishes are looked up with two codes, the municipality's CC and the DD it
                // carries, not the CC alone.
                List<FreguesiaCache> freg = Global.database.GetFreguesias(cc.CC, cc.DD).ToList();
                // Nothing below the parish level exists, so this handler clears no other picker.
                freguesiaP.ItemsSource = freg;
            };

            freguesiaP = new JALVIROPicker(AppResources.Freguesia);
            freguesiaP.ItemDisplayBinding = new Binding("Nome" + Global.language);

            telefone = new Entry {
                Placeholder = AppResources.Telefone,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone,
            };

            email = new Entry {
                Placeholder = "Email",
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Email,
            };

            telemovel = new Entry {
                Placeholder = AppResources.Telemovel,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
                Keyboard = Keyboard.Telephone,
            };

            // Has no placeholder; its label comes from the Nome block it is placed in.
            nome = new Entry {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };

            observacoes = new Editor {
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Global.JALVIROBlueColor,
            };

            List<View> nomeVL = new List<View> { nome };
            // Each block shows its views under a title; the four blocks are stacked below in name,
            // location, contact, notes order.
            JALVIROLayoutBlock nomeVLB = new JALVIROLayoutBlock(AppResources.Nome, nomeVL);

            List<View> locVL = new List<View> { paisP, distritoP, concelhoP, freguesiaP };
            JALVIROLayoutBlock locVLB = new JALVIROLayoutBlock(AppResources.Localizacao, locVL);

            List<View> contVL = new List<View> { telefone, email, telemovel };
            JALVIROLayoutBlock contVLB = new JALVIROLayoutBlock(AppResources.Contacto, contVL);

            List<View> obsVL = new List<View> { observacoes };
            JALVIROLayoutBlock obsVLB = new JALVIROLayoutBlock(AppResources.Observacoes, obsVL);

            guardarButton = new Button {
                Text = AppResources.Criar,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HeightRequest = 50,
                Margin = new Thickness(20, 5)
            };

            guardarButton.Clicked += (sender, e) => {
                // Not awaited; SaveProprietario shows and hides the overlay on its own.
                SaveProprietario();
            };

            StackLayout propFormPage = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                Spacing = 20,

                Children = {
                    nomeVLB,
                    locVLB,
                    contVLB,
                    obsVLB
                }
            };

            StackLayout page = new StackLayout() { Spacing = 0 };

            // Only the form scrolls; the button stack is added after the ScrollView, so it stays
            // below the form instead of scrolling with it.
            page.Children.Add(new ScrollView() { Content = propFormPage });

            page.Children.Add(new StackLayout {
                Padding = 5,
                Children = { guardarButton },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            });

            loadingLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };

            loading = new ActivityIndicator {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);

            RelativeLayout relLayout = new RelativeLayout() {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            relLayout.Children.Add(page, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));
            // Added last so the overlay lies over the whole form; its colour has zero alpha, so
            // only the spinner is seen.
            relLayout.Children.Add(loadingLayout, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            Content = relLayout;

            // Nothing is fetched when the page opens, so the overlay starts hidden and is shown
            // only by SaveProprietario.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        public async void SaveProprietario() {

            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            // Empty string is sent for any level left unselected; picking only a country and a
            // district sends that PD and DD with "" for cc and ff.
            string pd = "", dd = "", cc = "", ff = "";

            // Each code is taken from the item selected in its picker.
            if (paisP.SelectedIndex >= 0) {
                // The casts hold because each picker's ItemsSource is only ever set to a list of
                // the matching cache type.
                pd = ((PaisCache)paisP.SelectedItem).PD;
            }

            if (distritoP.SelectedIndex >= 0) {
                dd = ((DistritoCache)distritoP.SelectedItem).DD;
            }

            if (concelhoP.SelectedIndex >= 0) {
                cc = ((ConcelhoCache)concelhoP.SelectedItem).CC;
            }

            if (freguesiaP.SelectedIndex >= 0) {
                ff = ((FreguesiaCache)freguesiaP.SelectedItem).FF;
            }

            // Arguments go as "1" and "", then name, email, phone, mobile, the four location codes
            // and the notes.
            bool result = await webcalls.setProprietarioNovo("1", "", nome.Text, email.Text, telefone.Text, telemovel.Text, pd, dd, cc, ff, observacoes.Text);

            if (result) {
                // On success the page is popped; on failure it stays with the input in place so
                // the user can try again.
                Navigation.PopAsync(true);
            } else {
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");
            }

            // The overlay is hidden again after either outcome.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
