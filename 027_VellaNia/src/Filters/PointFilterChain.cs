using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DraveZo;

namespace VellaNia.Filters
{
    /// <summary>
    /// A simple container that keeps track of a collection of filter objects. Handles the passing of points through
    /// each filter and retrieves results from the end of the chain.
    /// </summary>
    public class PointFilterChain
    {
        /// <summary>
        /// First filter in the chain. Points enter here, and it is null while the chain is empty.
        /// </summary>
        private IPointFilter _pStartFilter;
        /// <summary>
        /// Last filter in the chain. Its output buffer is what the chain reports.
        /// </summary>
        private IPointFilter _pEndFilter;

        /// <summary>
        /// Returned by GetOutputBuffer when the chain holds no filter.
        /// </summary>
        private static List<InkPoint> _pEmptyBuffer = new List<InkPoint>();

        /// <summary>
        /// Gets the starting filter in the chain.
        /// </summary>
        private IPointFilter GetStartFilter()
        {
            return _pStartFilter;
        }

        /// <summary>
        /// Gets the last filter in the chain whose output buffer will be used when this object's
        /// output buffer functions are called.
        /// </summary>
        private IPointFilter GetEndFilter()
        {
            return _pEndFilter;
        }

        /// <summary>
        /// Append a new filter to the end of the chain. This will be the second filter if the chain has only
        /// one filter.
        /// </summary>
        public void AppendFilter(IPointFilter pFilter)
        {
            // In an empty chain the first filter is both start and end.
            if (_pStartFilter == null)
            {
                _pStartFilter = pFilter;
                _pEndFilter = pFilter;
            }
            else
            {
                // Walk the next links to the tail instead of trusting _pEndFilter, so the link
                // goes onto the real last node.
                IPointFilter pCurrent = _pStartFilter;
                IPointFilter pNext = _pStartFilter.GetNextFilter();

                while (pNext != null)
                {
                    pCurrent = pNext;
                    pNext = pCurrent.GetNextFilter();
                }

                // Linking is done by the filters themselves. This chain only records the two ends.
                pCurrent.SetNextFilter(pFilter);

                // The appended filter always becomes the end, so GetOutputBuffer now reads from
                // it.
                _pEndFilter = pFilter;
            }
        }

        /// <summary>
        /// Insert a new filter immediately after an existing filter.
        /// </summary>
        private void InsertFilterAfter(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            // A null anchor or a null new filter leaves the chain unchanged.
            if (pPrevFilter == null || pNewFilter == null)
                return;

            IPointFilter pFilter = _pStartFilter;

            // The anchor must be reachable from the start. An anchor from another chain is
            // ignored.
            while (pFilter != null && pFilter != pPrevFilter)
                pFilter = pFilter.GetNextFilter();

            if (pFilter != null)
            {
                IPointFilter pOldNext = pFilter.GetNextFilter();
                pFilter.SetNextFilter(pNewFilter);

                // When inserting after the tail, the new filter becomes the end whose buffer is
                // read.
                if (pOldNext != null)
                    pNewFilter.SetNextFilter(pOldNext);
                else
                    _pEndFilter = pNewFilter;
            }
        }

        private void InsertFilterBefore(IPointFilter pPrevFilter, IPointFilter pNewFilter)
        {
            if (pPrevFilter == null || pNewFilter == null)
                return;

            // Same search as InsertFilterAfter. A filter not found from the start is ignored.
            IPointFilter pFilter = _pStartFilter;

            while (pFilter != null && pFilter != pPrevFilter)
                pFilter = pFilter.GetNextFilter();

            if (pFilter != null)
            {
                IPointFilter pOldPrev = pFilter.GetPreviousFilter();
                pFilter.SetPreviousFilter(pNewFilter);

                // With no previous filter the anchor was the head, so the new filter becomes the
                // start.
                if (pOldPrev != null)
                    pNewFilter.SetPreviousFilter(pOldPrev);
                else
                    _pStartFilter = pNewFilter;
            }
        }

        private void RemoveFilter(IPointFilter pFilter)
        {
            if (pFilter == null)
                return;

            // Only a filter reachable from the start is unlinked. Anything else leaves the chain
            // as it was.
            IPointFilter pCurrentFilter = _pStartFilter;

            while (pCurrentFilter != null && pCurrentFilter != pFilter)
                pCurrentFilter = pCurrentFilter.GetNextFilter();

            if (pCurrentFilter != null)
            {
                IPointFilter pOldPrev = pCurrentFilter.GetPreviousFilter();
                IPointFilter pOldNext = pCurrentFilter.GetNextFilter();

                // Bridge the neighbours. If the removed filter was the head, its successor becomes
                // the start.
                if (pOldPrev != null)
                {
                    pOldPrev.SetNextFilter(pOldNext);
                }
                else
                {
                    _pStartFilter = pOldNext;
                }

                // If the removed filter was the tail, its predecessor becomes the end. In a
                // one-filter chain both ends become null.
                if (pOldNext == null)
                    _pEndFilter = pOldPrev;
            }
        }

        /// <summary>
        /// Pass a new StartFilter call to the first filter in the chain.
        /// </summary>
        public void StartFilter(InkPoint pt)
        {
            // Each filter passes the call on itself, so only the head is called. An empty chain
            // drops the point.
            if (_pStartFilter != null)
                _pStartFilter.StartFilter(pt);
        }

        /// <summary>
        /// Pass a new MoveFilter call to the first filter in the chain.
        /// </summary>
        public void MoveFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
                _pStartFilter.MoveFilter(pt);
        }

        /// <summary>
        /// Pass a new EndFilter call to the first filter in the chain.
        /// </summary>
        public void EndFilter(InkPoint pt)
        {
            if (_pStartFilter != null)
                _pStartFilter.EndFilter(pt);
        }

        /// <summary>
        /// Get the output buffer of the last element of the chain.
        /// </summary>
        public List<InkPoint> GetOutputBuffer()
        {
            // Results come only from the last filter. Buffers of earlier filters are not read
            // here.
            if (_pEndFilter != null)
                return _pEndFilter.GetOutputBuffer();

            return _pEmptyBuffer;
        }

        public void ClearOutputBuffer()
        {
            // Only the end filter's buffer is cleared. An empty chain does nothing.
            if (_pEndFilter != null)
                _pEndFilter.ClearOutputBuffer();
        }
    }
}
