/*
 * Shows a web address full-screen in a WebView, with a small 40×40 image button pinned to the
 * top-left corner for going back. The navigation bar is turned off for this page. The status bar
 * is hidden through the platform IStatusBar service each time the page appears and shown again
 * when it disappears, so the rest of the app gets it back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix
{
    public class VRWebPage : ContentPage
    {
        WebView vrView;
        public VRWebPage(String urlVR)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            vrView = new WebView();
            // The string converts implicitly to a URL web view source, so the page loads the
            // address as given.
            vrView.Source = urlVR;

            Button backBut = new Button { WidthRequest = 40, HeightRequest = 40, BackgroundColor = Color.Transparent, Image = "Repor.png" };

            // The status bar is shown again before leaving, since OnAppearing hid it;
            // OnDisappearing restores it too when the page is left another way.
            backBut.Clicked += (sender, e) =>
             {
                 DependencyService.Get<IStatusBar>().ShowStatusBar();
                 Navigation.PopAsync(true);
             };

            var finalLayout = new RelativeLayout
            {
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The web view fills the whole relative layout, following the parent's width and
            // height.
            finalLayout.Children.Add(vrView,
                Constraint.Constant(0d),
                Constraint.Constant(0d),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.RelativeToParent((parent) => { return parent.Height; })
                );

            // Added after the web view, so the button is drawn on top of it at a fixed 40×40 size
            // in the top-left corner.
            finalLayout.Children.Add(backBut,
                Constraint.Constant(0d),
                Constraint.Constant(0d),
                Constraint.Constant(40),
                Constraint.Constant(40)
                );

            // The outer stack has no padding, so the relative layout and its web view reach the
            // page edges.
            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };

            stack.Children.Add(finalLayout);

            Content = stack;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // Runs on every appearance, so the status bar is hidden again when the page is shown
            // after another page was on top.
            DependencyService.Get<IStatusBar>().HideStatusBar();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Every way of leaving the page runs this, so the status bar is always restored.
            DependencyService.Get<IStatusBar>().ShowStatusBar();
        }

        private void OnBackClicked(object sender, System.EventArgs e)
        {
            DependencyService.Get<IStatusBar>().ShowStatusBar();
            Navigation.PopAsync(true);
        }
    }
}
