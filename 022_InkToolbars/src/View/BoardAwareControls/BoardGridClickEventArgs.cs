/*
 * Carries the point of a click, and the id of the pointer that made it, to Click handlers such as
 * those raised by ClickableBoardImage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DraveZo;
using System.Windows.Threading;
using DraveZo.SBSDK;
using System.Windows.Ink;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardGridClickEventArgs : EventArgs
    {
        private Point _loc;

        public Point Location
        {
            get { return _loc; }
            set { _loc = value; }
        }

        public int PointerId { get; set; }

        /// <summary>
        /// pointerId defaults to 0, which is what every caller that passes only the point gets.
        /// </summary>
        public BoardGridClickEventArgs(Point ptClick, int pointerId = 0)
        {
            _loc = ptClick;
            PointerId = pointerId;
        }
    }
}
