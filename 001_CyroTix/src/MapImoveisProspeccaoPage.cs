/*
 * Shows a map with one pin per property in Global.imoveis and then tries to center it on the
 * device's position. The constructor builds a CustomMap centered on hardcoded coordinates and
 * places it in a StackLayout. It then starts the location permission flow and adds the pins. On
 * Android, PermissionsLocation2 checks or requests location permission before turning on the user
 * marker and calling GoToLocation2; other platforms go straight there. GoToLocation2 recenters on
 * a fresh GPS fix, or on the default coordinates with an alert when geolocation is off.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

using Xamarin.Forms;
using FFImageLoading.Forms;

using Xamarin.Forms.Maps;

using Plugin.Geolocator;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Messaging;
using Plugin.Media;


namespace CyroTix
{
    public class MapImoveisProspeccaoPage : ContentPage
    {
        CustomMap map;

        StackLayout stack;

        string nome;
        string morada;
        string latitude;
        string longitude;
        bool listy;
        public static string latitudeEdit = "";
        public static string longitudeEdit = "";

        public MapImoveisProspeccaoPage(string lat, string longi, string nom, string mor, bool isList, bool canEdit)
        {

            latitude = lat;
            longitude = longi;
            nome = nom;
            morada = mor;
            listy = isList;


            map = new CustomMap();

            // Starting view with a 1-mile radius, shown until GoToLocation2 replaces it with a
            // closer 0.3-mile view.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(1.0)));

            // Must be non-null before AddPinsToMap2 runs at the end of the constructor, because
            // AddPinToMap adds to this list.
            map.CustomPins = new List<CustomPin>();

            stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            stack.Children.Add(map);

            Content = stack;


            // PermissionsLocation2 is async void, so the constructor continues to AddPinsToMap2 as
            // soon as the first await yields, without waiting for the permission prompt.
            PermissionsLocation2("");
            AddPinsToMap2();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


        }

        public async void PermissionsLocation2(string t)
        {


            try
            {

                if (Device.RuntimePlatform == "Android")
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    // When permission is missing, a rationale alert is shown first if the platform
                    // asks for one, and then status is replaced by the result of the request.
                    if (status != PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            await DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoLocalAlerta, "OK");
                        }

                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                        status = results[Permission.Location];
                    }

                    // An Unknown result shows nothing, while any other non-granted result shows
                    // the denial alert through the app's main page.
                    if (status == PermissionStatus.Granted)
                    {
                        map.IsShowingUser = true;
                        GoToLocation2();
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoNegadaAlerta, AppResources.CorpoPermissaoNegadaAlerta, "OK");
                    }
                }
                else
                {
                    // No permission check is made on non-Android platforms before enabling the
                    // user marker.
                    map.IsShowingUser = true;
                    GoToLocation2();
                }


            }

            catch (Exception ex)
            {

            }
        }

        public async void GoToLocation2()
        {

            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                if (locator.IsGeolocationEnabled)
                {
                    var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10), default(CancellationToken), false);

                    position.ToString();

                    // The move is deferred by 500 ms, and returning false makes the timer fire
                    // only once.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Distance.FromMiles(0.3)));
                        return false;
                    });
                }
                else
                {
                    // Same one-shot deferred move, but to the default coordinates, made before the
                    // GPS-off alert is awaited.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(0.3)));
                        return false;
                    });

                    await DisplayAlert(AppResources.TituloGpsDesligadoAlerta, AppResources.CorpoGpsDesligadoAlerta, "Ok");
                }


            }

            catch (Exception ex)
            {

            }

        }

        public async void AddPinsToMap2()
        {


            foreach (var imovel in Global.imoveis)
            {
                double latt = 0;
                double lonn = 0;
                // Invariant culture makes a dot decimal such as "38.72" parse the same on any
                // device locale; if parsing fails, the value stays 0.
                double.TryParse(imovel.Longitude, NumberStyles.Any, CultureInfo.InvariantCulture, out lonn);
                double.TryParse(imovel.Latitude, NumberStyles.Any, CultureInfo.InvariantCulture, out latt); 

                // AddPinToMap takes latitude as x and longitude as y, which matches the order
                // passed here.
                AddPinToMap(map, latt, lonn, imovel.Title, imovel.Local, imovel.Id, imovel.AcedeFicha);
            }
        }


        public void AddPinToMap(CustomMap mad, double x, double y, string nome, string morada, string id, string edit)
        {


            // The resource strings are only defaults; AddPinToMap replaces them with nome and
            // morada when these are not null, and an empty string also replaces them.
            var pin = new Pin
            {
                Type = PinType.Place,
                Position = new Position(x, y),
                Label = AppResources.Imovel,
                Address = AppResources.Morada
            };

            // Wraps the pin with the property's id, a prospecting flag, and the AcedeFicha value
            // stored in Url.
            var custPin = new CustomPin()
            {
                Pin = pin,
                IsProsp = true,
                Id = id,
                Url = edit
            };

            if (nome != null)
            {
                custPin.Pin.Label = nome;
            }

            if (morada != null)
            {
                custPin.Pin.Address = morada;
            }

            // The same Pin object goes into both CustomPins and the map's standard Pins
            // collection.
            mad.CustomPins.Add(custPin);

            mad.Pins.Add(custPin.Pin);
        }

       
        /// <summary>
        /// Returns false so it can serve as a one-shot Device.StartTimer callback that recenters on
        /// the default coordinates.
        /// </summary>
        bool GoToDefaultRegion()
        {


            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(38.7223, -9.1393), Distance.FromMiles(0.3)));

            return false;
        }
    }
}
