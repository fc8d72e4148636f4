using System.Collections.Generic;
using DraveZo;

namespace VellaNia.Filters
{
    /// <summary>
    /// Aggregrate point processor
    /// </summary>
    public class AggregratePointProcessor : PointProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AggregratePointProcessor"/> class.
        /// </summary>
        /// <param name="enablePointFiltering">Whether point filtering is enabled.</param>
        public AggregratePointProcessor(bool enablePointFiltering = true)
        {
            // When filtering is off, no chain is ever built, so PointerMove and PointerUp simply
            // pass each point through.
            _enablePointFiltering = enablePointFiltering;
        }

        #region Public Methods

        /// <summary>
        /// Pointers the down.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        public override List<InkPoint> PointerDown(InkPoint point)
        {
            if (!_enablePointFiltering)
                return new List<InkPoint>() { point };

            // A new chain and a new point remover are built on every pointer-down, so no state is
            // carried over from the previous stroke.
            InitializeFilterChain();
            _filterChain.StartFilter(point);
            _pointRemover.UpdateLastPoint(point);

            return GetFilteredPoints(_filterChain);
        }

        /// <summary>
        /// Pointers the move.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        public override List<InkPoint> PointerMove(InkPoint point)
        {
            // Without a chain (filtering off, or after PointerUp), points pass through unchanged.
            if (_filterChain == null) return new List<InkPoint>() { point };

            // A rejected point returns null rather than an empty list, so callers must check for
            // null.
            if (_pointRemover.ShouldRemovePoint(point))
                return null;

            // The remover is updated only with points it accepted.
            _pointRemover.UpdateLastPoint(point);

            _filterChain.MoveFilter(point);

            return GetFilteredPoints(_filterChain);
        }

        /// <summary>
        /// Pointers the up.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        public override List<InkPoint> PointerUp(InkPoint point)
        {
            if (_filterChain == null) return new List<InkPoint>() { point };

            _filterChain.EndFilter(point);

            var output = GetFilteredPoints(_filterChain);

            // Clearing the chain after up means later moves pass through unfiltered until the next
            // down.
            _filterChain = null;
            
            return output;
        }
        /// <summary>
        /// Gets the filtered points.
        /// </summary>
        /// <param name="filterChain">The filter chain.</param>
        /// <returns></returns>
        private List<InkPoint> GetFilteredPoints(PointFilterChain filterChain)
        {
            // The buffer is copied before it is cleared, so the list returned stays valid after
            // the clear.
            var output = new List<InkPoint>(filterChain.GetOutputBuffer());
            // empty previous;
            filterChain.ClearOutputBuffer();
            return output;
        }
        /// <summary>
        /// Initializes the filter chain.
        /// </summary>
        private void InitializeFilterChain()
        {
            // Order matters: points are smoothed first and then thinned, and the collinear
            // filter's buffer is the one read.
            _filterChain = new PointFilterChain();
            _filterChain.AppendFilter(new MovingAverageFilter());
            _filterChain.AppendFilter(new CCollinearFilter());

            _pointRemover = new PointRemover();
        }
        #endregion

        #region Private Members

        private PointFilterChain _filterChain;

        private PointRemover _pointRemover;

        private bool _enablePointFiltering = true;
        #endregion
    }
}
