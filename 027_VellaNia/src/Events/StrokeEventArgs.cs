using System;
using System.Windows;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs class containing a stroke object that generated the event.
    /// </summary>
    public class StrokeEventArgs : EventArgs
    {
        /// <summary>
        /// Stroke through which we fired this event.
        /// </summary>
        private InkBase _stroke;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StrokeEventArgs(InkBase stroke)
        {
            // Null is accepted, for example when gesture recognition failed.
            _stroke = stroke;
        }

        /// <summary>
        /// Exposed stroke in this event.
        /// May be null (i.e. in case of failed gesture recognition).
        /// </summary>
        public InkBase Stroke
        {
            get
            {
                return _stroke;
            }
        }
    }

}
