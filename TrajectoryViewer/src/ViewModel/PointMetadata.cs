using SciChart.Charting.Model.DataSeries;
using System.Windows.Media;

namespace TrajectoryViewer.ViewModel
{
    /// <summary>
    /// The colour of one appended point; LineSeriesPaletteProvider draws the segment ending at the
    /// point in it.
    /// </summary>
    public class PointMetadata : IPointMetadata
    {
        public PointMetadata(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
