using System.Windows;
using DraveZo;

namespace VellaNia.Filters
{
    /// <summary>
    /// Decides whether incoming points should be dropped based on their age and their distance from the last kept point.
    /// </summary>
    public class PointRemover
    {
        /// <summary>
        /// Default minimum move in the same units as the point coordinates.
        /// </summary>
        private double _minMoveThreshold = 4.0;                       // Minimum move Threshold
        /// <summary>
        /// The default constructor sets this to 1000 / 2 = 500, in the same units as the
        /// timestamps.
        /// </summary>
        private double _maxTimeThreshold;                             // Maximum time threshold, derived from pps
        private InkPoint _lastPoint = InkPoint.Empty;                 // Last point
        private bool bUseEstimatedDistance = true;
        /// <summary>
        /// Kept squared so the exact-distance check can compare without a square root. Default is 4
        /// * 4 = 16.
        /// </summary>
        private double _minMoveThresholdSquared;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PointRemover()
        {
            // Two points per second gives a time threshold of 1000 / 2 = 500.
            InitializePPS(2);
            _minMoveThresholdSquared = _minMoveThreshold * _minMoveThreshold;            
        }

        /// <summary>
        /// This method initializes the filter's time threshold based on the PPS.
        /// </summary>
        private void InitializePPS(uint pps)
        {
            // A rate of zero sets the threshold to 0.0, and ShouldFilterByAge then treats every
            // point as too new.
            if (pps > 0)
                _maxTimeThreshold = 1000.0f / pps;
            else
                _maxTimeThreshold = 0.0;
        }

        /// <summary>
        /// Constructor which immediately sets the default thresholds.
        /// </summary>
        public PointRemover(double timeThreshold, double moveThreshold)
        {
            // Taken as given. No squared value or rate is derived here except the squared move
            // threshold below.
            _maxTimeThreshold = timeThreshold;
            _minMoveThreshold = moveThreshold;
            _minMoveThresholdSquared = _minMoveThreshold * _minMoveThreshold;
        }

        /// <summary>
        /// Sets whether or not to use estimated distance vs. true distance in calculations.
        /// </summary>
        public void UseEstimatedDistance(bool bEstimate)
        {
            bUseEstimatedDistance = bEstimate;
        }

        /// <summary>
        /// Determine if the point is to be filtered based on its age and distance from the last added point.
        /// </summary>
        public bool ShouldRemovePoint(InkPoint pt)
        {
            // A point is removed only when it is both too new and too close. A point arriving
            // after the time threshold is always kept.
            if (!ShouldFilterByAge(pt.Timestamp))
                return false;

            // A point that arrived quickly is still kept if it moved at least the minimum
            // distance.
            return ShouldRemovePointByDistance(pt.PointData);
        }

        /// <summary>
        /// Update the last point.
        /// </summary>
        public void UpdateLastPoint(InkPoint pt)
        {
            // Callers must call this for each kept point. Otherwise age and distance stay measured
            // from an older point.
            _lastPoint = pt;
        }

        /// <summary>
        /// Determine if the point is too new to be added based on the previous point's timestamp.
        /// </summary>
        private bool ShouldFilterByAge(long dwEventTimestamp)
        {
            // With no last point this returns true, but the distance check then keeps the point,
            // so the first point always passes.
            if (_maxTimeThreshold == 0.0 || _lastPoint.IsEmpty())
                return true;

            // Example: last at 1000, new at 1300, threshold 500. The gap of 300 is below 500, so
            // the point is too new.
            if ((float)(dwEventTimestamp - _lastPoint.Timestamp) < _maxTimeThreshold)
                return true;

            return false;
        }

        /// <summary>
        /// Estimate the distance moved by the input device given an input point and its previous point.
        /// </summary>
        private uint EstimateDistanceMoved(Point pt, Point lastPt)
        {
            // Per-axis gaps are cut to whole numbers by the uint cast. A gap of 1.9 counts as 1.
            uint distX = (uint)(pt.X >= lastPt.X ? pt.X - lastPt.X : lastPt.X - pt.X);
            uint distY = (uint)(pt.Y >= lastPt.Y ? pt.Y - lastPt.Y : lastPt.Y - pt.Y);

            // Sum of the axis gaps, which is never less than the straight-line distance. A move of
            // (3, 2) gives 5, which meets a threshold of 4, so the point is kept.
            return distX + distY;
        }

        /// <summary>
        /// Determine if the point is too close to the last point, when distance is merely based on raw position.
        /// </summary>
        private bool ShouldRemovePointByDistance(Point pt)
        {
            // Nothing to compare against yet, so the point is kept.
            if (_lastPoint.IsEmpty())
                return false;

            if (bUseEstimatedDistance)
            {
                if (EstimateDistanceMoved(pt, _lastPoint.PointData) < _minMoveThreshold)
                    return true;
            }
            else
            {
                double dX = pt.X - _lastPoint.X;
                double dY = pt.Y - _lastPoint.Y;

                // Squared comparison. A move of (2, 3) gives 13 < 16, so it is removed. A move of
                // (3, 3) gives 18, so it is kept.
                if (dX * dX + dY * dY < _minMoveThresholdSquared)
                    return true;
            }

            return false;
        }
    }
}
