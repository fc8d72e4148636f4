using System;
using System.Collections.Generic;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs passed when a group selection has been completed.
    /// </summary>
    public class GroupCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// The list is stored as passed, not copied, so handlers and the sender share it.
        /// </summary>
        private List<InkBase> _strokes;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal GroupCompletedEventArgs(List<InkBase> strokes)
        {
            // Any null passed in is exposed unchanged through Strokes.
            _strokes = strokes;
        }

        /// <summary>
        /// The list of strokes added to the group.
        /// </summary>
        public List<InkBase> Strokes
        {
            get { return _strokes; }
        }
    }
}
