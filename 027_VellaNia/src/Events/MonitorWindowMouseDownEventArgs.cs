using System;
using System.Windows;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs class used for the MonitorWindowMouseDown event.
    /// </summary>
    internal class MonitorWindowMouseDownEventArgs : EventArgs
    {
        /// <summary>
        /// Given in screen coordinates as supplied by the sender.
        /// </summary>
        Point _screenPoint;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal MonitorWindowMouseDownEventArgs(Point screenPoint)
        {
            // Only code in this assembly raises this event.
            _screenPoint = screenPoint;
        }

        /// <summary>
        /// The screen point where the MouseDown event was encountered.
        /// </summary>
        internal Point ScreenPoint
        {
            get { return _screenPoint; }
        }
    }
}
