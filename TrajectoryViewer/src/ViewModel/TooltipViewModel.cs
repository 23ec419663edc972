/*
 * Plain data holder for one tooltip entry: text, fill brush, stroke colour, series name and
 * formatted Y value.
 */
using System.Windows.Media;

namespace TrajectoryViewer.ViewModel
{
    public class TooltipViewModel
    {
        public string Text { get; set; }
        public Brush Fill { get; set; }
        public Color Stroke { get; set; }
        public string SeriesName { get; set; }
        public string FormattedYValue { get; set; }
    }
}
