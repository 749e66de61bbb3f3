/*
 * Builds a form that adds one contact to the record whose identifier is passed to the constructor.
 * A picker chooses the contact kind and an entry takes its value. Pressing the button shows a
 * full-page loading overlay and calls CriarContacto. CriarContacto sends the identifier, the
 * picker's 1-based position and the entry text through WebCalls.AdicionarContacto. A true reply
 * pops the page back to the caller; false shows an error alert and leaves the form open. Either
 * way the overlay is hidden once the reply has been handled.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    public class AddContactoProprietarioPage : ContentPage
    {
        ActivityIndicator loading = new ActivityIndicator();

        Entry telef, email;
        Picker teleOrEmail;
        Button guardarButton;
        StackLayout loadingLayout;

        WebCalls webcalls;
        /// <summary>
        /// Identifier received from the caller and sent unchanged with every create request.
        /// </summary>
        String ident;
        public AddContactoProprietarioPage(String identidade)
        {
            this.ident = identidade;
            webcalls = new WebCalls();
            this.BackgroundColor = Color.White;
            this.Title = AppResources.AdicionarContacto;

            // The order of the items added below sets the type codes that CriarContacto sends: the
            // first option becomes "1" and Outro, the thirteenth, becomes "13". Reordering or
            // inserting items changes the codes for every option after that point.
            teleOrEmail = new JALVIROPicker(AppResources.TipoContacto);
            teleOrEmail.Items.Add(AppResources.PessoalTelefone);
            teleOrEmail.Items.Add(AppResources.PessoalTelemovel);
            teleOrEmail.Items.Add(AppResources.PessoalFax);
            teleOrEmail.Items.Add(AppResources.EmpregoTelefone);
            teleOrEmail.Items.Add(AppResources.EmpregoTelemovel);
            teleOrEmail.Items.Add(AppResources.EmpregoFax);
            teleOrEmail.Items.Add(AppResources.ConjugueTelefone);
            teleOrEmail.Items.Add(AppResources.ConjugueTelemovel);
            teleOrEmail.Items.Add(AppResources.ConjugueFax);
            teleOrEmail.Items.Add(AppResources.PessoalEmail);
            teleOrEmail.Items.Add(AppResources.EmpregoEmail);
            teleOrEmail.Items.Add(AppResources.ConjugueEmail);
            teleOrEmail.Items.Add(AppResources.Outro);
            // Preselects the first kind so a valid position exists even if the user never opens
            // the picker.
            teleOrEmail.SelectedIndex = 0;        

            telef = new Entry { Placeholder = AppResources.Telefone, HeightRequest = 50, WidthRequest = 150, TextColor = Global.JALVIROBlueColor };
            StackLayout detailBottom = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = {
                    new Label(){ Text = AppResources.TipoContacto, FontSize = 11, TextColor=Color.Silver, VerticalTextAlignment = TextAlignment.Center},                
                    teleOrEmail,                 
                }
            };

            guardarButton = new Button { Text = AppResources.Criar, FontAttributes = FontAttributes.Bold, FontSize = 18, BackgroundColor = Global.JALVIROBlueColor, TextColor = Color.White, HeightRequest = 50, Margin = new Thickness(20, 5) };
            // The overlay is raised here and again inside CriarContacto. It stays up until the
            // server has replied.
            guardarButton.Clicked += (sender, e) =>
            {
                loading.IsRunning = true;
                loadingLayout.IsVisible = true;
                CriarContacto();
            };

            StackLayout contacto = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 10,
                Spacing = 20,
                Children = {
                    teleOrEmail,
                    new MyLineSeparator(),
                    telef
                }
            };

            StackLayout page = new StackLayout
            {
                Spacing = 0,
                Children = {
                    new ScrollView(){
                         Content = contacto
                    },
                    new StackLayout{Children={guardarButton}, Padding=5, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions=LayoutOptions.EndAndExpand}
                }
            };

            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
                Children = {loading}
            };

            var relative = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,


            };
            // The constraints pin the form to the top-left corner and stretch it to the parent's
            // full width and height.
            relative.Children.Add(page,
                                  Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                   Constraint.RelativeToParent((parent) => { return parent.Height; })
                                 );
            // Added after the form so the overlay is drawn on top of it, at the same full-page
            // size.
            relative.Children.Add(loadingLayout,
                Constraint.Constant(0),
                                  Constraint.Constant(0),
                                  Constraint.RelativeToParent((parent) => { return parent.Width; }),
                                   Constraint.RelativeToParent((parent) => { return parent.Height; })
                                 );

            Content = relative;

            // Both start switched off and are turned on only while a create request is in flight.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;



        }

        /// <summary>
        /// Declared async void, so the click handler cannot await it and returns at once. The work
        /// below resumes when the web call completes.
        /// </summary>
        public async void CriarContacto()
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;
            String tipoContacto = "";
            // Converts the zero-based picker index to the one-based code. For example,
            // SelectedIndex 4 (EmpregoTelemovel) is sent as "5".
            tipoContacto = (teleOrEmail.SelectedIndex + 1).ToString();

            // The boolean result chooses the branch below. The entry text goes to the server as it
            // stands.
            var response = await webcalls.AdicionarContacto(this.ident, tipoContacto, this.telef.Text);
            if (response)
            {
                // Returns to the previous page with animation. The overlay reset at the end of
                // this method still runs on this page after the pop.
                await this.Navigation.PopAsync(true);
            }
            else
            {
                // On a false reply the page stays open with its input intact, so the user can
                // press the button again.
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");

            }
            // Runs after both branches, so the spinner never stays on once the reply has been
            // handled.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;

        }
    }
}
