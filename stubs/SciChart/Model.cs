// Stand-in for the data and MVVM model types of the SciChart WPF chart library, which is not
// served here. Only what the trajectory viewer calls: ranges, XY data series that keep the points
// appended to them, axis / line-series / line-annotation view models and the tooltip's SeriesInfo.
// Nothing is drawn: the SciChartSurface of this stand-in (Surface.cs) holds them and sets the
// axes' visible ranges.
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
    public enum ExportType { Png, Jpeg, Bmp }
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
    /// <summary>Only gives the namespace the viewer imports; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace SciChart.Charting.Model.ChartData
{
    /// <summary>The point a tooltip is asked about, handed to the tooltip's data-context function.</summary>
    public class SeriesInfo
    {
        public int DataSeriesIndex { get; set; }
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
        /// <summary>The surface that holds the series; set when the series is attached to one.</summary>
        ISciChartSurface ParentSurface { get; set; }
        List<double> XValues { get; }
        List<double> YValues { get; }
    }

    public class XyDataSeries<TX, TY> : IDataSeries
    {
        public string SeriesName { get; set; }
        public bool AcceptsUnsortedData { get; set; }
        public ISciChartSurface ParentSurface { get; set; }
        public List<double> XValues { get; } = new List<double>();
        public List<double> YValues { get; } = new List<double>();

        /// <summary>Keeps the point; its metadata only coloured the drawn line, so it is not kept.</summary>
        public void Append(TX x, TY y, IPointMetadata metadata)
        {
            XValues.Add(Convert.ToDouble(x));
            YValues.Add(Convert.ToDouble(y));
        }

        /// <summary>Nothing is drawn, so there are no redraws to hold back; the token only closes the block.</summary>
        public IDisposable SuspendUpdates()
        {
            return new UpdateSuspender();
        }

        private sealed class UpdateSuspender : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IAxisViewModel
    {
    }

    /// <summary>A numeric axis: the surface it is attached to gives its data range and size.</summary>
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

        /// <summary>Range of the series' data against this axis; null while it has none.</summary>
        public IRange DataRange => Surface?.GetDataRange(this);

        /// <summary>Nothing is laid out, so the axis spans the whole surface.</summary>
        public double ActualWidth => Surface?.ActualWidth ?? 0;
        public double ActualHeight => Surface?.ActualHeight ?? 0;

        internal SciChartSurface Surface { get; set; }

        /// <summary>Sets the range at once and lets the surface's viewport manager adjust it.</summary>
        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration, Action completed)
        {
            VisibleRange = range;
            Surface?.CalculateRanges();
            completed?.Invoke();
        }
    }

    /// <summary>Marks the colouring of a line series; nothing is drawn, so it is never asked.</summary>
    public interface IPaletteProvider
    {
    }

    public interface IRenderableSeriesViewModel
    {
        IDataSeries DataSeries { get; }
    }

    /// <summary>A line series: its data and the Y axis it belongs to; the stroke properties are only kept.</summary>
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

    /// <summary>A line across the plot; a change of X1 or Y1 is reported through PropertyChanged.</summary>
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
