// Stand-in for the chart surface of the SciChart WPF chart library (XAML namespace
// http://schemas.abtsoftware.co.uk/scichart), which is not served here. A plain WPF element that
// draws its bound line series, numeric axes, line annotations, title and legend itself; a mouse
// modifier drags editable lines (the viewer's guides) and shows a tooltip; a colour-map bar edits
// a minimum and maximum. Only the members the trajectory viewer calls exist.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Services;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core;
using SciChart.Data.Model;
using SciChart.Data.Numerics;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]

namespace SciChart.Charting.Visuals.Axes
{
    public enum AxisAlignment { Left, Bottom, Right }

    public interface IAxis
    {
        /// <summary>Width of the plot area in pixels.</summary>
        double ActualWidth { get; }
        /// <summary>Height of the plot area in pixels.</summary>
        double ActualHeight { get; }
        IRange VisibleRange { get; }
        IRange DataRange { get; }
        void AnimateVisibleRangeTo(IRange range, TimeSpan duration, Action completed);
    }
}

namespace SciChart.Charting.Services
{
    /// <summary>Handed to the viewport manager for each Y axis of a render pass.</summary>
    public class RenderPassInfo
    {
    }
}

namespace SciChart.Charting.ViewportManagers
{
    /// <summary>Decides the visible range of each axis on every render pass; by default it keeps it.</summary>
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
                (element as SciChartSurface)?.Attach();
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

