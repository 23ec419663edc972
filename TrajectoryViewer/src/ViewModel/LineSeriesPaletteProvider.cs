using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using System.Windows.Media;

namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// Colours each segment with the PointMetadata colour of its point, so limit breaches, jumps,
    /// colour-map values and gaps show; points without one keep the series stroke.
    /// </summary>
    public class LineSeriesPaletteProvider : IPaletteProvider
    {
        public Color? OverrideStrokeColor(IRenderableSeriesViewModel series, int index, IPointMetadata metadata)
        {
            return (metadata as PointMetadata)?.Color;
        }
    }
}
