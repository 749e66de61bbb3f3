/*
 * Shows a map page for viewing or picking a property's position. The constructor puts an ExtMap in
 * a stack, centres it on a fixed default point and, when coordinates are given, pans to and pins
 * the position read from Global.thisImovel. When editing is allowed, an Ok toolbar item copies the
 * static latitudeEdit and longitudeEdit strings into Global.thisImovel and pops the page.
 * PermissionsLocation checks Android location permission before panning. Panning and pinning both
 * go through one-shot 500 ms timers, so they take effect after the calling method has returned.
 */
using System;
using System.Globalization;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using CyroTix;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Acr.UserDialogs;
using Position = Xamarin.Forms.Maps.Position;

namespace CyroTix
{
    public class PickLocationProspeccaoPage : ContentPage
    {
        ExtMap map;
        StackLayout stack;
        string nome;
        string morada;
        string latitude;
        string longitude;
        bool listy;
        /// <summary>
        /// Static, so the value is shared by every instance of the page and outlives it; each
        /// construction resets both to the caller's values.
        /// </summary>
        public static string latitudeEdit = "";
        public static string longitudeEdit = "";



        public PickLocationProspeccaoPage(string lat, string longi, string nom, string mor, bool canEdit)
        {
            latitude = lat;
            longitude = longi;
            nome = nom;
            morada = mor;
            // Ok stores the given position unless a point is tapped on the map.
            latitudeEdit = lat ?? "";
            longitudeEdit = longi ?? "";

            map = new ExtMap(canEdit) { };

            // Default view shown until a later GoToLocation timer fires; the span covers 0.3 miles
            // around the centre.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(38.7223, -9.1393), Distance.FromMiles(0.3)));
            stack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

            stack.Children.Add(map);

            Content = stack;

            // The guard tests the constructor arguments, but the position that is panned to and
            // pinned is parsed from Global.thisImovel; a string that fails to parse leaves 0.
            if (!string.IsNullOrWhiteSpace(latitude) && !string.IsNullOrWhiteSpace(longitude))
            {
                double lati = 0, longit = 0;
                double.TryParse(Global.thisImovel.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out lati);
                double.TryParse(Global.thisImovel.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out longit);
                GoToLocation(lati, longit);
                AddPinToMap(map, lati, longit, nome, morada, "", "");
            }

            if (canEdit)
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = "Ok",
                    Command = new Command(() =>
                    {
                        if (Global.thisImovel!= null) {                           
                            // Commas are turned into '.' so the stored strings parse under
                            // invariant culture later. If no point was picked, the position the
                            // page was given is stored.
                            Global.thisImovel.Latitude = latitudeEdit.Replace(',', '.');
                            Global.thisImovel.Longitude = longitudeEdit.Replace(',', '.');
                        }                                                   
                        // Pops whether or not Global.thisImovel was updated; the returned task is
                        // not awaited.
                        Navigation.PopAsync(true);
                    })
                });
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

        }
        /// <summary>
        /// Runs as async void, so callers cannot await it, and any exception is swallowed by the
        /// catch at the end. On Android the location permission is checked and, if missing,
        /// requested, possibly after a rationale alert; only a granted status pans the map. Other
        /// platforms pan straight away.
        /// </summary>
        public async void PermissionsLocation(string t)
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    if (status != PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoAlerta, AppResources.CorpoPermissaoLocalAlerta, "OK");
                        }
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                        // The request returns a dictionary keyed by permission; the Location entry
                        // decides the outcome.
                        status = results[Permission.Location];
                        if (status == PermissionStatus.Granted)
                        {
                            double x = 0, y = 0;
                            
                            double.TryParse(latitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out x);
                            double.TryParse(longitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out y);
                            // Zero in either coordinate, including a failed parse, falls back to
                            // the fixed default centre; e.g. latitude "0" with longitude "12.5"
                            // gives x = 0, so the default is used.
                            if (x != 0 && y != 0)
                            {
                                GoToLocation(x, y);
                            }
                            else
                            {
                                GoToLocation(38.7223, -9.1393);
                            }
                        }
                    }
                    else if (status == PermissionStatus.Granted)
                    {
                        double x = 0, y = 0;
                        double.TryParse(latitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out x);
                        double.TryParse(longitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out y);
                        if (x != 0 && y != 0)
                        {
                            GoToLocation(x, y);
                        }
                        else
                        {
                            GoToLocation(38.7223, -9.1393);
                        }
                    }
                    else if (status != PermissionStatus.Unknown)
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.TituloPermissaoNegadaAlerta, AppResources.CorpoPermissaoNegadaAlerta, "OK");
                    }
                }
                else
                {
                    double x = 0, y = 0;
                    double.TryParse(latitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out x);
                    double.TryParse(longitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out y);
                    if (x != 0 && y != 0)
                    {
                        GoToLocation(x, y);
                    }
                    else
                    {
                        GoToLocation(38.7223, -9.1393);
                    }
                }
            }
            catch(Exception)
            {

            }
        }
        
        /// <summary>
        /// The timer callback returns false, so it runs once, 500 ms later; the try only guards the
        /// scheduling, not the later MoveToRegion call.
        /// </summary>
        public async void GoToLocation(double x, double y)
        {
            try
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(x, y), Distance.FromMiles(0.3)));
                    return false;
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds a generic pin whose label and address default to resource strings and are
        /// replaced by nome and morada when those are not null; an empty string still replaces
        /// them. The pin is added to the map passed in, once, after 500 ms.
        /// </summary>
        public void AddPinToMap(ExtMap mad, double x, double y, string nome, string morada, string id, string edit)
        {
            var position = new Position(x, y);

            var pin = new Pin
            {

                Type = PinType.Generic,
                Position = position,
                Label = AppResources.Imovel,
                Address = AppResources.Morada,
            };


            if (nome != null)
            {
                pin.Label = nome;
            }
            if (morada != null)
            {
                pin.Address = morada;
            }
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                mad.Pins.Add(pin);
                return false;
            });

        }
    }
}
