using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static Plugin.Geolocator.CrossGeolocator;
using Position = Xamarin.Forms.Maps.Position;

namespace CyroTix
{
    public class ImoveisListPage : ContentPage
    {
        IGeolocator locator;
        List<Imovel> source;
        private ListView listView;
        private CustomMap map;
        private StackLayout stack;
        WebCalls webcalls = new WebCalls();
        private Button bigList;
        private Button smallList;
        private Button mapList;


        public ImoveisListPage()
        {
            // Reset the paging state shared through Global for this new search. The first page is
            // taken from Global.imoveis as already loaded, and the next scroll load increments the
            // page number.
            Global.page = 1;
            Global.isLoadingList = false;
            Global.xPage = this;
            Title = AppResources.TituloImoveis;
            BackgroundColor = Color.White;

            NavigationPage.SetBackButtonTitle(this, "");
            source = new List<Imovel>();
            // The list view shares the Global.imoveis instance. The empty list created just before
            // is replaced at once.
            source = Global.imoveis;

            //****************************************************************************
            //**************************IMOVEIS LIST PAGE LAYOUT**************************
            //****************************************************************************


            //Caso queiramos fazer update do código, ele vai ir buscar o PullToRefresh que geralmente é incluido automaticamente no iOS
            //Desta forma podemos fazer o Pull To Refresh no Android e em windows
            listView = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                SeparatorColor = Color.Silver,
                
                BackgroundColor = Color.White,
                ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow();
                }),
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            listView.ItemsSource = source;

