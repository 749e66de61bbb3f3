/*
 * Builds a layout that lays a page's content view full-size and places a white side panel over it,
 * holding a hamburger button and a navigation menu. StartPanel adds the content and then calls
 * CreatePanel, so the panel is added after the content and drawn above it. The panel starts with
 * zero width. The button flips PanelShowing, and AnimatePanel then widens the panel to two thirds
 * of the parent or shrinks it back. Picking a menu entry replaces Application.Current.MainPage,
 * and the menu header shows vendor data loaded from Global.database in the constructor.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CyroTix
{
    public class GlobalSideMenuLayout : RelativeLayout
    {
        private Frame _panel;
        private double _panelWidth = -1;
        /// <summary>
        /// Backing field of PanelShowing; it records whether the panel is meant to be open, not
        /// whether its animation has finished.
        /// </summary>
        private bool _PanelShowing = false;
        /// <summary>
        /// Read once in the constructor; ReturnSideMenu reads its Nome and NomeAgencia, so it must
        /// be non-null by the time the menu is built.
        /// </summary>
        private VendorCache vendor;

        public GlobalSideMenuLayout()
        {
            // The panel starts collapsed, as its zero width constraint draws it, so the first
            // toggle opens it.
            PanelShowing = false;
            // Loaded before any panel exists, because CreatePanel builds the menu header labels
            // from it.
            vendor = Global.database.GetVendorCache();
        }

        public void CreatePanel()
        {
            // Guard so repeated calls, for example StartPanel run twice, add only one panel; any
            // later call does nothing.
            if (_panel == null)
            {
                var btn = new Button
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Image = "icon_hamburger.png",
                    BackgroundColor = Color.White,
                    WidthRequest = 40,
                    Margin = new Thickness(10, 5),
                };

                btn.Clicked += (sender, e) =>
                {
                    // The flag is flipped before AnimatePanel runs, since AnimatePanel reads it to
                    // choose between opening and closing.
                    PanelShowing = !PanelShowing;
                    AnimatePanel();
                    _panel.BackgroundColor = Color.White;
                };

                _panel = new Frame
                {
                    HasShadow = false,
                    OutlineColor = Global.JALVIROBlueColor,
                    CornerRadius = 0,
                    Padding = 0,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            btn,
                            ReturnSideMenu()
                        },
                        Padding = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        BackgroundColor = Color.White
                    }
                };

                // X, Y and width are 0 and height follows the parent, so the panel starts as an
                // invisible full-height strip at the left edge; only LayoutTo in AnimatePanel
                // gives it width.
                Children.Add(_panel,
                    Constraint.RelativeToParent((RelativeLayout p) =>
                    {
                        return 0;
                    }),
                    Constraint.RelativeToParent((RelativeLayout p) =>
                    {
                        return 0;
                    }),
                    Constraint.RelativeToParent((RelativeLayout p) =>
                    {
                        return 0;
                    }),
                    Constraint.RelativeToParent((RelativeLayout p) =>
                    {
                        return p.Height;
                    })
                );
            }
        }

        public bool PanelShowing
        {
            get { return _PanelShowing; }
            set { _PanelShowing = value; }
        }

        public async void AnimatePanel()
        {
            if (PanelShowing)
            {
                // Open width is two thirds of the parent's width: a 360-unit wide parent gives 360
                // / 1.5 = 240. Height is this layout's height, and the move takes 10 ms.
                Rectangle rect = new Rectangle(0, 0, (double)((VisualElement)_panel.Parent).GetValue(WidthProperty) / 1.5, Height);
                await _panel.LayoutTo(rect, 10U, Easing.Linear);
            }
            else
            {
                // Closing keeps the panel's current Y and height and sets its width to 0.
                Rectangle rect = new Rectangle(0, _panel.Y, 0, _panel.Height);
                await _panel.LayoutTo(rect, 10U, Easing.Linear);
            }
        }

        /// <summary>
        /// Animates this layout's background between white and black, at 16 ms per frame over 750
        /// ms per run.
        /// </summary>
        public void ChangeBackgroundColor()
        {
            int repeatCount = 0;

            this.Animate("changeBG", new Animation((val) =>
            {
                if (repeatCount == 0)
                {
                    // First run: val goes from 0 to 1, so each channel goes from 1.0 to 0.0, white
                    // to black; at val 0.25 the colour is 0.75 grey.
                    this.BackgroundColor = Color.FromRgb(1.0 - val, 1.0 - val, 1.0 - val);
                }
                else
                {
                    // Any later run goes the other way, from black to white.
                    this.BackgroundColor = Color.FromRgb(val, val, val);
                }
            }, 0, 1), 16, 750, finished: (val, b) =>
            {
                // Counts finished runs; the repeat callback asks for another run only while this
                // count is below 1.
                repeatCount = repeatCount + 1;
            }, repeat: () =>
            {
                return repeatCount < 1;
            });
        }

        /// <summary>
        /// Builds the menu column: a header with avatar, vendor name and agency, the entry list,
        /// and a footer. The selection handler matches entries by Title or TargetType, so changing
        /// a title or type here changes what selecting it does.
        /// </summary>
        public StackLayout ReturnSideMenu()
        {
            List<MasterPageItem> _masterPageItems = new List<MasterPageItem>();

            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Home",
                SizeFont = 14,
                IconSource = "menu_icon_dashboard.png",
                TargetType = typeof(DashboardPage)
            });
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Imóveis",
                SizeFont = 14,
                IconSource = "menu_icon_imoveis.png",
                TargetType = typeof(ImoveisSearchPage)
            });
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Entidades",
                SizeFont = 14,
                IconSource = "menu_icon_entidades.png",
                TargetType = typeof(EntidadesListPage)
            });
            // A null TargetType makes this entry inert when selected; the two 12-point entries
            // below it act as its sub-entries.
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Prospecção",
                SizeFont = 14,
                IconSource = "menu_icon_entidades.png",
                TargetType = null
            });

            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Imóveis",
                SizeFont = 12,
                IconSource = "",
                TargetType = typeof(ProspeccaoMasterPage)
            });

            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Clientes",
                SizeFont = 12,
                IconSource = "",
                TargetType = typeof(ProspeccaoEntidadesListPage)
            });

            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Agenda",
                SizeFont = 14,
                IconSource = "menu_icon_agenda.png",
                TargetType = typeof(AgendaListPage)
            });
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Pedidos",
                SizeFont = 14,
                IconSource = "menu_icon_pedidos.png",
                TargetType = typeof(PedidosListPage)
            });
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Mensagens",
                SizeFont = 14,
                IconSource = "menu_icon_mensagens.png",
                TargetType = typeof(MensagensListPage)
            });
            // No TargetType; the selection handler recognises this entry by its title alone.
            _masterPageItems.Add(new MasterPageItem
            {
                Title = "Sair",
                SizeFont = 14,
                IconSource = "menu_icon_sair.png"
            });

            ListView list = new ListView
            {
                BackgroundColor = Color.White,
                ItemsSource = _masterPageItems,
                SeparatorColor = Color.Transparent,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new MenuView();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            list.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                MasterPageItem item = e.SelectedItem as MasterPageItem;
                if (item != null)
                {
                    // The Sair check comes first because that entry has no TargetType and would
                    // otherwise do nothing. It clears the cached vendor data before returning to
                    // the login page.
                    if (item.Title == "Sair")
                    {
                        Global.database.DeleteAllVendorCaches();
                        Application.Current.MainPage = new LoginPage();
                    }
                    else if (item.TargetType != null)
                    {
                        // The target type must be a Page with a public parameterless constructor.
                        // The new page replaces MainPage outright, so no navigation back stack is
                        // kept.
                        var page = (Page)Activator.CreateInstance(item.TargetType);
                        // Titles are copied from the entry, so the sub-entry under Prospecção
                        // gives its page the title Imóveis.
                        page.Title = item.Title;

                        Application.Current.MainPage = page;
                    }
                }
            };

            ImageCircle2 img = new ImageCircle2
            {
                Source = "",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40,
                Aspect=Aspect.AspectFill
            };

            Label nomeEntidade = new Label
            {
                TextColor = Color.Black,
                Text = vendor.Nome,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };

            Label nomeAgencia = new Label
            {
                TextColor = Color.Silver,
                Text = vendor.NomeAgencia,
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center
            };

            StackLayout stackLayoutLabels = new StackLayout
            {
                Children = { img, nomeEntidade, nomeAgencia },
                Padding = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };


            StackLayout stacklayoutRoot = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing=0,
                Padding = 0,
                Children =
                {
                    stackLayoutLabels,
                    new MyLineSeparator(),
                    list,
                    new MyLineSeparator(),
                    new StackLayout
                    {
                        Padding = 10,
                        Children =
                        {
                            new Label{ Text="@ 2017 X-IMO CRM",FontSize=11, TextColor=Color.Silver, HorizontalTextAlignment=TextAlignment.Center},
                            new Label{ Text="Todos os direitos reservados",FontSize=11, TextColor=Color.Silver, HorizontalTextAlignment=TextAlignment.Center},
                        }
                   }
                }
            };

            return stacklayoutRoot;
        }

        /// <summary>
        /// Call once with the page's main content: v fills the parent, and because the panel is
        /// added afterwards it draws on top of v.
        /// </summary>
        public void StartPanel(View v)
        {
            Children.Add(v,
                Constraint.Constant(0),
                Constraint.Constant(0),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((RelativeLayout parent) =>
                {
                    return parent.Height;
                })
            );
            CreatePanel();
        }

    }
}