    /// <summary>
    /// Carries the drawing properties of one line series; the surface gives it the series as
    /// DataContext and the style named by the series' StyleKey, whose setters bind them.
    /// </summary>
    public class LineSeriesPresenter : FrameworkElement
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Color), typeof(LineSeriesPresenter), new PropertyMetadata(Colors.Black));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(LineSeriesPresenter), new PropertyMetadata(1.0));
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(double[]), typeof(LineSeriesPresenter));

        public Color Stroke { get { return (Color)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double StrokeThickness { get { return (double)GetValue(StrokeThicknessProperty); } set { SetValue(StrokeThicknessProperty, value); } }
        public double[] StrokeDashArray { get { return (double[])GetValue(StrokeDashArrayProperty); } set { SetValue(StrokeDashArrayProperty, value); } }

        public LineRenderableSeriesViewModel Series => DataContext as LineRenderableSeriesViewModel;

        internal Pen CreatePen(Color color)
        {
            return new Pen(new SolidColorBrush(color), StrokeThickness) { DashStyle = StrokeDashArray == null ? DashStyles.Solid : new DashStyle(StrokeDashArray, 0) };
        }
    }

    public class SciChartSurface : Grid, ISciChartSurface
    {
        public static readonly DependencyProperty RenderableSeriesProperty = Register("RenderableSeries", typeof(IEnumerable), null);
        public static readonly DependencyProperty XAxesProperty = Register("XAxes", typeof(IEnumerable), null);
        public static readonly DependencyProperty YAxesProperty = Register("YAxes", typeof(IEnumerable), null);
        public static readonly DependencyProperty AnnotationsProperty = Register("Annotations", typeof(IEnumerable), null);
        public static readonly DependencyProperty ViewportManagerProperty = Register("ViewportManager", typeof(DefaultViewportManager), null);
        public static readonly DependencyProperty ChartTitleProperty = Register("ChartTitle", typeof(string), null);
        public static readonly DependencyProperty ShowLegendProperty = Register("ShowLegend", typeof(bool), false);

        private const double AxisSize = 64;
        private readonly DefaultViewportManager _defaultViewportManager = new DefaultViewportManager();
        private List<LineSeriesPresenter> _presenters = new List<LineSeriesPresenter>();
        private MouseModifier _chartModifier;
        private Rect _plot = new Rect(0, 0, 1, 1);

        public SciChartSurface()
        {
            ClipToBounds = true;
            ChartModifier = new MouseModifier();
        }

        public IEnumerable RenderableSeries { get { return (IEnumerable)GetValue(RenderableSeriesProperty); } set { SetValue(RenderableSeriesProperty, value); } }
        public IEnumerable XAxes { get { return (IEnumerable)GetValue(XAxesProperty); } set { SetValue(XAxesProperty, value); } }
        public IEnumerable YAxes { get { return (IEnumerable)GetValue(YAxesProperty); } set { SetValue(YAxesProperty, value); } }
        public IEnumerable Annotations { get { return (IEnumerable)GetValue(AnnotationsProperty); } set { SetValue(AnnotationsProperty, value); } }
        public DefaultViewportManager ViewportManager { get { return (DefaultViewportManager)GetValue(ViewportManagerProperty); } set { SetValue(ViewportManagerProperty, value); } }
        public string ChartTitle { get { return (string)GetValue(ChartTitleProperty); } set { SetValue(ChartTitleProperty, value); } }
        public bool ShowLegend { get { return (bool)GetValue(ShowLegendProperty); } set { SetValue(ShowLegendProperty, value); } }

        /// <summary>Never null; it lies over the whole surface and takes the mouse input.</summary>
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

        internal Rect Plot => _plot;

        public void InvalidateElement()
        {
            InvalidateVisual();
        }

        public void AnimateZoomExtents(TimeSpan duration)
        {
            foreach (NumericAxisViewModel axis in Axes(XAxes).Concat(Axes(YAxes)))
            {
                ZoomExtents(axis);
            }
            InvalidateVisual();
        }

        /// <summary>Writes the surface as it is drawn now; the legend only when includeLegends is set.</summary>
        public void ExportToFile(string fileName, ExportType exportType, bool includeLegends)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                Draw(dc, includeLegends && ShowLegend);
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(SciChartSurface), new FrameworkPropertyMetadata(defaultValue, OnChartPropertyChanged));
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

        /// <summary>Attaches the series and axes to this surface and styles a presenter per series.</summary>
        internal void Attach()
        {
            _presenters = new List<LineSeriesPresenter>();
            foreach (LineRenderableSeriesViewModel series in (RenderableSeries ?? new object[0]).OfType<LineRenderableSeriesViewModel>())
            {
                if (series.DataSeries != null)
                {
                    series.DataSeries.ParentSurface = this;
                }
                LineSeriesPresenter presenter = new LineSeriesPresenter { DataContext = series };
                if (series.StyleKey != null)
                {
                    presenter.Style = TryFindResource(series.StyleKey) as Style;
                }
                _presenters.Add(presenter);
            }
            foreach (NumericAxisViewModel axis in Axes(XAxes).Concat(Axes(YAxes)))
            {
                axis.Surface = this;
            }
            InvalidateVisual();
        }

        internal static List<NumericAxisViewModel> Axes(IEnumerable axes)
        {
            return (axes ?? new object[0]).OfType<NumericAxisViewModel>().ToList();
        }

        internal bool IsXAxis(NumericAxisViewModel axis) => Axes(XAxes).Contains(axis);

        internal NumericAxisViewModel YAxisOf(string id)
        {
            List<NumericAxisViewModel> yAxes = Axes(YAxes);
            return yAxes.FirstOrDefault(a => a.Id == id) ?? yAxes.FirstOrDefault();
        }

        /// <summary>X: all series; Y: the series drawn against that axis. Null without finite data.</summary>
        internal IRange GetDataRange(NumericAxisViewModel axis)
        {
            bool isX = IsXAxis(axis);
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            foreach (LineSeriesPresenter presenter in _presenters)
            {
                IDataSeries data = presenter.Series.DataSeries;
                if (data == null || (!isX && YAxisOf(presenter.Series.YAxisId) != axis))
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
                axis.Ranged = true;
            }
        }

        internal static double ToDouble(IComparable value)
        {
            return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        internal double ToPixel(NumericAxisViewModel axis, double value, bool horizontal)
        {
            double min = ToDouble(axis.VisibleRange.Min);
            double max = ToDouble(axis.VisibleRange.Max);
            double f = max != min ? (value - min) / (max - min) : 0.5;
            double pixel = horizontal ? _plot.Left + f * _plot.Width : _plot.Bottom - f * _plot.Height;
            return Math.Max(-1e6, Math.Min(1e6, pixel));
        }

        internal double FromPixel(NumericAxisViewModel axis, double pixel, bool horizontal)
        {
            double min = ToDouble(axis.VisibleRange.Min);
            double max = ToDouble(axis.VisibleRange.Max);
            double f = horizontal ? (pixel - _plot.Left) / _plot.Width : (_plot.Bottom - pixel) / _plot.Height;
            return min + f * (max - min);
        }

        /// <summary>The editable line annotation within 5 px of the point, or null.</summary>
        internal LineAnnotationViewModel HitAnnotation(Point point)
        {
            NumericAxisViewModel xAxis = Axes(XAxes).FirstOrDefault();
            foreach (LineAnnotationViewModel annotation in (Annotations ?? new object[0]).OfType<LineAnnotationViewModel>().Where(a => a.IsEditable))
            {
                bool vertical = annotation is VerticalLineAnnotationViewModel;
                NumericAxisViewModel axis = vertical ? xAxis : YAxisOf(annotation.YAxisId);
                if (axis != null && Math.Abs(ToPixel(axis, ToDouble(vertical ? annotation.X1 : annotation.Y1), vertical) - (vertical ? point.X : point.Y)) < 5)
                {
                    return annotation;
                }
            }
            return null;
        }

        internal void MoveAnnotation(LineAnnotationViewModel annotation, Point point)
        {
            if (annotation is VerticalLineAnnotationViewModel)
            {
                annotation.X1 = FromPixel(Axes(XAxes).First(), point.X, true);
            }
            else
            {
                annotation.Y1 = FromPixel(YAxisOf(annotation.YAxisId), point.Y, false);
            }
            InvalidateVisual();
        }

        /// <summary>Index of the drawn point nearest to the given point within maxDistance pixels, or -1.</summary>
        internal int NearestIndex(Point point, double maxDistance)
        {
            NumericAxisViewModel xAxis = Axes(XAxes).FirstOrDefault();
            int best = -1;
            double bestDistance = maxDistance * maxDistance;
            foreach (LineSeriesPresenter presenter in _presenters)
            {
                IDataSeries data = presenter.Series.DataSeries;
                NumericAxisViewModel yAxis = YAxisOf(presenter.Series.YAxisId);
                if (data == null || xAxis == null || yAxis == null)
                {
                    continue;
                }
                for (int i = 0; i < data.XValues.Count; i++)
                {
                    double dx = ToPixel(xAxis, data.XValues[i], true) - point.X;
                    double dy = ToPixel(yAxis, data.YValues[i], false) - point.Y;
                    if (dx * dx + dy * dy < bestDistance)
                    {
                        bestDistance = dx * dx + dy * dy;
                        best = i;
                    }
                }
            }
            return best;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Draw(dc, ShowLegend);
        }

        private Brush ThemeBrush(string key, Brush fallback)
        {
            return TryFindResource(key) as Brush ?? fallback;
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        /// <summary>Lays out the plot area, ranges the axes and draws everything.</summary>
        private void Draw(DrawingContext dc, bool legend)
        {
            Brush foreground = ThemeBrush("ChartForeground", Brushes.Black);
            dc.DrawRectangle(ThemeBrush("ChartBackground", Brushes.White), null, new Rect(0, 0, ActualWidth, ActualHeight));
            List<NumericAxisViewModel> xAxes = Axes(XAxes);
            List<NumericAxisViewModel> yAxes = Axes(YAxes);
            string[] title = (ChartTitle ?? "").Split('\n');
            double left = 8 + AxisSize * yAxes.Count(a => a.AxisAlignment != AxisAlignment.Right);
            double right = 8 + AxisSize * yAxes.Count(a => a.AxisAlignment == AxisAlignment.Right);
            double top = 8 + 15 * title.Length;
            _plot = new Rect(left, top, Math.Max(1, ActualWidth - left - right), Math.Max(1, ActualHeight - top - 44));

            DefaultViewportManager viewportManager = ViewportManager ?? _defaultViewportManager;
            RenderPassInfo renderPassInfo = new RenderPassInfo();
            foreach (NumericAxisViewModel axis in xAxes.Concat(yAxes))
            {
                axis.ActualWidth = _plot.Width;
                axis.ActualHeight = _plot.Height;
                if (!axis.Ranged)
                {
                    ZoomExtents(axis);
                }
            }
            foreach (NumericAxisViewModel axis in xAxes)
            {
                axis.VisibleRange = viewportManager.CalculateNewXRange(axis);
            }
            foreach (NumericAxisViewModel axis in yAxes)
            {
                axis.VisibleRange = viewportManager.CalculateNewYRange(axis, renderPassInfo);
            }

            Pen framePen = new Pen(foreground, 1);
            Pen gridPen = new Pen(ThemeBrush("ChartGridLines", Brushes.Gainsboro), 1);
            dc.DrawRectangle(null, framePen, _plot);
            int leftIndex = 0;
            int rightIndex = 0;
            foreach (NumericAxisViewModel axis in xAxes)
            {
                DrawAxis(dc, axis, _plot.Bottom, foreground, axis == xAxes[0] ? gridPen : null);
            }
            foreach (NumericAxisViewModel axis in yAxes)
            {
                double position = axis.AxisAlignment == AxisAlignment.Right ? _plot.Right + AxisSize * rightIndex++ : _plot.Left - AxisSize * leftIndex++;
                DrawAxis(dc, axis, position, foreground, axis == yAxes[0] ? gridPen : null);
            }

            dc.PushClip(new RectangleGeometry(_plot));
            foreach (LineSeriesPresenter presenter in _presenters)
            {
                NumericAxisViewModel yAxis = YAxisOf(presenter.Series.YAxisId);
                if (xAxes.Count > 0 && yAxis != null)
                {
                    DrawSeries(dc, presenter, xAxes[0], yAxis);
                }
            }
            foreach (LineAnnotationViewModel annotation in (Annotations ?? new object[0]).OfType<LineAnnotationViewModel>())
            {
                Pen pen = new Pen(new SolidColorBrush(annotation.Stroke), annotation.StrokeThickness) { DashStyle = annotation.StrokeDashArray == null ? DashStyles.Solid : new DashStyle(annotation.StrokeDashArray, 0) };
                NumericAxisViewModel yAxis = YAxisOf(annotation.YAxisId);
                if (annotation is VerticalLineAnnotationViewModel && xAxes.Count > 0)
                {
                    double x = ToPixel(xAxes[0], ToDouble(annotation.X1), true);
                    dc.DrawLine(pen, new Point(x, _plot.Top), new Point(x, _plot.Bottom));
                }
                else if (annotation is HorizontalLineAnnotationViewModel && yAxis != null)
                {
                    double y = ToPixel(yAxis, ToDouble(annotation.Y1), false);
                    dc.DrawLine(pen, new Point(_plot.Left, y), new Point(_plot.Right, y));
                }
            }
            dc.Pop();

            for (int i = 0; i < title.Length; i++)
            {
                FormattedText line = Text(title[i], foreground);
                dc.DrawText(line, new Point(_plot.Left + (_plot.Width - line.Width) / 2, 4 + 15 * i));
            }
            if (legend)
            {
                DrawLegend(dc, foreground);
            }
        }

        private void DrawAxis(DrawingContext dc, NumericAxisViewModel axis, double position, Brush foreground, Pen gridPen)
        {
            bool horizontal = IsXAxis(axis);
            Pen tickPen = new Pen(foreground, 1);
            double min = ToDouble(axis.VisibleRange.Min);
            double max = ToDouble(axis.VisibleRange.Max);
            foreach (double tick in TickCalculator.GetTicks(min, max, (int)((horizontal ? _plot.Width : _plot.Height) / 70) + 1))
            {
                double pixel = ToPixel(axis, tick, horizontal);
                FormattedText label = Text(tick.ToString(axis.TextFormatting ?? "G6", CultureInfo.CurrentCulture), foreground);
                if (horizontal)
                {
                    if (gridPen != null)
                    {
                        dc.DrawLine(gridPen, new Point(pixel, _plot.Top), new Point(pixel, _plot.Bottom));
                    }
                    dc.DrawLine(tickPen, new Point(pixel, position), new Point(pixel, position + 4));
                    dc.DrawText(label, new Point(pixel - label.Width / 2, position + 5));
                }
                else
                {
                    bool onRight = axis.AxisAlignment == AxisAlignment.Right;
                    if (gridPen != null)
                    {
                        dc.DrawLine(gridPen, new Point(_plot.Left, pixel), new Point(_plot.Right, pixel));
                    }
                    dc.DrawLine(tickPen, new Point(position, pixel), new Point(position + (onRight ? 4 : -4), pixel));
                    dc.DrawText(label, new Point(onRight ? position + 6 : position - 6 - label.Width, pixel - label.Height / 2));
                }
            }
            FormattedText title = Text(axis.AxisTitle, foreground);
            if (horizontal)
            {
                dc.DrawText(title, new Point(_plot.Left + (_plot.Width - title.Width) / 2, position + 22));
            }
            else
            {
                double x = axis.AxisAlignment == AxisAlignment.Right ? position + AxisSize - 16 : position - AxisSize + 2;
                dc.PushTransform(new RotateTransform(-90, x, _plot.Top + _plot.Height / 2));
                dc.DrawText(title, new Point(x - title.Width / 2, _plot.Top + _plot.Height / 2));
                dc.Pop();
            }
        }

        /// <summary>Draws the line in runs of equal colour; the colour of a segment is that of its end point.</summary>
        private void DrawSeries(DrawingContext dc, LineSeriesPresenter presenter, NumericAxisViewModel xAxis, NumericAxisViewModel yAxis)
        {
            LineRenderableSeriesViewModel series = presenter.Series;
            IDataSeries data = series.DataSeries;
            if (data == null)
            {
                return;
            }
            List<Tuple<Color, StreamGeometry>> runs = new List<Tuple<Color, StreamGeometry>>();
            StreamGeometryContext context = null;
            Color current = presenter.Stroke;
            Point last = new Point();
            bool hasLast = false;
            bool figureOpen = false;
            for (int i = 0; i < data.XValues.Count; i++)
            {
                double x = data.XValues[i];
                double y = data.YValues[i];
                if (double.IsNaN(x) || double.IsNaN(y))
                {
                    hasLast = false;
                    figureOpen = false;
                    continue;
                }
                Point point = new Point(ToPixel(xAxis, x, true), ToPixel(yAxis, y, false));
                Color color = series.PaletteProvider?.OverrideStrokeColor(series, i, data.Metadata[i]) ?? presenter.Stroke;
                if (hasLast)
                {
                    if (context == null || color != current)
                    {
                        context?.Close();
                        StreamGeometry geometry = new StreamGeometry();
                        runs.Add(Tuple.Create(color, geometry));
                        context = geometry.Open();
                        current = color;
                        figureOpen = false;
                    }
                    if (!figureOpen)
                    {
                        context.BeginFigure(last, false, false);
                        figureOpen = true;
                    }
                    context.LineTo(point, true, false);
                }
                last = point;
                hasLast = true;
            }
            context?.Close();
            foreach (Tuple<Color, StreamGeometry> run in runs)
            {
                dc.DrawGeometry(null, presenter.CreatePen(run.Item1), run.Item2);
            }
        }

        private void DrawLegend(DrawingContext dc, Brush foreground)
        {
            List<LineSeriesPresenter> entries = _presenters.Where(p => !string.IsNullOrEmpty(p.Series.DataSeries?.SeriesName)).ToList();
            if (entries.Count == 0)
            {
                return;
            }
            List<FormattedText> names = entries.Select(p => Text(p.Series.DataSeries.SeriesName, foreground)).ToList();
            double width = 36 + names.Max(n => n.Width);
            Rect box = new Rect(_plot.Right - width - 8, _plot.Top + 8, width, 6 + 16 * entries.Count);
            dc.DrawRectangle(ThemeBrush("ChartBackground", Brushes.White), new Pen(foreground, 0.5), box);
            for (int i = 0; i < entries.Count; i++)
            {
                double y = box.Top + 11 + 16 * i;
                dc.DrawLine(entries[i].CreatePen(entries[i].Stroke), new Point(box.Left + 6, y), new Point(box.Left + 26, y));
                dc.DrawText(names[i], new Point(box.Left + 30, y - names[i].Height / 2));
            }
        }
    }

    /// <summary>
    /// Lies over the surface: the left button drags an editable line, and hovering shows
    /// TooltipDataContext's object for the nearest point in TooltipTemplate.
    /// </summary>
    public class MouseModifier : Canvas
    {
        public static readonly DependencyProperty TooltipDataContextProperty = DependencyProperty.Register("TooltipDataContext", typeof(Func<SeriesInfo, object>), typeof(MouseModifier));
        public static readonly DependencyProperty TooltipTemplateProperty = DependencyProperty.Register("TooltipTemplate", typeof(DataTemplate), typeof(MouseModifier));
        public static readonly DependencyProperty ShowTooltipProperty = DependencyProperty.Register("ShowTooltip", typeof(bool), typeof(MouseModifier), new PropertyMetadata(true));

        private readonly ToolTip _toolTip = new ToolTip { Placement = PlacementMode.Relative };
        private LineAnnotationViewModel _dragged;

        public MouseModifier()
        {
            Background = Brushes.Transparent;
            _toolTip.PlacementTarget = this;
        }

        public Func<SeriesInfo, object> TooltipDataContext { get { return (Func<SeriesInfo, object>)GetValue(TooltipDataContextProperty); } set { SetValue(TooltipDataContextProperty, value); } }
        public DataTemplate TooltipTemplate { get { return (DataTemplate)GetValue(TooltipTemplateProperty); } set { SetValue(TooltipTemplateProperty, value); } }
        public bool ShowTooltip { get { return (bool)GetValue(ShowTooltipProperty); } set { SetValue(ShowTooltipProperty, value); } }

        private SciChartSurface Surface => Parent as SciChartSurface;

        /// <summary>Ends a drag in progress.</summary>
        public void ResetInertia()
        {
            _dragged = null;
            ReleaseMouseCapture();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            _dragged = Surface?.HitAnnotation(e.GetPosition(this));
            if (_dragged != null)
            {
                CaptureMouse();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ResetInertia();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _toolTip.IsOpen = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            SciChartSurface surface = Surface;
            Point point = e.GetPosition(this);
            if (surface == null)
            {
                return;
            }
            if (_dragged != null && e.LeftButton == MouseButtonState.Pressed)
            {
                _toolTip.IsOpen = false;
                surface.MoveAnnotation(_dragged, point);
                return;
            }
            int index = ShowTooltip && TooltipDataContext != null && surface.Plot.Contains(point) ? surface.NearestIndex(point, 20) : -1;
            if (index < 0)
            {
                _toolTip.IsOpen = false;
                return;
            }
            _toolTip.Content = TooltipDataContext(new SeriesInfo(index));
            _toolTip.ContentTemplate = TooltipTemplate;
            _toolTip.HorizontalOffset = point.X + 14;
            _toolTip.VerticalOffset = point.Y + 14;
            _toolTip.IsOpen = true;
        }
    }

    /// <summary>
    /// A vertical bar filled with ColorMap; boxes above and below edit Maximum and Minimum, which
    /// take a typed value when the box loses the focus or the mouse leaves the control.
    /// </summary>
    public class HeatmapColorMap : DockPanel
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(HeatmapColorMap), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(HeatmapColorMap), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ColorMapProperty = DependencyProperty.Register("ColorMap", typeof(Brush), typeof(HeatmapColorMap), new PropertyMetadata(null, OnColorMapChanged));

        private readonly Rectangle _bar = new Rectangle();
        private readonly TextBox _maximumBox;
        private readonly TextBox _minimumBox;

        public HeatmapColorMap()
        {
            Children.Add(_maximumBox = Box("Maximum", Dock.Top));
            Children.Add(_minimumBox = Box("Minimum", Dock.Bottom));
            Children.Add(_bar);
        }

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public Brush ColorMap { get { return (Brush)GetValue(ColorMapProperty); } set { SetValue(ColorMapProperty, value); } }

        private TextBox Box(string property, Dock dock)
        {
            TextBox box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding(property) { Source = this, Mode = BindingMode.TwoWay });
            SetDock(box, dock);
            return box;
        }

        /// <summary>Runs before the MouseLeave handlers, so they see the typed values.</summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            _maximumBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            _minimumBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            base.OnMouseLeave(e);
        }

        /// <summary>A linear gradient is shown from its first stop at the bottom to its last at the top.</summary>
        private static void OnColorMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Brush brush = e.NewValue as Brush;
            if (brush is LinearGradientBrush gradient)
            {
                brush = new LinearGradientBrush(gradient.GradientStops, new Point(0, 1), new Point(0, 0));
            }
            ((HeatmapColorMap)d)._bar.Fill = brush;
        }
    }
}
