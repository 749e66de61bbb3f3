// Stand-in for the Syncfusion.SfChart.XForms library: SfChart, a View that holds its axes, legend and series; series bind to the chart's binding context.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Draws no chart; the library renders its series against the axes, with the legend.
    /// </summary>
    public class SfChart : View
    {
        public SfChart() => Series.CollectionChanged += (s, e) =>
        {
            if (e.NewItems != null) foreach (ChartSeries c in e.NewItems) SetInheritedBindingContext(c, BindingContext);
        };

        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartLegend Legend { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var c in Series) SetInheritedBindingContext(c, BindingContext);
        }
    }

    public enum EdgeLabelsDrawingMode { Center, Shift }

    public class ChartAxis
    {
        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }
        public ChartAxisLabelStyle LabelStyle { get; set; }
        public bool IsVisible { get; set; } = true;
    }

    public class CategoryAxis : ChartAxis { }

    public class NumericalAxis : ChartAxis { }

    public class ChartLabelStyle
    {
        public Color TextColor { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle { }

    public class ChartLegendLabelStyle : ChartLabelStyle { }

    public class ChartLegend
    {
        public ChartLegendLabelStyle LabelStyle { get; set; }
    }

    public class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Color Color { get; set; }
        public string Label { get; set; }
    }

    public class SplineSeries : ChartSeries
    {
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public double StrokeWidth { get; set; }
    }
}
