// Stand-in for the Plot element of OxyPlot.Wpf (XAML namespace http://oxyplot.org/wpf), which is
// not served here. It holds only what the curve editors use: placed as <oxy:Plot/>, it draws the
// points of its DataContext (an object with "Points", a sequence of OxyPlot.DataPoint, and
// "Title") as a line in a frame, and redraws when the DataContext announces a change of them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// This stub reads Points and Title from its DataContext by reflection and draws them as one
    /// line, whereas OxyPlot's Plot draws the series declared inside it and does not read its
    /// DataContext that way.
    /// </summary>
    public class Plot : FrameworkElement
    {
        private const double Inset = 36;

        public Plot()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldSource = e.OldValue as INotifyPropertyChanged;
            if (oldSource != null)
                oldSource.PropertyChanged -= OnSourcePropertyChanged;
            var newSource = e.NewValue as INotifyPropertyChanged;
            if (newSource != null)
                newSource.PropertyChanged += OnSourcePropertyChanged;
            InvalidateVisual();
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null || e.PropertyName == "Points" || e.PropertyName == "Title")
                InvalidateVisual();
        }

        private object Read(string name)
        {
            var property = DataContext == null ? null : DataContext.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(DataContext);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // A plot in an auto-sized dialog would otherwise get no room at all.
            return new Size(Math.Min(360, availableSize.Width), Math.Min(260, availableSize.Height));
        }

        protected override void OnRender(DrawingContext dc)
        {
            var area = new Rect(Inset, Inset / 2, Math.Max(0, ActualWidth - 1.5 * Inset), Math.Max(0, ActualHeight - 1.5 * Inset));
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, ActualWidth, ActualHeight));
            dc.DrawRectangle(null, new Pen(Brushes.Black, 1), area);

            var title = Read("Title") as string;
            if (!String.IsNullOrEmpty(title))
                dc.DrawText(Text(title), new Point(Inset, 2));

            var points = (Read("Points") as IEnumerable<DataPoint> ?? new DataPoint[] { }).ToList();
            if (points.Count == 0 || area.Width == 0 || area.Height == 0)
                return;

            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X);
            // The Y range is stretched to include 0 here, unlike OxyPlot's automatic axes, which
            // do not force zero into the range: points with Y from 5 to 9 are drawn against 0 to
            // 9.
            double minY = Math.Min(0, points.Min(p => p.Y)), maxY = points.Max(p => p.Y);
            double spanX = maxX > minX ? maxX - minX : 1, spanY = maxY > minY ? maxY - minY : 1;
            Func<DataPoint, Point> toScreen = p => new Point(
                area.Left + (p.X - minX) / spanX * area.Width,
                area.Bottom - (p.Y - minY) / spanY * area.Height);

            var line = new StreamGeometry();
            using (StreamGeometryContext context = line.Open())
            {
                context.BeginFigure(toScreen(points[0]), false, false);
                context.PolyLineTo(points.Skip(1).Select(toScreen).ToList(), true, true);
            }
            dc.DrawGeometry(null, new Pen(Brushes.SteelBlue, 2), line);
            foreach (DataPoint p in points)
                dc.DrawEllipse(Brushes.SteelBlue, null, toScreen(p), 3, 3);

            // the ranges of both axes at the frame's corners
            dc.DrawText(Text(Label(minY)), new Point(2, area.Bottom - 8));
            dc.DrawText(Text(Label(maxY)), new Point(2, area.Top - 6));
            dc.DrawText(Text(Label(minX)), new Point(area.Left, area.Bottom + 2));
            FormattedText right = Text(Label(maxX));
            dc.DrawText(right, new Point(area.Right - right.Width, area.Bottom + 2));
        }

        private static string Label(double value)
        {
            return value.ToString("G4", CultureInfo.CurrentCulture);
        }

        private FormattedText Text(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
