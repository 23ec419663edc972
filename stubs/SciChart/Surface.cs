// Stand-in for the chart surface of the SciChart WPF chart library (XAML namespace
// http://schemas.abtsoftware.co.uk/scichart), which is not served here. A plain WPF element that
// draws nothing: it holds the series, axes and annotations bound to it, attaches each series to
// itself (ParentSurface), sets the axes' visible ranges on a zoom through the viewport manager,
// and writes itself as a PNG image. The chart modifier, the colour map and the series style's
// target only carry the properties the window binds. Only the members the trajectory viewer
// calls or binds exist.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Services;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core;
using SciChart.Data.Model;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]

namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment { Left, Bottom, Right }

    public interface IAxis
    {
        /// <summary>Width in pixels: the whole surface's, as nothing is laid out.</summary>
        double ActualWidth { get; }
        /// <summary>Height in pixels: the whole surface's, as nothing is laid out.</summary>
        double ActualHeight { get; }
        IRange VisibleRange { get; }
        IRange DataRange { get; }
        void AnimateVisibleRangeTo(IRange range, TimeSpan duration, Action completed);
    }
}

namespace SciChart.Charting.Services
{
    /// <summary>Handed to the viewport manager for each Y axis when the ranges are set.</summary>
    public class RenderPassInfo
    {
    }
}

namespace SciChart.Charting.ViewportManagers
{
    /// <summary>Decides the visible range of each axis whenever a zoom sets them; by default it keeps it.</summary>
    public class DefaultViewportManager
    {
        protected virtual IRange OnCalculateNewXRange(IAxis xAxis)
        {
            return xAxis.VisibleRange;
        }

        protected virtual IRange OnCalculateNewYRange(IAxis yAxis, RenderPassInfo renderPassInfo)
        {
            return yAxis.VisibleRange;
        }

        internal IRange CalculateNewXRange(IAxis xAxis) => OnCalculateNewXRange(xAxis);

        internal IRange CalculateNewYRange(IAxis yAxis, RenderPassInfo renderPassInfo) => OnCalculateNewYRange(yAxis, renderPassInfo);
    }
}

namespace SciChart.Charting
{
    /// <summary>Named resource dictionaries that SetTheme merges into an element's resources.</summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, ResourceDictionary> Themes = new Dictionary<string, ResourceDictionary>();

        public static void AddTheme(string name, ResourceDictionary theme)
        {
            Themes[name] = theme;
        }

        public static void SetTheme(DependencyObject element, string name)
        {
            if (element is FrameworkElement frameworkElement && Themes.TryGetValue(name, out ResourceDictionary theme))
            {
                frameworkElement.Resources.MergedDictionaries.Add(theme);
            }
        }
    }
}

namespace SciChart.Charting.Visuals
{
    public interface ISciChartSurface
    {
        IList<IAxis> XAxes { get; }
        IList<IAxis> YAxes { get; }
    }

