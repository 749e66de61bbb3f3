/*
 * Displays a map centred on one location given as latitude and longitude strings, with a pin
 * labelled by a name and address. The constructor parses the coordinates, centres the map through
 * GoToLocation and adds the pin with AddPinToMap, which fills both the CustomMap's CustomPins list
 * and its standard Pins collection. Blank coordinates fall back to a fixed default centre with no
 * pin.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using Plugin.Messaging;

namespace CyroTix
{
    public class ShowLocationMapPage : ContentPage
    {

        public static string latitudeEdit = "";
        public static string longitudeEdit = "";

        CustomMap map;
        StackLayout stack;
        string nome;
        string morada;
        string latitude;
        string longitude;
        bool listy;

        public ShowLocationMapPage(string lat, string longi, string nom, string mor)
        {
            latitude = lat;
            longitude = longi;
            nome = nom;
            morada = mor;

            map = new CustomMap() {  };
            // Set before any pin is added, since AddPinToMap appends to this list.
            map.CustomPins = new List<CustomPin>();

            stack = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand

            };


            stack.Children.Add(map);


            Content = stack;


            if (!string.IsNullOrWhiteSpace(latitude) && !string.IsNullOrWhiteSpace(longitude))
            {
                double xMapa = 0;
                double yMapa = 0;

                // Invariant culture makes the dot the decimal separator whatever the device
                // locale, so "38.72" parses as 38.72; a failed parse leaves the value at 0.
                double.TryParse(latitude, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out xMapa);
                double.TryParse(longitude, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out yMapa);

                GoToLocation(xMapa, yMapa);
                AddPinToMap(map, xMapa, yMapa, nome, morada, "", "");


            }
            else
            {
                // Without both coordinates the map is centred on a fixed default position and no
                // pin is added.
                GoToLocation(38.7223, -9.1393);

            }

        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

        }



        public async void GoToLocation(double x, double y)
        {


            // The catch only sees errors raised while scheduling the timer; the callback itself
            // runs later, outside this try.
            try
            {
                // The move is deferred by 500 ms on a one-shot timer instead of running
                // immediately.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
         {

     // The visible region spans a 0.3 mile radius, roughly 480 metres, around the given point.
     map.MoveToRegion(MapSpan.FromCenterAndRadius(
                           new Position(x, y), Distance.FromMiles(0.3)));


             return false; // stops the timer
         });

            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Função que coloca os Pins no Mapa
        /// </summary>
        /// <param name="mad">O Mapa</param>
        /// <param name="x">A Latitude</param>
        /// <param name="y">A Longitude</param>
        /// <param name="nome">O Nome que fica no pin</param>
        /// <param name="morada">A Morada que fica no Pin</param>
        /// <param name="id">O Id do Pin</param>
        public void AddPinToMap(CustomMap mad, double x, double y, string nome, string morada, string id, string edit)
        {
            var position = new Position(x, y); // Latitude, Longitude

            // Label and address default to resource text; IsProsp is always true here, while Id
            // and Url come straight from id and edit.
            var pin = new CustomPin
            {
                Pin = new Pin
                {

                    Type = PinType.Place,
                    Position = position,
                    Label = AppResources.Imovel,
                    Address = AppResources.Morada,

                },
                IsProsp = true,
                Id = id,
                Url = edit
            };

            // Only null keeps the default text; an empty string still replaces it, and the same
            // holds for morada below.
            if (nome != null)
            {
                pin.Pin.Label = nome;
            }

            if (morada != null)
            {
                pin.Pin.Address = morada;
            }

            // Each pin goes into both collections, keeping every CustomPins entry paired with its
            // Pin on the map.
            mad.CustomPins.Add(pin);

            mad.Pins.Add(pin.Pin);
        }


    }
}
