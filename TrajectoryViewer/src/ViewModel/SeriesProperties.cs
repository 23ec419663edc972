/*
 * Bundles one chart series' x/y data with its display settings: colour, identifier, title,
 * selection state and stroke thickness.
 */
using SciChart.Charting.Model.DataSeries;
using System.Windows.Media;

namespace TrajectoryViewer.ViewModel
{
    class SeriesProperties
    {
        public XyDataSeries<double, double> Data { get; set; }
        public Color SeriesColor { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
        public bool Selected { get; set; }
        public int StrokeThickness { get; set; }
    }
}
