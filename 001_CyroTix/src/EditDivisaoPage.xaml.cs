/*
 * Lets the user edit one room of a property: area, pavimentos, paredes, tectos and notes,
 * prefilled from the constructor arguments. The constructor builds the input fields and groups
 * them in a titled block inside a scroll view, with a save button below. A hidden spinner overlay
 * is laid over everything. Pressing save calls SetDivisoes, which sends all five values to the web
 * service. On success it closes the page; on failure it shows an error alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace CyroTix
{
    public class EditDivisaoPage : ContentPage
    {
        ActivityIndicator loading = new ActivityIndicator();
        StackLayout loadingLayout;
        Entry area;
        Entry pavimentos;
        Entry paredes;
        Entry tectos;
        Editor obs;
        Button guardarButton;
        /// <summary>
        /// Ids of the property and the room, passed back unchanged in every save request.
        /// </summary>
        string imovel;
        string divisao;

        WebCalls webcalls;

        /// <summary>
        /// nome only sets the page title; are, pav, par, tect and observ prefill the four entries
        /// and the notes editor, in that order.
        /// </summary>
        public EditDivisaoPage(string idimovel, string nome, string iddivisao,
            string are, string pav, string par, string tect, string observ)
        {
            this.Title = nome;

            this.BackgroundColor = Color.White;

            webcalls = new WebCalls();
            imovel = idimovel;
            divisao = iddivisao;

            // Only the area entry asks for a telephone keyboard, which favours digit input; the
            // other entries use the default keyboard.
            area = new Entry { Text = are , Placeholder = AppResources.Area, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor, Keyboard = Keyboard.Telephone };
            var areaStackLayout = new StackLayout
            {
                Children = 
                {
                    new Label { Text = AppResources.Area, FontSize=11, TextColor=Color.Silver},
                    area
                }
            };

            pavimentos = new Entry { Text = pav, Placeholder = AppResources.Pavimentos, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor };
            var pavimentosStackLayout = new StackLayout
            {
                Children = 
                {
                    new Label { Text = AppResources.Pavimentos, FontSize=11, TextColor=Color.Silver},
                    pavimentos
                }
            };

            paredes = new Entry { Text = par, Placeholder = AppResources.Paredes, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor };
            var paredesStackLayout = new StackLayout
            {
                Children = 
                {
                    new Label { Text = AppResources.Paredes, FontSize=11, TextColor=Color.Silver},
                    paredes
                }
            };

            tectos = new Entry { Text = tect, Placeholder = AppResources.Tectos, HeightRequest = 50, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor };
            var tectosStackLayout = new StackLayout
            {
                Children = 
                {
                    new Label { Text = AppResources.Tectos, FontSize=11, TextColor=Color.Silver},
                    tectos
                }
            };

            obs = new Editor { Text = observ, HeightRequest = 150, HorizontalOptions = LayoutOptions.FillAndExpand, TextColor = Global.JALVIROBlueColor , BackgroundColor = Color.FromRgb(240,240,240)};
            var obsStackLayout = new StackLayout
            {
                Children = 
                {
                    new Label { Text = AppResources.Observacoes, FontSize=11, TextColor=Color.Silver},
                    obs
                }
            };

            // This order is the order in which the fields appear inside the block titled Editar.
            var fields = new List<View> { areaStackLayout, pavimentosStackLayout, paredesStackLayout, tectosStackLayout, obsStackLayout };

            var block = new JALVIROLayoutBlock(AppResources.Editar, fields);

            guardarButton = new Button
            {
                Text = AppResources.Guardar,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Global.JALVIROBlueColor,
                FontSize = 18,
                HeightRequest = 50
            };
            // Each press starts SetDivisoes without awaiting it.
            guardarButton.Clicked += (sender, e) =>
            {
                SetDivisoes();
            };

            var btn = new StackLayout
            {
                Children =
                {
                    guardarButton
                },
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };

            // The scroll view holds the field block so the notes editor stays reachable on small
            // screens, while the save button sits below it outside the scroll view.
            var content = new StackLayout
            {
                Children = 
                {
                    new ScrollView{
                        Content = block,
                    },
                    btn
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0
            };

            // Full-page spinner layer; alpha 0 keeps it see-through. It is added after content
            // below, so it is drawn on top of the fields and the button.
            var loadingContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgba(100, 100, 100, 0),

            };

            this.loadingLayout = loadingContent;

            loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            loadingContent.Children.Add(loading);

            var layout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            layout.Children.Add(content
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            layout.Children.Add(loadingLayout
                , Constraint.Constant(0)
                , Constraint.Constant(0)
                , Constraint.RelativeToParent(parent => parent.Width)
                , Constraint.RelativeToParent(
                parent => parent.Height));

            this.Content = layout;
            // The overlay starts hidden; SetDivisoes shows it only while a request is in flight.
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }

     
        /// <summary>
        /// Sends the entry texts exactly as typed, with no parsing or checks, and "0" as the last
        /// argument. On success the page is popped with animation. On failure an alert is shown and
        /// the page stays open with its values. The overlay is hidden in both cases once the call
        /// returns.
        /// </summary>
        public async void SetDivisoes()
        {
            loading.IsRunning = true;
            loadingLayout.IsVisible = true;

            // Unlike AddDivisao, this does not call Global.CheckLogged first.
            if (await webcalls.setDivisaoDetails(imovel, divisao, area.Text, pavimentos.Text, paredes.Text, tectos.Text, obs.Text, "0"))
            {
                // PopAsync is not awaited, so the overlay is hidden below while the page may still
                // be animating away.
                Navigation.PopAsync(true);
            }
            else
            {
                this.DisplayAlert(AppResources.TituloErroAlerta, AppResources.CorpoErroLigacaoServidorAlerta, "Ok");
            }
            loading.IsRunning = false;
            loadingLayout.IsVisible = false;
        }
    }
}
