/*
 * Two Xamarin.Forms pages that share static state in Global. EscolhaProprietarioAccaoPage resets
 * Global's list, page counter and loading flag, then loads contacts through
 * WebCalls.getClientesListPesquisa when a search is submitted or the search bar is cleared. It
 * binds the results to Global.entidades, and a tapped row is handed back through
 * Global.proprietarioEscolhido before the page pops. AgendaDetalhePage shows one AgendaEvento as
 * captioned rows, links the client and property labels to their detail pages when ids exist, and
 * finishes the event through WebCalls.finalizarAgenda. Both pages call Global.CheckLogged around
 * their web calls.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace CyroTix
{
    /// <summary>
    /// Lists contacts so the user can pick an owner. The page has no return value: the choice is
    /// written to Global.proprietarioEscolhido and the page pops itself.
    /// </summary>
    public class EscolhaProprietarioAccaoPage : ContentPage
    {
         GlobalSideMenuLayout _layout;
        StackLayout loadingLayout;
        List<Entidade> source;
        ListView listView;
        SearchBar searchBar;
        /// <summary>
        /// This indicator is replaced in the constructor by the one placed inside loadingLayout.
        /// The handlers read the field when they run, so they reach the replacement.
        /// </summary>
        ActivityIndicator loading = new ActivityIndicator();
        WebCalls webcalls;
        string idimovel;
        public EscolhaProprietarioAccaoPage(string id)
        {
            this.Title = AppResources.Clientes;

            // Global.entidades, Global.page and Global.isLoadingList are static, so values left by
            // an earlier page would persist. They are reset here before any search can run.
            Global.entidades = new List<Entidade>();
            Global.page = 1;
            Global.isLoadingList = false;
            webcalls = new WebCalls();
            this.idimovel = id;
            Global.ResetFields();

            BackgroundColor = Color.White;
            NavigationPage.SetBackButtonTitle(this, "");


            source = new List<Entidade>();

            listView = new ListView
            {
                RowHeight = 80,
                BackgroundColor = Color.White,
                SeparatorColor = Color.Silver,
                ItemTemplate = new DataTemplate(typeof(ContactListRow)),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Starts bound to an empty local list. GetProprietarios later rebinds ItemsSource to
            // Global.entidades, and this list is not used again.
            listView.ItemsSource = source;

            // The choice is returned only through the static field. The `as` cast leaves null when
            // the selected item is not an Entidade, or when the selection is cleared. The page
            // pops right after, without awaiting the navigation.
            listView.ItemSelected += (sender, e) =>
            {
                Global.proprietarioEscolhido = e.SelectedItem as Entidade;

                Navigation.PopAsync(true);
            };

            searchBar = new SearchBar()
            {
                HeightRequest = 50,
            };
            // Submitting a search starts again from page 1 with an empty shared list and shows the
            // overlay before the fetch. The overlay is hidden again at the end of
            // GetProprietarios.
            searchBar.SearchCommand = new Command(() =>
            {
                Global.page = 1;
                Global.entidades = new List<Entidade>();
                loading.IsRunning = true;
                loadingLayout.IsVisible = true;
                GetProprietarios();
            });
            // Only an exact empty string triggers a reload, for example when the user clears the
            // field. Other edits wait for an explicit search, and a null Text does not match "".
            searchBar.TextChanged += (sender, e) =>
            {
                if (searchBar.Text == "")
                {
                    Global.page = 1;
                    Global.entidades = new List<Entidade>();
                    loading.IsRunning = true;
                    loadingLayout.IsVisible = true;
                    GetProprietarios();
                }
            };


            var sidebuttonSearch = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Image = "PesquisarDark.png",
                BackgroundColor = Color.Transparent,
                WidthRequest = 40,
            };
            sidebuttonSearch.Clicked += (sender, e) =>
            {
                Navigation.PushAsync(new ProspImoveisPesquisaPage("1"));
            };
            var searchLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 10,
                Children = {
                    sidebuttonSearch,
                }
            };
            var sidemenu = new StackLayout { Spacing = 0 };
            sidemenu.Children.Add(searchBar);
            sidemenu.Children.Add(listView);



            // The alpha of 0 makes the overlay fully transparent, so only the spinner is seen.
            // While it is visible it still sits over the list area.
            loadingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),
            };
            loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingLayout.Children.Add(loading);

            var overlayLayout = new RelativeLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // The content and the overlay get identical full-size constraints. Because
            // loadingLayout is added second, it is drawn above the list and covers it whenever
            // IsVisible is true.
            overlayLayout.Children.Add(sidemenu,
                Constraint.Constant(0),
                Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            overlayLayout.Children.Add(loadingLayout,
                Constraint.Constant(0),
                Constraint.Constant(0),
            Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; }));

            Content = overlayLayout;

            // Nothing is fetched on construction. The list stays empty until a search is submitted
            // or the search bar is cleared.
            loadingLayout.IsVisible = false;
            loading.IsRunning = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list is hidden every time the page appears, including on return from the pushed
            // search page. It becomes visible again only when GetProprietarios finds at least one
            // item.
            listView.IsVisible = false;


        }

        /// <summary>
        /// This is async void, so callers cannot await it, and an exception from the awaited calls
        /// is not returned to them. The list is replaced only when both the login check and the
        /// fetch return true. Otherwise the previous ItemsSource stays bound, and the visibility
        /// check below runs on it.
        /// </summary>
        public async void GetProprietarios()
        {
            if (await Global.CheckLogged())
            {
                if (await webcalls.getClientesListPesquisa(searchBar.Text))
                {
                    // Binds the shared static list directly. Global.entidades was emptied by the
                    // search handlers before the call, so what is shown is whatever the call left
                    // in it.
                    listView.ItemsSource = Global.entidades;

                    listView.ItemTemplate = new DataTemplate(typeof(ContactListRow));
                }
            }
            // ItemsSource is typed as IEnumerable, so it is copied to an array to count it. An
            // empty result (length 0) hides the list rather than showing blank rows.
            if (Extensions.ToArray(listView.ItemsSource, typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;
            }
            else
            {
                listView.IsVisible = true;
            }
            // Reached on every path, including a failed login or fetch, so the loading flag and
            // the overlay are always cleared.
            Global.isLoadingList = false;
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

    }

    /// <summary>
    /// Read-only detail view of one AgendaEvento, with a single action that marks it finished.
    /// </summary>
    public class AgendaDetalhePage : ContentPage
    {
        StackLayout loadingLayout;
        Label dataLabel, horainiLabel, horafimlabel, tipoLabel, destinatarioLabel, estadoLabel, assuntoLabel, descricaoLabel, clienteLabel, imoLabel;
        ActivityIndicator loading = new ActivityIndicator();
        WebCalls webcalls;
        AgendaEvento evento;
        Button concluir;

        public AgendaDetalhePage(AgendaEvento item)
        {
            this.Title = AppResources.Compromisso;
            NavigationPage.SetBackButtonTitle(this, "");

            evento = item;

            webcalls = new WebCalls();

            BackgroundColor = Color.White;





            assuntoLabel = new Label
            {
                Text = item.Assunto,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };

            descricaoLabel = new Label
            {
                Text = item.Descricao,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 150,
            };
            tipoLabel = new Label
            {
                Text = item.Tipo,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            destinatarioLabel = new Label
            {
                Text = item.Destinatario,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            estadoLabel = new Label
            {
                Text = item.NomeEstado,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            dataLabel = new Label
            {
                Text = item.Data,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            horainiLabel = new Label
            {
                Text = item.HoraIni,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            horafimlabel = new Label
            {
                Text = item.HoraFim,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            clienteLabel = new Label
            {
                Text = item.Cliente,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            // The tap gesture is attached only when the event carries a non-blank client id.
            // Otherwise the client label is plain text.
            if (!string.IsNullOrWhiteSpace(item.IdCliente))
            {
                clienteLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // EditCliente and TipoCliente are passed through unchanged, so the detail
                        // page receives the event's own values for them.
                        Navigation.PushAsync(new EntidadeDetailPage(item.IdCliente, item.EditCliente, item.TipoCliente), true);
                    })
                });
            }
            imoLabel = new Label
            {
                Text = item.Imovel,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            };
            // Same rule as for the client: without a non-blank IdImovel, the property label has no
            // tap action.
            if (!string.IsNullOrWhiteSpace(item.IdImovel))
            {
                imoLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {

                        Navigation.PushAsync(new ImovelDetalhePage(item.IdImovel, item.EditImovel), true);
                    })
                });
            }

            StackLayout title = new StackLayout
            {
                Padding = 15,
                Children =
                            {
                                new Label
                                {
                                    Text = AppResources.Quando_,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                    FontAttributes = FontAttributes.Bold,
                                    TextColor = Color.Black,
                                },
                            }
            };

            StackLayout title2 = new StackLayout
            {
                Padding = 15,
                Children =
                            {
                                new Label
                                {
                                    Text = AppResources.DadosDoCompromisso,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                    FontAttributes = FontAttributes.Bold,
                                    TextColor = Color.Black,
                                },
                            }
            };


            concluir = new Button
            {
                Text = AppResources.Finalizar,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                FontSize = 18,
                BackgroundColor = Global.JALVIROBlueColor,
                TextColor = Color.White,
                BorderRadius = 2
            };
            concluir.Clicked += (sender, e) =>
            {
                FecharAccao();
            };

            var scroll = new ScrollView();
            // Rows are added in display order, with a MyLineSeparator between consecutive rows
            // inside each section, but not after the last row of a section.
            scroll.Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 15,
                Spacing = 10,
                Children =
                    {
                        title,

                        CreateRow(AppResources.Data, dataLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.HoraInicio, horainiLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.HoraFim, horafimlabel),
                        new MyLineSeparator(),
                        title2,

                        CreateRow(AppResources.TipoDeAccao, tipoLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Destinatario, destinatarioLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Estado, estadoLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Assunto, assuntoLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Resumo, descricaoLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Cliente, clienteLabel),
                        new MyLineSeparator(),
                        CreateRow(AppResources.Imovel, imoLabel),
                    },
            };


            // EndAndExpand pushes the finish button to the bottom, below the scrolling content.
            var buttonLayout = new StackLayout
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = {
                                concluir,
                            },
            };


            StackLayout sidemenu = new StackLayout { Spacing = 0 };
            sidemenu.Children.Add(scroll);
            sidemenu.Children.Add(buttonLayout);

            Content = sidemenu;

            // The check compares display text, so the button is hidden only when NomeEstado equals
            // the Finalizado resource string for the current culture.
            if (evento.NomeEstado == AppResources.Finalizado)
            {
                concluir.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }

        /// <summary>
        /// This changes the passed view's HorizontalOptions in place, then stacks it vertically
        /// under a small silver caption, using the default StackLayout orientation.
        /// </summary>
        StackLayout CreateRow(string nome, View view)
        {
            view.HorizontalOptions = LayoutOptions.FillAndExpand;
            return new StackLayout
            {
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new Label
                        {
                            Text = nome,
                            FontSize = 11,
                            TextColor = Global.JALVIROSilverColor,
                            VerticalTextAlignment = TextAlignment.Center,
						},
                        view
					}
            };
        }

        /// <summary>
        /// On success it shows a toast for 1000 ms (the timeout argument of ShowSuccess) and pops
        /// without awaiting. On failure it shows an alert and the page stays open, so the user can
        /// try again. Being async void, nothing can await its completion.
        /// </summary>
        public async void FecharAccao()
        {
            if (await webcalls.finalizarAgenda(evento.Id))
            {
                UserDialogs.Instance.ShowSuccess(AppResources.CorpoSucessoConcluirCompromissoAlerta, 1000);
                Navigation.PopAsync(true);

            }
            else
            {
                DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroConcluirCompromissoAlerta, "Ok");
            }
            // Runs after either outcome, once the result has already been shown to the user.
            await Global.CheckLogged();
        }

    }


}
