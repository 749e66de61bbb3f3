/*
 * Scales the content about its top-left corner during a pinch and translates it so the pinch point
 * stays near the fingers, inside the container. escala carries over between gestures, and the
 * translation reached at the end of each pinch is saved in xOffset/yOffset as the start of the
 * next one.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    /// <summary>
    /// Zooms its content around the pinch point and keeps it inside its bounds.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        double escala = 1, escalaInicial = 1, xOffset, yOffset;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                escalaInicial = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the last update, weighted by the scale at the start;
                // e.g. escala 2, started at 2, e.Scale 1.1 gives 2 + 0.1 × 2 = 2.2. The result
                // never drops below 1.
                escala = Math.Max(1, escala + (e.Scale - 1) * escalaInicial);
                double origemX = (e.ScaleOrigin.X * Width - xOffset * Width) / (escalaInicial * Width);
                double origemY = (e.ScaleOrigin.Y * Height - yOffset * Height) / (escalaInicial * Height);
                double alvoX = xOffset - origemX * Content.Width * (escala - escalaInicial);
                double alvoY = yOffset - origemY * Content.Height * (escala - escalaInicial);
                // Clamps the translation to the range −Width × (escala − 1) to 0, so at 2× on a
                // 300-wide content it stays in −300 to 0; at escala 1 it is forced to 0.
                Content.TranslationX = Math.Min(0, Math.Max(alvoX, -Content.Width * (escala - 1)));
                Content.TranslationY = Math.Min(0, Math.Max(alvoY, -Content.Height * (escala - 1)));
                Content.Scale = escala;
            }
            else if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }
    }
}
