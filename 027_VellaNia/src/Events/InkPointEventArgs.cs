using System;
using System.Windows;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// Carries a single WPF point. Only this assembly can create it.
    /// </summary>
    public class InkPointEventArgs : EventArgs
    {
        private Point _inkPoint;

        internal InkPointEventArgs(Point inkPoint)
        {
            _inkPoint = inkPoint;
        }

        public Point InkPoint
        {
            get { return _inkPoint; }
        }
    }
}