    /// <summary>The element type a line-series style (StyleKey) targets; its setters bind these properties.</summary>
    public class LineSeriesPresenter : FrameworkElement
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Color), typeof(LineSeriesPresenter), new PropertyMetadata(Colors.Black));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(LineSeriesPresenter), new PropertyMetadata(1.0));
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(double[]), typeof(LineSeriesPresenter));

        public Color Stroke { get { return (Color)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public double[] StrokeDashArray { get { return (double[])GetValue(StrokeDashArrayProperty); } set { SetValue(StrokeDashArrayProperty, value); } }
    }

    public class SciChartSurface : Grid, ISciChartSurface
    {
        public static readonly DependencyProperty RenderableSeriesProperty = Register("RenderableSeries", typeof(IEnumerable), OnChartPropertyChanged);
        public static readonly DependencyProperty XAxesProperty = Register("XAxes", typeof(IEnumerable), OnChartPropertyChanged);
        public static readonly DependencyProperty YAxesProperty = Register("YAxes", typeof(IEnumerable), OnChartPropertyChanged);
        public static readonly DependencyProperty AnnotationsProperty = Register("Annotations", typeof(IEnumerable), null);
        public static readonly DependencyProperty ViewportManagerProperty = Register("ViewportManager", typeof(DefaultViewportManager), null);
        public static readonly DependencyProperty ChartTitleProperty = Register("ChartTitle", typeof(string), null);
        public static readonly DependencyProperty ShowLegendProperty = Register("ShowLegend", typeof(bool), null);

        private MouseModifier _chartModifier;

        public SciChartSurface()
        {
            ChartModifier = new MouseModifier();
        }

        public IEnumerable RenderableSeries { get { return (IEnumerable)GetValue(RenderableSeriesProperty); } set { SetValue(RenderableSeriesProperty, value); } }
        public IEnumerable XAxes { get { return (IEnumerable)GetValue(XAxesProperty); } set { SetValue(XAxesProperty, value); } }
        public IEnumerable YAxes { get { return (IEnumerable)GetValue(YAxesProperty); } set { SetValue(YAxesProperty, value); } }
        public IEnumerable Annotations { get { return (IEnumerable)GetValue(AnnotationsProperty); } set { SetValue(AnnotationsProperty, value); } }
        public DefaultViewportManager ViewportManager { get { return (DefaultViewportManager)GetValue(ViewportManagerProperty); } set { SetValue(ViewportManagerProperty, value); } }
        public string ChartTitle { get { return (string)GetValue(ChartTitleProperty); } set { SetValue(ChartTitleProperty, value); } }
        public bool ShowLegend { get { return (bool)GetValue(ShowLegendProperty); } set { SetValue(ShowLegendProperty, value); } }

        /// <summary>Never null; it is a child of the surface, so its bindings see the surface's DataContext.</summary>
        public MouseModifier ChartModifier
        {
            get { return _chartModifier; }
            set
            {
                Children.Remove(_chartModifier);
                _chartModifier = value ?? new MouseModifier();
                Children.Add(_chartModifier);
            }
        }

        IList<IAxis> ISciChartSurface.XAxes => Axes(XAxes).Cast<IAxis>().ToList();
        IList<IAxis> ISciChartSurface.YAxes => Axes(YAxes).Cast<IAxis>().ToList();

        public void InvalidateElement()
        {
            InvalidateVisual();
        }

        /// <summary>Sets every axis to its data range, grown by its GrowBy.</summary>
        public void AnimateZoomExtents(TimeSpan duration)
        {
            foreach (NumericAxisViewModel axis in Axes(XAxes).Concat(Axes(YAxes)))
            {
                ZoomExtents(axis);
            }
            CalculateRanges();
        }

        /// <summary>Writes the surface element as it is shown now; there is no legend to include.</summary>
        public void ExportToFile(string fileName, ExportType exportType, bool includeLegends)
        {
            // Drawn through a brush so that the surface's offset in its parent does not shift the image.
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new VisualBrush(this), null, new Rect(0, 0, ActualWidth, ActualHeight));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            BitmapEncoder encoder = exportType == ExportType.Bmp ? new BmpBitmapEncoder() : exportType == ExportType.Jpeg ? new JpegBitmapEncoder() : new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        private static DependencyProperty Register(string name, Type type, PropertyChangedCallback changed)
        {
            return DependencyProperty.Register(name, type, typeof(SciChartSurface), new PropertyMetadata(changed));
        }

        private static void OnChartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SciChartSurface surface = (SciChartSurface)d;
            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= surface.OnCollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += surface.OnCollectionChanged;
            }
            surface.Attach();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Attach();
        }

        /// <summary>Attaches the series and axes to this surface.</summary>
        private void Attach()
        {
            foreach (IRenderableSeriesViewModel series in (RenderableSeries ?? new object[0]).OfType<IRenderableSeriesViewModel>())
            {
                if (series.DataSeries != null)
                {
                    series.DataSeries.ParentSurface = this;
                }
            }
            foreach (NumericAxisViewModel axis in Axes(XAxes).Concat(Axes(YAxes)))
            {
                axis.Surface = this;
            }
        }

        private static List<NumericAxisViewModel> Axes(IEnumerable axes)
        {
            return (axes ?? new object[0]).OfType<NumericAxisViewModel>().ToList();
        }

        private NumericAxisViewModel YAxisOf(string id)
        {
            List<NumericAxisViewModel> yAxes = Axes(YAxes);
            return yAxes.FirstOrDefault(a => a.Id == id) ?? yAxes.FirstOrDefault();
        }

        /// <summary>X: all series; Y: the series on that axis. Null without finite data.</summary>
        internal IRange GetDataRange(NumericAxisViewModel axis)
        {
            bool isX = Axes(XAxes).Contains(axis);
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            foreach (LineRenderableSeriesViewModel series in (RenderableSeries ?? new object[0]).OfType<LineRenderableSeriesViewModel>())
            {
                IDataSeries data = series.DataSeries;
                if (data == null || (!isX && YAxisOf(series.YAxisId) != axis))
                {
                    continue;
                }
                foreach (double value in isX ? data.XValues : data.YValues)
                {
                    if (!double.IsNaN(value) && !double.IsInfinity(value))
                    {
                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                    }
                }
            }
            return min <= max ? new DoubleRange(min, max) : null;
        }

        private static void ZoomExtents(NumericAxisViewModel axis)
        {
            if (axis.DataRange is DoubleRange range)
            {
                double span = range.Max - range.Min;
                if (span == 0)
                {
                    span = range.Max != 0 ? Math.Abs(range.Max) : 1;
                }
                axis.VisibleRange = new DoubleRange(range.Min - span * axis.GrowBy.Min, range.Max + span * axis.GrowBy.Max);
            }
        }

        /// <summary>Lets the viewport manager decide each visible range, X axes first, as a render pass of the library does.</summary>
        internal void CalculateRanges()
        {
            DefaultViewportManager viewportManager = ViewportManager;
            if (viewportManager == null)
            {
                return;
            }
            RenderPassInfo renderPassInfo = new RenderPassInfo();
            foreach (NumericAxisViewModel axis in Axes(XAxes))
            {
                axis.VisibleRange = viewportManager.CalculateNewXRange(axis);
            }
            foreach (NumericAxisViewModel axis in Axes(YAxes))
            {
                axis.VisibleRange = viewportManager.CalculateNewYRange(axis, renderPassInfo);
            }
        }
    }

    /// <summary>
    /// The chart modifier. It carries the tracker properties the window binds (TooltipDataContext,
    /// TooltipTemplate, ShowTooltip); it shows no tooltip and moves nothing.
    /// </summary>
    public class MouseModifier : FrameworkElement
    {
        public static readonly DependencyProperty TooltipDataContextProperty = DependencyProperty.Register("TooltipDataContext", typeof(Func<SeriesInfo, object>), typeof(MouseModifier));
        public static readonly DependencyProperty TooltipTemplateProperty = DependencyProperty.Register("TooltipTemplate", typeof(DataTemplate), typeof(MouseModifier));
        public static readonly DependencyProperty ShowTooltipProperty = DependencyProperty.Register("ShowTooltip", typeof(bool), typeof(MouseModifier), new PropertyMetadata(true));

        public Func<SeriesInfo, object> TooltipDataContext { get { return (Func<SeriesInfo, object>)GetValue(TooltipDataContextProperty); } set { SetValue(TooltipDataContextProperty, value); } }
        public DataTemplate TooltipTemplate { get { return (DataTemplate)GetValue(TooltipTemplateProperty); } set { SetValue(TooltipTemplateProperty, value); } }
        public bool ShowTooltip { get { return (bool)GetValue(ShowTooltipProperty); } set { SetValue(ShowTooltipProperty, value); } }

        /// <summary>Nothing is panned or dragged on this surface, so there is no motion to stop.</summary>
        public void ResetInertia()
        {
        }
    }

    /// <summary>The colour-map legend: a plain element that holds ColorMap and the Minimum and Maximum the window binds.</summary>
    public class HeatmapColorMap : FrameworkElement
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(HeatmapColorMap), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(HeatmapColorMap), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ColorMapProperty = DependencyProperty.Register("ColorMap", typeof(Brush), typeof(HeatmapColorMap));

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public Brush ColorMap { get { return (Brush)GetValue(ColorMapProperty); } set { SetValue(ColorMapProperty, value); } }
    }
}
