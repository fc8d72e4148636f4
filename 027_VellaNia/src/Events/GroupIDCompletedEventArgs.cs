using System;
using System.Collections.Generic;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs passed when a group selection (via group stroke id) has been completed.
    /// </summary>
    public class GroupIDCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Stored as passed and shared with the caller. No copy is made.
        /// </summary>
        private List<int> _strokeIds;

        /// <summary>
        /// Only code in this assembly raises this event.
        /// </summary>
        internal GroupIDCompletedEventArgs(List<int> strokeIds)
        {
            _strokeIds = strokeIds;
        }

        /// <summary>
        /// The ID's of the selected strokes.
        /// </summary>
        public List<int> StrokeIds
        {
            get { return _strokeIds; }
        }
    }

}
