using System;
using System.Windows;

namespace VellaNia.Events
{
    public class SendMouseLeftClickRequiredEventArgs : EventArgs
    {
        private Point _point;
        /// <summary>
        /// Internal, so only this assembly can raise the event; the point is fixed once built.
        /// </summary>
        internal SendMouseLeftClickRequiredEventArgs(Point point)
        {
            _point = point;
        }

        public Point Point
        {
            get { return _point; }
        }
    }
}
