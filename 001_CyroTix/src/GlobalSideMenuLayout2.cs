/*
 * Builds the side menu of a MasterDetailPage: a header with avatar, name and agency, a list of
 * entries chosen by the string flags in WebCalls, and a footer, all inside a white Frame. The
 * constructor loads the vendor cache before building the menu, since the header reads from it.
 * Choosing an entry recolours every row and highlights the chosen one. It then either wraps a new
 * instance of the entry's target page in a NavigationPage set as the host's Detail, or, for the
 * exit entry, rebuilds the database tables and shows LoginPage. ChangeBackgroundColor separately
 * animates this layout's background between white and black.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using System.Collections.Generic;

namespace CyroTix
{
    public class GlobalSideMenuLayout2 : StackLayout
    {
        #region Global Properties
        private double _panelWidth = -1;
        Frame _panel;
        bool _PanelShowing = true;
        /// <summary>
        /// Read by the header labels in ReturnSideMenu, so it must be loaded before that method
        /// runs.
        /// </summary>
        VendorCache vendor;
        /// <summary>
        /// The host page; the selection handler swaps its Detail and sets IsPresented to close the
        /// menu.
        /// </summary>
        MasterDetailPage page;
        public bool PanelShowing
        {
            set
            {
                _PanelShowing = value;
            }
            get
            {
                return _PanelShowing;
            }
        }


        #endregion
        public GlobalSideMenuLayout2(MasterDetailPage masterDetailPage)
        {
            page = masterDetailPage;
            PanelShowing = true;
            // Must come before the Frame initialiser below, whose Content calls ReturnSideMenu and
            // reads vendor.Nome and vendor.NomeAgencia.
            vendor = Global.database.GetVendorCache();

            var hamburguerBtn = new Button
            {
                HorizontalOptions = LayoutOptions.Start,
                Image = "icon_hamburger.png",
                BackgroundColor = Color.White,
                WidthRequest = 40,
                Margin = new Thickness(10, 5)
            };

            // The handler only flips PanelShowing and resets the panel colour to white.
            hamburguerBtn.Clicked += (sender, e) =>
            {
                PanelShowing = !PanelShowing;
                _panel.BackgroundColor = Color.White;
            };

            // Zero padding and corner radius let the menu fill the frame edge to edge; the menu is
            // built once, here, during construction.
            this._panel = new Frame
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                Padding = 0,
                OutlineColor = Global.JALVIROBlueColor,
                Content = this.ReturnSideMenu(),
                CornerRadius = 0
            };

            Children.Add(this._panel);
        }

        public void ChangeBackgroundColor()
        {
            var repeatCount = 0;

            // Runs val from 0 to 1 over 750 ms, updating roughly every 16 ms; finished bumps
            // repeatCount, and repeat is asked whether to run another pass, answering yes while
            // repeatCount is below 1.
            this.Animate("changeBG", (val) =>
            {

                if (repeatCount == 0)
                {
                    // The first pass fades white to black: at val 0.25 each channel is 0.75, a
                    // light grey.
                    this.BackgroundColor = Color.FromRgb(1 - val, 1 - val, 1 - val);
                }
                else
                {
                    // Once repeatCount is non-zero the ramp runs the other way, from black back to
                    // white.
                    this.BackgroundColor = Color.FromRgb(val, val, val);
                }

            }, 0, 1, 16, 750, finished: (val, b) => { repeatCount++; }, repeat: () => repeatCount < 1);
        }



        /// <summary>
        /// Assembles the menu entries in a fixed order, Dashboard first and Messages then Exit
        /// last, with the rest gated on WebCalls flags, and returns a stack of header, separator,
        /// list, separator and footer.
        /// </summary>
        public StackLayout ReturnSideMenu()
        {
            var masterPageItems = new List<MasterPageItem>();

            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.TituloDashLateral,
                SizeFont = 14,
                IconSource = "menu_icon_dashboard.png",
                IconSourceOn = "menu_icon_dashboard_ON.png",

                TargetType = typeof(DashboardPage),
                Color = Global.JALVIROSilverColor,
            });

            // Flags are compared with the exact string "1"; any other value, null included, hides
            // the entry.
            if (WebCalls.MenuImo == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloImoveis,
                    SizeFont = 14,
                    IconSource = "menu_icon_imoveis.png",
                    IconSourceOn = "menu_icon_imoveis_ON.png",

                    TargetType = typeof(ImoveisSearchPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            // One entry stands for three flags; which of the three listings it opens is settled in
            // the selection handler.
            if (WebCalls.MenuCli == "1" || WebCalls.MenuProp == "1" || WebCalls.MenuProm == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloEntidades,
                    SizeFont = 14,
                    IconSource = "menu_icon_entidades.png",
                    IconSourceOn = "menu_icon_entidades_ON.png",
                    Color = Global.JALVIROSilverColor,
                    TargetType = typeof(EntidadesListPage)
                });
            }

            // MenuProsp gates two entries: this property prospecting one and the owner prospecting
            // one below.
            if (WebCalls.MenuProsp == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloImoveisProspecao,
                    SizeFont = 14,
                    IconSource = "menu_icon_imoveis_prospecao.png",
                    IconSourceOn = "menu_icon_imoveis_prospecao_ON.png",

                    TargetType = typeof(ProspeccaoImoveisListPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            if (WebCalls.MenuProsp == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloEntidadesProspecao,
                    SizeFont = 14,
                    IconSource = "menu_icon_proprietarios_proespecao.png",
                    IconSourceOn = "menu_icon_proprietarios_proespecao_ON.png",

                    TargetType = typeof(ProspeccaoEntidadesListPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            if (WebCalls.MenuAgenda == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloAgenda,
                    SizeFont = 14,
                    IconSource = "menu_icon_agenda.png",
                    IconSourceOn = "menu_icon_agenda_ON.png",

                    TargetType = typeof(AgendaListPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            if (WebCalls.MenuPedido == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloPedidos,
                    SizeFont = 14,
                    IconSource = "menu_icon_pedidos.png",
                    IconSourceOn = "menu_icon_pedidos_ON.png",

                    TargetType = typeof(PedidosListPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            if (WebCalls.MenuLeads == "1")
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = AppResources.TituloLeads,
                    SizeFont = 14,
                    IconSource = "menu_icon_pedidos.png",
                    IconSourceOn = "menu_icon_pedidos_ON.png",

                    TargetType = typeof(LeadsListPage),
                    Color = Global.JALVIROSilverColor
                });
            }

            // Messages and Exit are added whatever the flags are.
            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.TituloMensagens,
                SizeFont = 14,
                IconSource = "menu_icon_mensagens.png",
                IconSourceOn = "menu_icon_mensagens_ON.png",
                Color = Global.JALVIROSilverColor,
                TargetType = typeof(MensagensListPage)
            });

            // Exit has no TargetType; the selection handler recognises it by comparing Title with
            // AppResources.TituloSair.
            masterPageItems.Add(new MasterPageItem
            {
                Title = AppResources.TituloSair,
                SizeFont = 14,
                IconSource = "menu_icon_sair.png",
                IconSourceOn = "menu_icon_sair_ON.png",
                Color = Global.JALVIROSilverColor,
            });

            // Set CurrentSource equals to IconSource
            foreach (var item in masterPageItems)
            {
                // Every row starts with the unselected icon; IconSourceOn is the highlighted one.
                item.CurrentSource = item.IconSource;
            }

            // Each row is a fresh MenuView; the handler below changes the same masterPageItems
            // objects that are bound here as ItemsSource.
            var lista = new ListView
            {
                BackgroundColor = Color.White,
                ItemsSource = masterPageItems,
                SeparatorColor = Color.Transparent,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new MenuView();
                })
            };

            // Add Selected Item Color
            lista.ItemSelected += (sender, e) =>
            {
                // Resets every entry to silver with its plain icon, so only one entry stays
                // highlighted.
                foreach (var item in masterPageItems)
                {
                    item.Color = Global.JALVIROSilverColor;
                    item.CurrentSource = item.IconSource;
                }
                var itemSelecionado = e.SelectedItem as MasterPageItem;


                // SelectedItem is null when the selection is cleared; in that case only the reset
                // above applies.
                if (itemSelecionado != null)
                {
                    itemSelecionado.Color = Global.JALVIROBlueColor;
                    itemSelecionado.CurrentSource = itemSelecionado.IconSourceOn;


                    // Because the test compares titles, any other entry given the same localised
                    // title would also log out.
                    if (itemSelecionado.Title == AppResources.TituloSair)
                    {
                        // Drop runs before create, so the login screen starts with empty, freshly
                        // created tables.
                        Global.database.DropAllTables();
                        Global.database.CreateAllTables();


                        // Replacing MainPage discards the whole master-detail page, this menu
                        // included.
                        Application.Current.MainPage = new LoginPage();
                    }
                    else if (itemSelecionado.TargetType != null)
                    {

                        // Stays a bare Page if the contacts entry is chosen while no contact
                        // flag is "1".
                        Page pagina = new Page();


                        if (itemSelecionado.TargetType == typeof(EntidadesListPage))
                        {
                            // Priority is client "0", then owner "1", then promoter "2", each
                            // on the same == "1" test that shows the menu entry.
                            if (WebCalls.MenuCli == "1")
                            {
                                pagina = new EntidadesListPage("0");
                            }
                            else if (WebCalls.MenuProp == "1")
                            {
                                pagina = new EntidadesListPage("1");
                            }
                            else if (WebCalls.MenuProm == "1")
                            {
                                pagina = new EntidadesListPage("2");
                            }
                        }
                        else
                        {
                            // CreateInstance needs a public parameterless constructor on
                            // TargetType, and the cast throws InvalidCastException if the type is
                            // not a Page; EntidadesListPage is built above with a string argument
                            // instead.
                            pagina = (Page)Activator.CreateInstance(itemSelecionado.TargetType);
                        }


                        pagina.Title = itemSelecionado.Title;
                        // A new NavigationPage each time means the previous detail's back stack is
                        // dropped, not kept.
                        page.Detail = new NavigationPage(pagina) { BarTextColor = Color.White, BarBackgroundColor = Global.JALVIROBlueColor };
                        // Closes the side pane so the new detail is visible.
                        page.IsPresented = false;
                    }
                }
                // Setting a new template makes the ListView rebuild its rows, so they are
                // recreated from the updated Color and CurrentSource.
                lista.ItemTemplate = new DataTemplate(() =>
                {
                    return new MenuView();
                });
            };

            // FillAndExpand lets the list take all the height left over between the header and the
            // footer in parentStack.
            lista.VerticalOptions = LayoutOptions.FillAndExpand;


            // This hidden image is not added to any layout; only its Source, from Global.ven.Foto,
            // is reused by the avatar.
            var img = new CachedImage
            {
                IsVisible = false,
                DownsampleHeight = 60,
                DownsampleWidth = 60,
                Source = Global.ven.Foto
            };

            // Shows the photo from Global.ven at 50 by 50, centred above the name.
            var userAvatar = new ImageCircle2
            {
                Source = img.Source,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 50
            };



            var vendedorLbl = new Label
            {
                TextColor = Color.Black,
                Text = vendor.Nome,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            var agenciaLbl = new Label
            {
                TextColor = Color.Silver,
                Text = vendor.NomeAgencia,
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Top padding of 30 pushes the header down from the top edge of the pane.
            var userLayout = new StackLayout
            {
                Children = { userAvatar, vendedorLbl, agenciaLbl },
                Padding = new Thickness(10, 30, 10, 5),
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            //return a stacklayout containg the list and the other menu items
            var parentStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 0,
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children = {
                    userLayout,
                    new MyLineSeparator(),
                    lista,

                    new MyLineSeparator()
                    , new StackLayout{
                   Padding = 10,
                   Children = {
                          new Label {
                               Text = "© 2017 X-IMO CRM",
                               FontSize = 11,
                               TextColor = Color.Silver,
                               HorizontalTextAlignment = TextAlignment.Center
                        },
                        new Label {
                            Text = AppResources.TodosDireitosReservados,
                            FontSize = 11,
                            TextColor = Color.Silver,
                            HorizontalTextAlignment = TextAlignment.Center
                        }
                   }
                }
                }
            };

            return parentStack;
        }
    }
}
