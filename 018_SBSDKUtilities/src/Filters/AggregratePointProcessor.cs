using System.Collections.Generic;
using DraveZo;

namespace SBSDKUtilities.Filters
{
    /// <summary>
    /// Wraps a moving-average and collinear filter chain plus a point remover; a new chain is built
    /// on each PointerDown and dropped on PointerUp.
    /// </summary>
    public class AggregratePointProcessor: PointProcessor
    {
        private PointFilterChain _filterChain;
        private PointRemover _pointRemover;
        private bool _enablePointFiltering = true;

        public AggregratePointProcessor(bool enablePointFiltering = true)
        {
            _enablePointFiltering = enablePointFiltering;
        }

        /// <summary>
        /// When filtering is off, no chain is built, so later moves and ups pass their points
        /// through unchanged.
        /// </summary>
        public override List<InkPoint> PointerDown(InkPoint point)
        {
            // If point filtering is disabled then return the point we have just received
            if (!_enablePointFiltering)
                return new List<InkPoint> { point };

            InitializeFilterChain();

            _filterChain.StartFilter(point);
            _pointRemover.UpdateLastPoint(point);

            return GetFilteredPoints(_filterChain);
        }

        public override List<InkPoint> PointerMove(InkPoint point)
        {
            // With no chain, before a down or after an up, the point passes through unfiltered.
            if (_filterChain == null)
                return new List<InkPoint> { point };

            // Returns null, not an empty list, for a removed point; callers must check for null.
            if (_pointRemover.ShouldRemovePoint(point))
                return null;

            _pointRemover.UpdateLastPoint(point);
            _filterChain.MoveFilter(point);

            return GetFilteredPoints(_filterChain);
        }

        public override List<InkPoint> PointerUp(InkPoint point)
        {
            if (_filterChain == null)
                return new List<InkPoint> { point };

            _filterChain.EndFilter(point);
            List<InkPoint> points = GetFilteredPoints(_filterChain);
            _filterChain = null;
            return points;
        }

        private List<InkPoint> GetFilteredPoints(PointFilterChain filterChain)
        {
            // Copied before the buffer is cleared, so the caller's list is not emptied.
            List<InkPoint> points = new List<InkPoint>(filterChain.GetOutputBuffer());
            filterChain.ClearOutputBuffer();
            return points;
        }

        private void InitializeFilterChain()
        {
            _filterChain = new PointFilterChain();
            _filterChain.AppendFilter(new MovingAverageFilter());
            _filterChain.AppendFilter(new CCollinearFilter());
            _pointRemover = new PointRemover();
        }
    }
}
