using System;
using System.Windows;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs used to send events related to whether or not the acetate layer has visible ink.
    /// </summary>
    public class VisibleInkStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Reflects the visible-ink state when the event was raised, not a live value.
        /// </summary>
        private bool _hasVisibleInk;

        /// <summary>
        /// Only this assembly raises this event.
        /// </summary>
        internal VisibleInkStateChangedEventArgs(bool hasVisibleInk)
        {
            _hasVisibleInk = hasVisibleInk;
        }

        /// <summary>
        /// Whether visible ink is present.
        /// </summary>
        public bool HasVisibleInk
        {
            get { return _hasVisibleInk; }
        }
    }
}
