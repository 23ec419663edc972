// Stand-in for the data and MVVM model types of the SciChart WPF chart library, which is not
// served here. Only what the trajectory viewer calls: ranges, XY data series that keep what is
// appended, axis / line-series / line-annotation view models and the tooltip's SeriesInfo. The
// SciChartSurface of this stand-in (Surface.cs) draws them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Data.Model;

namespace SciChart.Core
{
    /// <summary>Image format of SciChartSurface.ExportToFile.</summary>
    public enum ExportType { Png }
}

namespace SciChart.Data.Model
{
    /// <summary>A range whose bounds are boxed doubles.</summary>
    public interface IRange
    {
        IComparable Min { get; }
        IComparable Max { get; }
        IComparable Diff { get; }
    }

    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }
        public double Max { get; set; }

        IComparable IRange.Min => Min;
        IComparable IRange.Max => Max;
        IComparable IRange.Diff => Max - Min;

        public void SetMinMax(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}

namespace SciChart.Data.Numerics
{
    /// <summary>Round tick values (1, 2 or 5 times a power of ten) for an axis.</summary>
    public static class TickCalculator
    {
        public static List<double> GetTicks(double min, double max, int count)
        {
            var ticks = new List<double>();
            if (!(max > min) || count < 1 || double.IsInfinity(max - min))
            {
                return ticks;
            }
            double raw = (max - min) / count;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double n = raw / magnitude;
            double step = (n < 1.5 ? 1 : n < 3 ? 2 : n < 7 ? 5 : 10) * magnitude;
            for (double t = Math.Ceiling(min / step) * step; t <= max; t += step)
            {
                ticks.Add(Math.Abs(t) < step * 1e-9 ? 0 : t);
            }
            return ticks;
        }
    }
}

namespace SciChart.Charting.Model.ChartData
{
    /// <summary>The point under the mouse, handed to the tooltip's data-context function.</summary>
    public class SeriesInfo
    {
        public SeriesInfo(int dataSeriesIndex)
        {
            DataSeriesIndex = dataSeriesIndex;
        }

        public int DataSeriesIndex { get; }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>Marker for the metadata stored with each point.</summary>
    public interface IPointMetadata
    {
    }

    public interface IDataSeries
    {
        string SeriesName { get; }
        /// <summary>The surface that shows the series; set when the series is attached to one.</summary>
        ISciChartSurface ParentSurface { get; set; }
        List<double> XValues { get; }
        List<double> YValues { get; }
        List<IPointMetadata> Metadata { get; }
    }

    public class XyDataSeries<TX, TY> : IDataSeries
    {
        private int _suspended;

        public string SeriesName { get; set; }
        public bool AcceptsUnsortedData { get; set; }
        public ISciChartSurface ParentSurface { get; set; }
        public List<double> XValues { get; } = new List<double>();
        public List<double> YValues { get; } = new List<double>();
        public List<IPointMetadata> Metadata { get; } = new List<IPointMetadata>();

        public void Append(TX x, TY y, IPointMetadata metadata)
        {
            XValues.Add(Convert.ToDouble(x));
            YValues.Add(Convert.ToDouble(y));
            Metadata.Add(metadata);
            Redraw();
        }

        /// <summary>Appends made until the returned token is disposed do not redraw the surface.</summary>
        public IDisposable SuspendUpdates()
        {
            _suspended++;
            return new Resume(this);
        }

        private void Redraw()
        {
            if (_suspended == 0 && ParentSurface is SciChartSurface surface)
            {
                surface.Dispatcher.BeginInvoke(new Action(surface.InvalidateElement));
            }
        }

        private sealed class Resume : IDisposable
        {
            private XyDataSeries<TX, TY> _series;

            public Resume(XyDataSeries<TX, TY> series)
            {
                _series = series;
            }

            public void Dispose()
            {
                if (_series != null)
                {
                    _series._suspended--;
                    _series.Redraw();
                    _series = null;
                }
            }
        }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IAxisViewModel
    {
    }

    /// <summary>A numeric axis: the surface lays it out, ranges it and draws it.</summary>
    public class NumericAxisViewModel : IAxisViewModel, IAxis
    {
        private IRange _visibleRange = new DoubleRange(0, 10);

        public AxisAlignment AxisAlignment { get; set; }
        public string Id { get; set; }
        public string AxisTitle { get; set; }
        public string TextFormatting { get; set; }
        /// <summary>Fractions of the data span added below (Min) and above (Max) on zoom extents.</summary>
        public DoubleRange GrowBy { get; } = new DoubleRange(0, 0);

        /// <summary>Never null: a null assignment keeps the previous range.</summary>
        public IRange VisibleRange
        {
            get { return _visibleRange; }
            set { _visibleRange = value ?? _visibleRange; }
        }

        /// <summary>Range of the data drawn against this axis; null while it has none.</summary>
        public IRange DataRange => Surface?.GetDataRange(this);

        public double ActualWidth { get; internal set; }
        public double ActualHeight { get; internal set; }

        internal SciChartSurface Surface { get; set; }
        /// <summary>Set once the axis has been given a range from its data or by a zoom.</summary>
        internal bool Ranged { get; set; }

        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration, Action completed)
        {
            VisibleRange = range;
            Ranged = true;
            Surface?.InvalidateElement();
            completed?.Invoke();
        }
    }

    /// <summary>Gives the stroke colour of a point; null keeps the series' Stroke.</summary>
    public interface IPaletteProvider
    {
        Color? OverrideStrokeColor(IRenderableSeriesViewModel series, int index, IPointMetadata metadata);
    }

    public interface IRenderableSeriesViewModel
    {
        IDataSeries DataSeries { get; }
    }

    /// <summary>
    /// A line series. The surface draws it through a LineSeriesPresenter styled with the resource
    /// named by StyleKey.
    /// </summary>
    public class LineRenderableSeriesViewModel : IRenderableSeriesViewModel
    {
        public IDataSeries DataSeries { get; set; }
        public Color Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public double[] StrokeDashArray { get; set; }
        public string YAxisId { get; set; }
        public bool IsSelected { get; set; }
        public IPaletteProvider PaletteProvider { get; set; }
        public string StyleKey { get; set; }
    }

    public interface IAnnotationViewModel
    {
        IComparable X1 { get; set; }
        IComparable Y1 { get; set; }
    }

    /// <summary>A line across the plot; editable lines can be dragged with the mouse.</summary>
    public abstract class LineAnnotationViewModel : IAnnotationViewModel, INotifyPropertyChanged
    {
        private IComparable _x1;
        private IComparable _y1;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color Stroke { get; set; }
        public double StrokeThickness { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }
        public bool IsEditable { get; set; }
        public string YAxisId { get; set; }

        public IComparable X1
        {
            get { return _x1; }
            set { _x1 = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("X1")); }
        }

        public IComparable Y1
        {
            get { return _y1; }
            set { _y1 = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Y1")); }
        }
    }

    /// <summary>A horizontal line at Y1 on the axis YAxisId.</summary>
    public class HorizontalLineAnnotationViewModel : LineAnnotationViewModel
    {
    }

    /// <summary>A vertical line at X1.</summary>
    public class VerticalLineAnnotationViewModel : LineAnnotationViewModel
    {
    }
}
