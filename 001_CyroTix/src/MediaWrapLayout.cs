/*
 * Lays visible children in rows and wraps to a new row, Spacing below, when the next child would
 * pass the width. Arrumar serves both passes: OnMeasure calls it without placing to get the
 * height, and LayoutChildren calls it to place children from x, y.
 */
using System;
using Xamarin.Forms;

namespace CyroTix
{
    /// <summary>
    /// Lays its thumbnails out left to right and wraps them into a new row when the width runs out.
    /// </summary>
    public class MediaWrapLayout : Layout<View>
    {
        public double Spacing { get; set; } = 5;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double altura = Arrumar(widthConstraint, false);
            // With an infinite width no row ever wraps, and the width reported is 0.
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, altura));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrumar(width, true, x, y);
        }

        double Arrumar(double largura, bool posicionar, double x0 = 0, double y0 = 0)
        {
            double x = 0, y = 0, alturaLinha = 0;
            foreach (var filho in Children)
            {
                if (!filho.IsVisible)
                    continue;
                var tamanho = filho.Measure(largura, double.PositiveInfinity).Request;
                // The x > 0 test puts an over-wide child alone on a row instead of leaving an
                // empty row; e.g. width 100, Spacing 5: a second 60-wide child tests 65 + 60 > 100
                // and wraps.
                if (x > 0 && x + tamanho.Width > largura)
                {
                    x = 0;
                    y += alturaLinha + Spacing;
                    alturaLinha = 0;
                }
                if (posicionar)
                    LayoutChildIntoBoundingRegion(filho, new Rectangle(x0 + x, y0 + y, tamanho.Width, tamanho.Height));
                x += tamanho.Width + Spacing;
                alturaLinha = Math.Max(alturaLinha, tamanho.Height);
            }
            return y + alturaLinha;
        }
    }
}