            listView.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    Imovel im = e.SelectedItem as Imovel;
                    var detalhePage = new ImovelDetalhePage(im.Id, im.AcedeFicha);
                    Navigation.PushAsync(detalhePage);//To Next View
                }
                // Clear the selection so the same property can be tapped again after coming back
                // from its detail page. Clearing it raises ItemSelected again with null, which the
                // null check above ignores.
                listView.SelectedItem = null;//Deselect List 
            };

            //Caso queiramos fazer update do código, ele vai ir buscar o PullToRefresh que geralmente é incluido automaticamente no iOS
            //Desta forma podemos fazer o Pull To Refresh no Android e em windows
            listView.IsPullToRefreshEnabled = true;
            // Refresh starts again from page 1 with an empty Global.imoveis. LoadItems is async
            // void and cannot be awaited, so EndRefresh runs as soon as the request starts, not
            // when the results arrive. The flag stays set until page 1 is in, so old rows
            // appearing meanwhile do not request a next page.
            listView.Refreshing += (sender, e) =>
            {
                Global.isLoadingList = true;
                // Replace the list instead of clearing it, so the old instance bound to the
                // ListView is left as it is until LoadItems sets ItemsSource again.
                Global.imoveis = new List<Imovel>();
                Global.page = 1;
                LoadItems();
                listView.EndRefresh();
            };

            listView.ItemAppearing += (sender, e) =>
            {
                Imovel im = (Imovel)e.Item;
                // IndexOf looks the item up in Global.imoveis, not in the ListView's ItemsSource.
                // This is only correct while both point to the same list, which LoadItems ensures
                // by assigning Global.imoveis after each load.
                var index = Global.imoveis.IndexOf(im);
                // Request the next page once one of the last two rows appears. Example: with 20
                // items, rows at index 18 or 19 trigger it. The isLoadingList flag keeps a burst
                // of ItemAppearing events from requesting the same page more than once, and haMais
                // stops paging when there is no more data.
                if (Global.imoveis.Count - 2 <= index && !Global.isLoadingList && Global.haMais)
                {
                    // Set the flag before calling LoadItems, because LoadItems is async void and
                    // returns at its first await. LoadItems clears the flag when done, and after a
                    // failed call it moves the page back so the next scroll asks for it again.
                    Global.isLoadingList = true;
                    Global.page++;
                    LoadItems();

                }
            };


            //****************************************************************************
            //**************************IMOVEIS List MAP PAGE LAYOUT**************************
            //****************************************************************************

            map = new CustomMap();
            map.CustomPins = new List<CustomPin>();
            stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            stack.Children.Add(map);

            //**************************
            //*      Button de List e map
            //**************************
            bigList = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Image = "icon_galei_ON.png",
                Text = AppResources.Galeria,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent
            };

            smallList = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Image = "icon_lista.png",
                Text = AppResources.Lista,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
            };

            mapList = new Button
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Image = "icon_mapa.png",
                Text = AppResources.Mapa,
                TextColor = Color.Black,
                BackgroundColor = Color.Transparent,
            };
            bigList.Clicked += (sender, e) =>
            {
                bigList.Image = "icon_galei_ON.png";
                smallList.Image = "icon_lista.png";
                mapList.Image = "icon_mapa.png";
                // The map sits in its own stack, so switching views only toggles visibility
                // between that stack and the list view.
                stack.IsVisible = false;
                listView.IsVisible = true;
                // Switching the template replaces the row type for every row: ImoveisListRow gives
                // the gallery layout and ImoveisListRow2 the compact list layout.
                listView.ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow();
                });
            };

            smallList.Clicked += (sender, e) =>
            {
                bigList.Image = "icon_galeia.png";
                smallList.Image = "icon_list_ON.png";
                mapList.Image = "icon_mapa.png";
                stack.IsVisible = false;
                listView.IsVisible = true;
                listView.ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow2();
                });
            };
            mapList.Clicked += (sender, e) =>
            {
                bigList.Image = "icon_galeia.png";
                smallList.Image = "icon_lista.png";
                mapList.Image = "icon_map_ON.png";
                stack.IsVisible = true;
                listView.IsVisible = false;
            };

            StackLayout btnViewSelector = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 5,
                Spacing = 10
            };
            btnViewSelector.Children.Add(bigList);
            btnViewSelector.Children.Add(smallList);
            btnViewSelector.Children.Add(mapList);
            //Necessário para o botão no featured mudar os imoveis de featured para a lista toda
            StackLayout layout = new StackLayout()
            {
                Spacing = 0,
                Padding = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { btnViewSelector , listView, stack }
            };

            // The search toolbar item goes back to the previous page with PopAsync instead of
            // opening a new search page.
            this.ToolbarItems.Add(new ToolbarItem
            {
                Icon = "Pesquisar.png",
                Name = AppResources.Pesquisar ,
                Command = new Command(() =>
                    {
                        Navigation.PopAsync(true);
                    })
            });
            var pesquisarBtn = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                Image = "Pesquisar.png",
                WidthRequest = 40
            };
            pesquisarBtn.Clicked += (sender, e) =>
            {
                Navigation.PopAsync(true);
            };

            Content = layout;
            // Pins are added from the results available when the page is built, and again by
            // LoadItems for each page loaded later while scrolling or after a refresh.
            AddPinsToMap();
            PermissionsLocation();
            // Start in gallery mode. This repeats the state that the gallery button's Clicked
            // handler sets.
            bigList.Image = "icon_galei_ON.png";
            smallList.Image = "icon_lista.png";
            mapList.Image = "icon_mapa.png";
            stack.IsVisible = false;
            listView.IsVisible = true;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                return new ImoveisListRow();
            });

        
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Rebuild the template when coming back to the page, using the same image check as
            // LoadItems, so the selected gallery or list layout is kept.
            if ((string)smallList.Image == "icon_list_ON.png")
            {
                listView.ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow2();
                });
            }
            else
            {
                listView.ItemTemplate = new DataTemplate(() =>
                {
                    return new ImoveisListRow();
                });
            }

            // Both a null list and an empty list mean the search found nothing and show the same
            // warning.
            if (Global.imoveis == null)
            {
                DisplayAlert("Aviso", "Não há imóveis que correspondam aos seus parametros de pesquisa.", "Ok");
            }
            else if (Global.imoveis.Count <= 0)
            {
                DisplayAlert("Aviso", "Não há imóveis que correspondam aos seus parametros de pesquisa.", "Ok");
            }

            // Starts again the location listener that OnDisappearing stopped, once location is shown.
            if (map.IsShowingUser && !CrossGeolocator.Current.IsListening)
                StartListening();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The location listener runs only while this page is shown.
            CrossGeolocator.Current.StopListeningAsync();
        }


        //****************************************************************************
        //**************************DOWNLOAD OF IMOVEIS LIST***************************
        //****************************************************************************

        public async void LoadItems()
        {
            // GetImoveis takes the search filters from Global plus the page number as a string. A
            // true result means the request succeeded; the results are then read from
            // Global.imoveis.
            if (await webcalls.getImoveisLista2VS(Global.CurrentRefSearch, Global.CurrentPaisSearch, Global.CurrentDistritoSearch, Global.CurrentConcelhoSearch, Global.CurrentFreguesiaSearch,
                  Global.CurrentObjectivoSearch, Global.CurrentEstadoNegSearch, Global.CurrentTipoSearch, Global.CurrentMinQuarto, Global.CurrentMaxQuarto,
                  Global.CurrentEstadoSearch, Global.CurrentMinPreco, Global.CurrentMaxPreco, Global.CurrentMinArea, Global.CurrentMaxArea,
                  Global.CurrentFotoOrNot, Global.CurrentOnlineOrNot, Global.CurrentOrdenar, "", Global.page.ToString()))
            {
                if (Global.imoveis == null)
                {
                    DisplayAlert("Aviso", "Não há imóveis que correspondam aos seus parametros de pesquisa.", "Ok");
                }
                else if (Global.imoveis.Count <= 0)
                {
                    DisplayAlert("Aviso", "Não há imóveis que correspondam aos seus parametros de pesquisa.", "Ok");
                }
                // Reassign ItemsSource on every load. A List<T> raises no change notifications, so
                // the view only sees the new items through this assignment.
                listView.ItemsSource = Global.imoveis;
                AddPinsToMap();

                // The item template is chosen from the small-list button image, since that image
                // is the only record of which view mode is selected. The image names here must
                // match the ones set in the Clicked handlers.
                if ((string)smallList.Image == "icon_list_ON.png")
                {
                    listView.ItemTemplate = new DataTemplate(() =>
                    {
                        return new ImoveisListRow2();
                    });
                }
                else
                {
                    listView.ItemTemplate = new DataTemplate(() =>
                    {
                        return new ImoveisListRow();
                    });
                }
            }
            else
            {
                DisplayAlert("Erro", "Aconteceu algo ao tentar carregar os imóveis.", "Ok");
                Global.page--;
            }
            Global.isLoadingList = false;

            // Hide the list when there are no rows. Note that this also hides it while the map
            // view is selected, and it shows it again even when the map view is selected.
            if (listView.ItemsSource.ToArray(typeof(object)).Length <= 0)
            {
                listView.IsVisible = false;
            }
            else
            {
                listView.IsVisible = true;
            }
        }


        //****************************************************************************
        //**************************PERMISSIONS LOCALIZATION**************************
        //****************************************************************************

        public async void PermissionsLocation()
        {
            try
            {
                // Only Android asks for the location permission at runtime here. On other
                // platforms the map shows the user's location directly.
                if (Device.RuntimePlatform == Device.Android)
                {
                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);//verifica se temos algum pedido de permissão para a localização
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        Plugin.Permissions.Abstractions.PermissionStatus newStatus;

                        // When this returns true the user has denied the permission before, so an
                        // explanation is shown before asking again.
                        if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))//verifica se a permissão foi negada anteriormente
                        {
                            await DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoLocalAlerta, "OK");//Com permissão negada a priori(anterior) não faz o pedindo , só sai um pop up com uma mensagem diferente do primeiro pedido
                        }

                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);//se não for negado o pedido da permissão é enviado com o popup da appStore
                        newStatus = results[Plugin.Permissions.Abstractions.Permission.Location];

                        if (newStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)//verificar se a permissão foi autorizada
                        {
                            map.IsShowingUser = true;
                            // Show a fixed starting region first, so the map has something to
                            // display until GoToLocation gets a position fix.
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(0.3)));//define as coordenadas preferidas na primeira vez que abrimos a aplicação, antes do CheckAndGo
                            GoToLocation();
                        }
                        else if (newStatus != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoNegadaAlerta, AppResources.CorpoPermissaoNegadaAlerta, "OK");//Caso nem sendo definido no android a permissão ganha e seja definido uma permissão default como null, abre o popUp mas só saí quando o utilizador der OK
                        }
                    }
                    else
                    {
                        map.IsShowingUser = true;
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(0.3)));//define as coordenadas preferidas na primeira vez que abrimos a aplicação, antes do CheckAndGo
                        GoToLocation();
                    }
                }
                else
                {
                    map.IsShowingUser = true;
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(0.3)));
                    GoToLocation();
                }
            }
            catch (System.Exception)
            {
                //Do nothing
            }
        }

        public async void CheckAndGo()
        {
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);//verifica se foi acedido à localização
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)//com OK 
            {
                map.IsShowingUser = true;
                // This region is different from the start coordinates used in PermissionsLocation.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(37, -122), Distance.FromMiles(0.3)));
                GoToLocation();
            }
        }


        public async void GoToLocation()
        {
            try
            {

                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;//indica a precisão do GPS

                // Start listening only once. If it is already listening, the existing listener is
                // reused.
                if (!locator.IsListening)//vai à localização
                    await StartListening();

                if (locator.IsListening && locator.IsGeolocationEnabled)//se a localizaçãotiver ativada o GPS do aparelho 
                {
                    // Waits up to 30 seconds for a fix. If it times out, the exception goes to the
                    // catch below and the map keeps its previous region.
                    var position = await locator.GetPositionAsync(System.TimeSpan.FromMilliseconds(30000));//a localização vai demorar 30000ms a mostrar alguma coisa 
                    position.ToString();
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMiles(1)));
                }
                else
                {
                    // With GPS off, show a wider 10-mile region around the start coordinates and
                    // ask the user to turn location on.
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(10)));//Vai para as coordenadas definidas no inicio caso o GPS esteja desligado
                    await DisplayAlert("GPS desligado", "Por favor ligue os seus dados de localização para podermos determinar a sua posição", "Ok");
                }
                locator = null;
            }
            catch (System.Exception)//caso o erro seja em android mesmo com as permissões todas  tudo bem(acontece muitas vezes)
            {
                //Do nothing
            }

        }

        //****************************************************************************
        //**************************ADD PIN TO THE MAP********************************
        //****************************************************************************

        public async void AddPinsToMap()
        {
            map.CustomPins = new List<CustomPin>();
            map.Pins.Clear();

            foreach (Imovel im in Global.imoveis)
            {
                // A coordinate that fails to parse stays 0. InvariantCulture expects a dot as the
                // decimal separator, whatever the device culture is.
                double Lat = 0;
                double Long = 0;
                // Longitude is parsed first, but each value goes into its own variable, so the
                // order does not matter.
                double.TryParse(im.Longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out Long);
                double.TryParse(im.Latitude, NumberStyles.Any, CultureInfo.InvariantCulture, out Lat);

                AddPinToMap(map, Lat, Long, im.Title, im.Local, im.Id, im.AcedeFicha);
            }
        }


        public void AddPinToMap(CustomMap mad, double x, double y, string nome, string morada, string idimo, string edit)
        {
            
            // x is the latitude and y the longitude, in the order that Position expects.
            Position MyPosition = new Position(x, y);

            CustomPin pin = new CustomPin
            {
                Pin = new Pin
                {
                    Type = PinType.Place,
                    Position = MyPosition,
                    Label = AppResources.Imovel,
                    Address = AppResources.Morada
                },
                IsProsp = false,
                Id = idimo,
                Url = edit
            };

            // Keep the default resource texts when the property has no title or address.
            if (nome != null)
            {
                pin.Pin.Label = nome;
            }

            if (morada != null)
            {
                pin.Pin.Address = morada;
            }

            // Add the pin to both collections, so that CustomPins keeps the Id and Url for each
            // pin shown on the map.
            mad.CustomPins.Add(pin);
            mad.Pins.Add(pin.Pin);
        }

        async System.Threading.Tasks.Task StartListening()
        {
            await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(5), 10, true, new ListenerSettings
            {
                ActivityType = ActivityType.AutomotiveNavigation,
                AllowBackgroundUpdates = true,
                DeferLocationUpdates = true,
                DeferralDistanceMeters = 1,
                DeferralTime = TimeSpan.FromSeconds(1),
                ListenForSignificantChanges = true,
                PauseLocationUpdatesAutomatically = false
            });
        }

    }
}
