/*
 * Builds the form for creating a lead, collecting its origin, an active ad, an interest, an
 * assignee, an email-notice flag, an optional property, mandatory notes and a contact that is
 * either picked on a search page or typed in as a new one. Static Global fields carry the chosen
 * contact and property between this page and the pages it pushes, and OnAppearing reads them back
 * on return. The send button validates the form and shows the loading overlay. A new contact then
 * goes through VerificarExistente to check for a duplicate, while a linked contact goes straight
 * to CriarLead, which posts through WebCalls.setLead and pops the page on success. The overlay is
 * shown from construction until GetAnuncios or OnAppearing hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XFShapeView;
using Xamarin.Forms;

namespace CyroTix
{
    public class CriarLeadPage : ContentPage
    {

        /// <summary>
        /// proprietario shows the name of the contact picked on the search page, and falls back to
        /// the search prompt when the user switches to new-contact mode.
        /// </summary>
        Label proprietario, imovelChoice;
        Picker atribuicao;
        Picker interesse;
        Picker origem;
        Picker anuncios;
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        WebCalls webcalls;
        Editor observacoes;
        Entry nome;
        Entry telefone;
        Entry morada;
        Entry email;
        StackLayout mainBlock;
        Switch promotor, client, propri;
        /// <summary>
        /// These hold the ids taken from the picker selections. They start empty and are sent to
        /// setLead as they stand if the user never picks an item.
        /// </summary>
        string interesseToSend, origemToSend, atribuicaoToSend;
        Switch avisarEmail;


    public CriarLeadPage()
        {
            webcalls = new WebCalls();
            BackgroundColor = Color.White;
            Title = AppResources.CriarLead;
            // Global selections are cleared at construction so that a contact or property chosen
            // for an earlier lead is not shown and linked by OnAppearing on this page.
            Global.proprietarioEscolhido = null;
            Global.accaoEntidade = "";

            Global.imovelEscolhido = null;
            Global.accaoImovel = null;
            interesseToSend = "";
            origemToSend = "";
            atribuicaoToSend = "";




        

            this.origem = new Picker
            {
                TextColor = Global.JALVIROBlueColor,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                Title = AppResources.Origem
            };

            // Items come from the local database cache. The display path is "Nome" plus
            // Global.language, so a language value of "En" would bind the NomeEn property.
            origem.ItemsSource = Global.database.GetOrigens().ToList();
            origem.ItemDisplayBinding = new Binding("Nome" + CyroTix.Global.language);
            origem.SelectedIndexChanged +=  (object sender, EventArgs e) =>
            {
                // Only the selected record's MyId is kept, and it leaves the page only when
                // CriarLead sends it.
                var selectedItem = origem.SelectedItem as OrigemCache;
                origemToSend = selectedItem.MyId;


            };



            // anuncios is filled later by GetAnuncios from Global.anuncios. CriarLead looks up the
            // ad id by this picker's index in Global.anuncios, so the two lists must stay in the
            // same order.
            this.anuncios = new Picker
            {
                Title = AppResources.AnunciosAtivos,
                TextColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
            };



            this.interesse = new Picker
            {
                Title = AppResources.Interesse,
                HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
           
            };

            interesse.ItemsSource = Global.database.GetInteresses().ToList();
            interesse.ItemDisplayBinding = new Binding("Nome" + CyroTix.Global.language);
            interesse.SelectedIndexChanged +=  (object sender, EventArgs e) =>
            {
                var selectedItem = interesse.SelectedItem as InteresseCache;
                interesseToSend = selectedItem.MyId;

            };





            this.atribuicao = new Picker
            {
                Title = AppResources.AtribuirA,
                HeightRequest = 50,
                TextColor = Global.JALVIROBlueColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,


            };

            // The assignee list comes from the local database and is displayed by its plain Nome
            // property, with no language suffix.
            var angariadores = Global.database.GetAngariadores().ToList();
            atribuicao.ItemsSource = angariadores;
            atribuicao.ItemDisplayBinding = new Binding("Nome");

            atribuicao.SelectedIndexChanged +=  (object sender, EventArgs e) =>
            {
                var selectedItem = atribuicao.SelectedItem as AngariadorCache;

                atribuicaoToSend = selectedItem.MyId;

            };

            // The handler is attached before this line, so setting index 0 runs it and
            // atribuicaoToSend starts as the first assignee's id instead of empty.
            atribuicao.SelectedIndex = 0;



            this.avisarEmail = new Switch();


            var avisarEmailStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Spacing = 10,
                Children = {
                    avisarEmail,
                    new Label { Text = AppResources.AvisarPorEmail, VerticalTextAlignment = TextAlignment.Center }

                }
            };


            // Tapping the property block pushes the property search page, and the chosen property
            // comes back through Global.imovelEscolhido in OnAppearing.
            this.imovelChoice = new Label
            {
                Text = AppResources.PesquisarImovel,
                FontSize = 16,
                HeightRequest = 50,
                WidthRequest = 200,
                TextColor = Global.GrayColor,
                VerticalOptions = LayoutOptions.Fill,
                IsEnabled = false,
                VerticalTextAlignment = TextAlignment.Center
            };

            Frame imovelFrame = new Frame
            {
                Padding = 0,
                OutlineColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                HasShadow = false,
                Content = new StackLayout
                {
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal,
                    Children = { imovelChoice,
                        new Image
                        {

                        Source = "arrowIconBlue.png",
                          HorizontalOptions = LayoutOptions.EndAndExpand,
                            HeightRequest = 30
                        }
                                    }
                }

            };

            StackLayout imovelBlock = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children =
                {

                    imovelFrame,
                    new MyLineSeparator()
                }

            };

            // The recognizer sits on imovelBlock, so a tap anywhere in the block, separator
            // included, opens the search.
            var imovelTap = new TapGestureRecognizer();
            imovelTap.Tapped += (s, e) =>
            {
                // The push is not awaited. The result is read in OnAppearing when this page shows
                // again.
                Navigation.PushAsync(new PesquisarImovelAccaoPage());
            };

            imovelBlock.GestureRecognizers.Add(imovelTap);




            // The asterisk marks the only required text field in new-contact mode, and the send
            // handler enforces it.
            this.nome = new Entry
            {
                HeightRequest = 50,
                Placeholder = AppResources.Nome + "*"
            };

            this.telefone = new Entry
            {
                HeightRequest = 50,
                Placeholder = AppResources.Telefone,
                Keyboard = Keyboard.Telephone
            };

            this.morada = new Entry
            {
                HeightRequest = 50,
                Placeholder = AppResources.Morada,

            };

            this.email = new Entry
            {
                HeightRequest = 50,
                Placeholder = "Email",
                Keyboard = Keyboard.Email,
            };

            // At least one of the three type switches must be on for a new contact. CriarLead
            // sends each switch as "1" or "0", while VerificarExistente uses only the first one
            // on, in the order client, propri, promotor.
            promotor = new Switch { };
            var promotorStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Spacing = 10,
                Children =
          {
                 promotor,
                 new Label { Text = AppResources.Promotor, VerticalTextAlignment = TextAlignment.Center }



            }
            };

            client = new Switch { };
            var clientStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Spacing = 10,
                Children =
          {
                 client,
                            new Label { Text = AppResources.Cliente, VerticalTextAlignment = TextAlignment.Center }



            }
            };

            propri = new Switch { };
            var propriStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,

                Spacing = 10,
                Children =
          {
                 propri,
                new Label { Text = AppResources.Proprietario, VerticalTextAlignment = TextAlignment.Center }




            }
            };


            // mainBlock is the new-contact form and starts hidden. Its visibility is kept opposite
            // to searchBlock's, and the send handler uses searchBlock.IsVisible to tell which mode
            // is active.
            mainBlock = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Padding = 20,
                Children = {
                    nome,
                    telefone,
                    email,
                    morada,
                    clientStack,
                    propriStack,
                    promotorStack

                },
                IsVisible = false,
            };


            this.proprietario = new Label
            {
                Text = AppResources.PesquisarCliente,
                FontSize = 16,
                HeightRequest = 50,
                WidthRequest = 200,
                TextColor = Global.GrayColor,
                IsEnabled = false,
                VerticalTextAlignment = TextAlignment.Center
            };
            var propTap = new TapGestureRecognizer();
            propTap.Tapped += (s, e) =>
            {
                // The search page gets an empty string. Its selection returns through
                // Global.proprietarioEscolhido, which OnAppearing turns into Global.accaoEntidade.
                Navigation.PushAsync(new EscolhaProprietarioAccaoPage(""));

            };
            Frame propFrame = new Frame
            {
                Padding = 0,
                OutlineColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                CornerRadius = 2,
                HasShadow = false,
                Content = new StackLayout
                {
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal,
                    Children = {  proprietario,
                        new Image
                        {

                    Source="arrowIconBlue.png",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 30
    }



                                    }
                }

            };



            StackLayout proprietarioBlock = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Children =
    {
        propFrame,


    }

            };

            proprietarioBlock.GestureRecognizers.Add(propTap);

            // searchBlock starts visible, so the page opens in pick-existing-contact mode.
            StackLayout searchBlock = new StackLayout
            {
                Padding = 0,
                Children =
    {
        proprietarioBlock
    },

            };




            // The two buttons act as a toggle, with the active one drawn white and the other light
            // gray.
            var searchButton = new Button
            {
                Image = "PesquisarDark.png",
                BackgroundColor = Color.White,
                WidthRequest = 60
            };


            var addButton = new Button
            {
                Image = "AdicionarCliente.png",
                BackgroundColor = Color.FromRgb(250, 250, 250),
                WidthRequest = 60,
            };

            // Switching to search mode empties the typed contact fields and switches, so a linked
            // contact is sent with blank new-contact fields and all type flags at "0".
            searchButton.Clicked += (object sender, EventArgs e) =>
            {
                mainBlock.IsVisible = false;
                searchBlock.IsVisible = true;

                addButton.BackgroundColor = Color.FromRgb(250, 250, 250);
                searchButton.BackgroundColor = Color.White;
                nome.Text = "";
                telefone.Text = "";
                morada.Text = "";
                email.Text = "";
                promotor.IsToggled = false;
                client.IsToggled = false;
                propri.IsToggled = false;
            };
            // Switching to add mode drops any linked contact. A non-empty Global.accaoEntidade
            // would make send skip the new-contact checks and link that contact instead.
            addButton.Clicked += (object sender, EventArgs e) =>
            {
                mainBlock.IsVisible = true;
                searchBlock.IsVisible = false;
                addButton.BackgroundColor = Color.White;
                searchButton.BackgroundColor = Color.FromRgb(250, 250, 250);
                proprietario.Text = AppResources.PesquisarCliente;
                Global.accaoEntidade = "";
                Global.proprietarioEscolhido = null;
            };

            var addSearchBlock = new StackLayout
            {
                BackgroundColor = Color.FromRgb(250, 250, 250),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0,
                Children =
    {
        searchButton,
        addButton
    }

            };


            // The notes editor is checked before anything else on send, and an empty or
            // whitespace-only text blocks the lead.
            this.observacoes = new Editor
            {
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };



            Button sendButton = new Button
            {
                Text = AppResources.Enviar,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = 50,
                FontSize = 18,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                BorderRadius = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Checks run in order: notes, then whether a contact is linked. With none linked and
            // the add form shown, it needs a name, a phone or an email, and one type switch. For
            // example, notes "x", name "A", phone empty, email set and client on pass every check
            // and reach VerificarExistente.
            sendButton.Clicked += async (object sender, EventArgs eventArgs) =>
            {


                if (string.IsNullOrWhiteSpace(observacoes.Text))
                {
                    await DisplayAlert(AppResources.TituloErroAlerta, AppResources.DevePreencherCampoObservacoesAlerta, "Ok");
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(Global.accaoEntidade))
                    {

                        if (searchBlock.IsVisible == false)
                        {
                            if (string.IsNullOrWhiteSpace(nome.Text))
                            {
                                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoFaltaCamposObrigatoriosAlerta, "Ok");
                            }
                            else if (string.IsNullOrWhiteSpace(telefone.Text) && string.IsNullOrWhiteSpace(email.Text))
                            {
                                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.PreenchaUmContacto, "Ok");

                            }
                            else if (client.IsToggled == false && propri.IsToggled == false && promotor.IsToggled == false)
                            {
                                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.DeveSeleccionarUmTipoEntidadeAlerta, "Ok");
                            }
                            else
                            {


                                // VerificarExistente is async void and not awaited, so this
                                // handler returns at once. The overlay stays up until
                                // VerificarExistente hides it at its end.
                                this.loadingLayout.IsVisible = true;
                                this.loading.IsRunning = true;
                                VerificarExistente();

                            }
                        }
                        else
                        {
                            // This branch is reached in search mode when no contact has been
                            // picked yet.
                            await DisplayAlert(AppResources.TituloErroAlerta, AppResources.DeveSeleccionarUmTipoEntidadeAlerta, "Ok");
                        }

                    }
                    else
                    {
                        // An existing contact is linked, so no new-contact id applies. The overlay
                        // is shown here too, and CriarLead hides it at its end.
                        this.loadingLayout.IsVisible = true;
                        this.loading.IsRunning = true;
                        await CriarLead("");
                    }
                }

            };



            // The send button sits outside the ScrollView, so it stays on screen however far the
            // form scrolls.
            StackLayout sendStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = 10,
                Children =
                {
                    sendButton
                }
            };


            // Rows are stacked in display order, and mainBlock and searchBlock sit side by side in
            // the stack with only one of them visible at a time.
            StackLayout outerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 20,
                Spacing = 20,
                Children =
                {

                 CreateRow(AppResources.Origem, origem),
                    new MyLineSeparator(),

                 CreateRow(AppResources.AnunciosAtivos, anuncios),
                    new MyLineSeparator(),

                 CreateRow(AppResources.Interesse,  interesse),
                    new MyLineSeparator(),


                    CreateRow (AppResources.Atribuicao, atribuicao),
                    new MyLineSeparator(),


                     CreateRow (AppResources.AvisarPorEmail, avisarEmailStack),

                     CreateRow(AppResources.Imovel, imovelBlock),


                     CreateRow(AppResources.Cliente, addSearchBlock),

                    mainBlock,


                    searchBlock,
                    new MyLineSeparator(),
                    CreateRow(AppResources.Observacoes, observacoes),




                }

            };
            StackLayout newOuterStack = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new ScrollView
                    {
                      Content = outerStack
                    },
                    sendStack

                }
            };




            // The overlay is a gray layer with an alpha of 50 out of 255, so the form stays
            // faintly visible beneath it.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 50),

            };

            // The field is reassigned here, and this instance, the one placed in the overlay, is
            // the one that every other method starts and stops.
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingLayout.Children.Add(loading);




            // Both children fill the parent. The overlay is added second, so it draws on top and
            // takes taps while visible.
            RelativeLayout outerOuter = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            outerOuter.Children.Add(newOuterStack,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; })
            );
            outerOuter.Children.Add(loadingLayout,
            Constraint.Constant(0),
            Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
            Constraint.RelativeToParent((parent) => { return parent.Height; })
            );



            // The overlay starts visible during construction, and GetAnuncios or OnAppearing hides
            // it.
            loadingLayout.IsVisible = true;
            loading.IsRunning = true;

            Content = outerOuter;

            // A permission value of "0" hides the matching type switch, so the user cannot pick
            // that entity type.
            if (WebCalls.PermissaoCliente == "0")
            {
                clientStack.IsVisible = false;
            }

            if (WebCalls.PermissaoProprietario == "0")
            {
                propriStack.IsVisible = false;
            }

            if (WebCalls.PermissaoPromotor == "0")
            {
                promotorStack.IsVisible = false;
            }

            // With all three types hidden, the add button is hidden too, leaving only search mode,
            // since a new contact could never pass the type check.
            if (!clientStack.IsVisible && !propriStack.IsVisible && !promotorStack.IsVisible)
            {
                addButton.IsVisible = false;
            }

        // Fire-and-forget: the constructor finishes before the ads arrive, and GetAnuncios fills
        // the picker and hides the overlay when done.
        GetAnuncios();


    }



        /// <summary>
        /// OnAppearing runs on first show and again after returning from a pushed search page. It
        /// copies the chosen contact and property ids into Global.accaoEntidade and
        /// Global.accaoImovel, which the send handler and CriarLead read.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
            if (Global.proprietarioEscolhido != null)
            {
                proprietario.Text = Global.proprietarioEscolhido.Nome;
                Global.accaoEntidade = Global.proprietarioEscolhido.Id;
            }
            if(Global.imovelEscolhido != null)
            {
                imovelChoice.Text = Global.imovelEscolhido.Title;
                Global.accaoImovel = Global.imovelEscolhido.Id;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// CreateRow stacks a small caption label above the given view. It also overwrites the
        /// view's HorizontalOptions with FillAndExpand, replacing whatever the caller set.
        /// </summary>
        private StackLayout CreateRow(string nome, View view)
        {
            StackLayout linha = new StackLayout
           {
               HorizontalOptions = LayoutOptions.FillAndExpand,
              
               Children = {
                                         new Label { Text = nome, FontSize = 11, TextColor =Global.JALVIROSilverColor, VerticalTextAlignment = TextAlignment.Center},
                          view

                                     }
           };

           view.HorizontalOptions = LayoutOptions.FillAndExpand;

           return linha;
       }







        //VERIFICAR EXISTENTES
        public async void VerificarExistente()
        {

            // Runs only for a new contact. The first switch on, in the order client, propri,
            // promotor, becomes type code "1", "2" or "3", and the send handler's checks ensure
            // one is on.
            await Global.CheckLogged();

            var tipoEntidade = "";

            if (client.IsToggled == true)
            {
                tipoEntidade = "1";
            }
            else if (propri.IsToggled == true)
            {
                tipoEntidade = "2";
            }
            else if (promotor.IsToggled == true)
            {
                tipoEntidade = "3";
            }
            // A true result means the check completed. Global.jaExisteEnt is then read as the
            // outcome, and false shows an error without creating anything.
            if (await webcalls.getEntidadeExiste(tipoEntidade, nome.Text, telefone.Text, telefone.Text, email.Text) == true)
            {

                // "0" means no match, so the lead is created with an empty existing id. Any other
                // value is passed on as the id of the matching entity.
                if (Global.jaExisteEnt == "0")
                {

                    await CriarLead("");
                }
                else
                {
                    // If the user declines, no lead is created and the method only falls through
                    // to hide the overlay.
                    if (await DisplayAlert(AppResources.TituloAvisoAlerta, AppResources.CorpoClienteExistenteAlerta, AppResources.RespostaPositiva, AppResources.RespostaNegativa) == true)
                    {
                        await CriarLead(Global.jaExisteEnt);
                    }


                }

            }
            else
            {
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.AconteceuAlgoVerificacaoEntidadeAlerta, "Ok");
            }

            // The overlay is hidden on every path, including after CriarLead, which also hides it.
            this.loadingLayout.IsVisible = false;
            this.loading.IsRunning = false;
        }

        //CRIAR LEAD
        public async Task CriarLead(string existeid)
        {

            // CriarLead sends every field, the linked contact and property ids from Global, and
            // existeid, which is empty for a fresh contact or a linked one and holds the
            // duplicate's id when the user chose to reuse it.
            await Global.CheckLogged();

            // The locals shadow the switch fields, so the fields are reached through this.client
            // and the others, and each flag is sent as "1" or "0".
            var client = "0";
            if (this.client.IsToggled == true)
            {
                client = "1";
            }
            var prop = "0";
            if (this.propri.IsToggled == true)
            {
                prop = "1";
            }
            var prom = "0";
            if (this.promotor.IsToggled == true)
            {
                prom = "1";
            }
            // With no ad picked, SelectedIndex is -1 and an empty ad id is sent. Otherwise the
            // index, for example 2, picks Global.anuncios[2].MyId.
            var anuncio = "";
            if(anuncios.SelectedIndex >= 0)
            {
             anuncio = Global.anuncios[anuncios.SelectedIndex].MyId;
            }

            var avisar = "0";

            if (avisarEmail.IsToggled == true)
            {
                avisar = "1";
            }

            // Global.accaoImovel is still null here if no property was chosen, because the
            // constructor reset it.
            if (await WebCalls.setLead(origemToSend, anuncio, interesseToSend, Global.accaoEntidade, nome.Text, telefone.Text, email.Text, morada.Text
                , client, prop, prom, Global.accaoImovel, "", observacoes.Text, atribuicaoToSend,
                avisar, existeid, "") == true)
            {


                await DisplayAlert(AppResources.Sucesso, AppResources.CorpoSuccessoCriarLeadAlerta, "Ok");
                // On success the page pops and the Global choices are cleared, so the next lead
                // page starts without them.
                Navigation.PopAsync(true);
                Global.proprietarioEscolhido = null;
                Global.imovelEscolhido = null;
            }
            else
            {
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroCriarLeadAlerta, "Ok");
            }
            // The overlay is hidden after both the success and the error alert.
            this.loading.IsRunning = false;
            this.loadingLayout.IsVisible = false;
        }



        /// <summary>
        /// GetOrigens reloads the origin picker from the web into Global.origens, shows an error
        /// alert on failure, and in both cases chains into GetAnuncios, which hides the overlay.
        /// </summary>
        public async void GetOrigens()
        {
            await Global.CheckLogged();

            if (await webcalls.GetOrigens() == true)
            {
                origem.ItemsSource = Global.origens;
                origem.ItemDisplayBinding = new Binding("Nome" + Global.language);

                origem.SelectedIndexChanged +=  (object sender, EventArgs e) =>
                {
                    var selectedItem = origem.SelectedItem;

                };
            }
            else
            {
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroOrigensAlerta, "Ok");
            }

            GetAnuncios();
        }

        /// <summary>
        /// GetAnuncios fetches active ads into Global.anuncios and binds the picker to that list by
        /// plain Nome. On failure the picker stays empty, so CriarLead sends no ad id.
        /// </summary>
        public async void GetAnuncios()
        {
            await Global.CheckLogged();

            if (await webcalls.GetAnuncios() == true)
            {
                anuncios.ItemsSource = Global.anuncios;
                anuncios.ItemDisplayBinding = new Binding("Nome");

                // Each successful call adds another handler. It only reads the item and stores
                // nothing, because the ad id is taken by index in CriarLead.
                anuncios.SelectedIndexChanged +=  (object sender, EventArgs e) =>
                {
                    var selectedItem = anuncios.SelectedItem;

                };


            }
            else
            {
                await DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroAnunciosAlerta, "Ok");
            }
            // The overlay is hidden whether the fetch succeeded or failed, which ends the loading
            // state started in the constructor.
            loading.IsRunning = false;
            this.loadingLayout.IsVisible = false;
        }



    }


}
