/*
 * Extends SciChart's default viewport manager. When Isometric is set, it widens either the X or
 * the Y range so both axes show the same pixels per data unit. Each override stores its axis,
 * recomputes both ranges from every axis seen so far, and returns its own cached range. An X pass
 * therefore uses the Y axis kept from an earlier Y pass, and the reverse.
 */
using SciChart.Charting;
using SciChart.Charting.Services;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.ViewportManagers;
using SciChart.Data.Model;
using SciChart.Data.Numerics;

namespace TrajectoryViewer.ViewModel
{
    class CustomViewportManager : DefaultViewportManager
    {
        private IAxis _xAxis;
        private IAxis _yAxis;

        private IRange _xBaseRange;
        private IRange _yBaseRange;

        private RenderPassInfo _renderPassInfo;

        public bool Isometric;

        private void CalculateRanges()
        {
            double xActualWidth = 0;
            double yActualHeight = 0;

            if (_xAxis != null)
            {
                xActualWidth = _xAxis.ActualWidth;
                // Start from the base manager's range, so the result equals default behaviour when
                // Isometric is off or the adjustment is skipped.
                _xBaseRange = base.OnCalculateNewXRange(_xAxis);
            }
            if (_yAxis != null)
            {
                yActualHeight = _yAxis.ActualHeight;
                _yBaseRange = base.OnCalculateNewYRange(_yAxis, _renderPassInfo);
            }
            if (!Isometric) return;
            if (_xAxis == null || _yAxis == null) return;
            // Casting VisibleRange bounds to double throws for non-double axes. Any exception
            // leaves the default ranges from above in place.
            try
            {
                // Padding is derived from the axes' current VisibleRange, not from the base ranges
                // just computed.
                var xMin = (double)_xAxis.VisibleRange.Min;
                var xMax = (double)_xAxis.VisibleRange.Max;
                var yMin = (double)_yAxis.VisibleRange.Min;
                var yMax = (double)_yAxis.VisibleRange.Max;
                var xLength = xMax - xMin;
                var yLength = yMax - yMin;

                if (xLength != 0 && yLength != 0 && _xAxis.DataRange != null && _yAxis.DataRange != null
                    && (double)_xAxis.DataRange.Diff != 0 && (double)_yAxis.DataRange.Diff != 0)
                {
                    var cxMin = xMin;
                    var cxMax = xMax;
                    var cyMin = yMin;
                    var cyMax = yMax;

                    // Pixels per data unit on y and on x.
                    var yPixelsPerUnit = yActualHeight / yLength;
                    var xPixelsPerUnit = xActualWidth / xLength;

                    // Widen the axis that has more pixels per unit. Example: width 800, height 400
                    // and both spans 10 give 40 px/unit on y and 80 px/unit on x. The x padding is
                    // 800/40 − 10 = 10, so 5 goes on each side and x becomes 40 px/unit.
                    if (yPixelsPerUnit < xPixelsPerUnit)
                    {
                        var padding = (xActualWidth / yPixelsPerUnit) - xLength;
                        cxMin -= padding / 2;
                        cxMax += padding / 2;
                    }
                    else
                    {
                        var padding = (yActualHeight / xPixelsPerUnit) - yLength;
                        cyMin -= padding / 2;
                        cyMax += padding / 2;
                    }
                    _xBaseRange = new DoubleRange(cxMin, cxMax);
                    _yBaseRange = new DoubleRange(cyMin, cyMax);
                }
            }
            catch { }
        }

        protected override IRange OnCalculateNewXRange(IAxis xAxis)
        {
            _xAxis = xAxis;
            CalculateRanges();
            return _xBaseRange;
        }

        protected override IRange OnCalculateNewYRange(IAxis yAxis, RenderPassInfo renderPassInfo)
        {
            _yAxis = yAxis;
            _renderPassInfo = renderPassInfo;
            CalculateRanges();
            return _yBaseRange;
        }
    }
}
