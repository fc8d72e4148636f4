using System;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs used for the ParentWindowResizeNeeded event.
    /// </summary>
    public class ParentWindowResizeNeededEventArgs : EventArgs
    {
        /// <summary>
        /// Which side of the parent window to grow toward.
        /// </summary>
        private ExpansionRelativeLocation _towards;
        /// <summary>
        /// Size multiplier. No range is checked here, so zero or negative values pass through.
        /// </summary>
        private int _factor;

        /// <summary>
        /// Public constructor.
        /// </summary>
        public ParentWindowResizeNeededEventArgs(ExpansionRelativeLocation towards, int factor)
        {
            // Both values are stored as given, with no checks.
            _towards = towards;
            _factor = factor;
        }

        /// <summary>
        /// Direction in which we want to expand the parent window.
        /// </summary>
        public ExpansionRelativeLocation Towards
        {
            get { return _towards; }
        }

        /// <summary>
        /// The factor by which we need to increase the size.
        /// </summary>
        public int Factor
        {
            get { return _factor; }
        }
    }
}
