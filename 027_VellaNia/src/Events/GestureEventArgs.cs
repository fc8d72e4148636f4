using System;
using System.Windows;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs used to signify the completion of a gesture.
    /// </summary>
    public class GestureEventArgs : EventArgs
    {
        /// <summary>
        /// Gesture kind and its endpoints are fixed at construction.
        /// </summary>
        private GestureType _gestureType;
        private Point _ptStart;
        private Point _ptEnd;

        /// <summary>
        /// Public constructor.
        /// </summary>
        public GestureEventArgs(GestureType gestureType, Point ptStart, Point ptEnd)
        {
            // The points are WPF Point structs, so later changes by the caller do not reach this
            // object.
            _gestureType = gestureType;
            _ptStart = ptStart;
            _ptEnd = ptEnd;
        }

        /// <summary>
        /// Type of the completed gesture.
        /// </summary>
        public GestureType GestureType
        {
            get { return _gestureType; }
        }

        /// <summary>
        /// Starting point of a gesture.
        /// </summary>
        public Point StartPoint
        {
            get { return _ptStart; }
        }

        /// <summary>
        /// Ending point of a gesture.
        /// </summary>
        public Point EndPoint
        {
            get { return _ptEnd; }
        }
    }
}
