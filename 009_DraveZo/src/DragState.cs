using System;
using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// Follows one contact dragging in screen pixels: it counts as a drag once it has moved half a
    /// centimetre on the board (pixel density in pixels per cm, 0 for unknown), and as a swipe
    /// when its last move was fast.
    /// </summary>
    public class DragState
    {
        private const double DragThresholdCm = 0.5;
        private const double DefaultThresholdPixels = 5.0;
        private const double SwipeMinSpeed = 1.0;   // pixels per millisecond

        private Point _start;
        private Point _last;
        private DateTime _lastTime;
        private double _threshold;

        public bool IsDragging { get; private set; }
        public bool DidDrag { get; private set; }
        public bool DidSwipe { get; private set; }
        /// <summary>Speed of the last move in pixels per millisecond.</summary>
        public double SwipeSpeed { get; private set; }
        /// <summary>Direction of the last move, of length 1.</summary>
        public Vector SwipeVector { get; private set; }

        public void StartDrag(Point ptScreen, double pixelsPerCm)
        {
            _start = _last = ptScreen;
            _lastTime = DateTime.Now;
            _threshold = pixelsPerCm > 0 ? pixelsPerCm * DragThresholdCm : DefaultThresholdPixels;
            IsDragging = true;
            DidDrag = DidSwipe = false;
            SwipeSpeed = 0;
            SwipeVector = new Vector();
        }

        /// <summary>
        /// offset is the move not yet applied: zero until the threshold is passed, then everything
        /// since the start, then the step since the last call. False when no drag is running.
        /// </summary>
        public bool ContinueDrag(Point ptScreen, out Point offset)
        {
            offset = new Point();
            if (!IsDragging)
            {
                return false;
            }
            if (!DidDrag && (ptScreen - _start).Length < _threshold)
            {
                return true;
            }
            DidDrag = true;

            DateTime now = DateTime.Now;
            Vector step = ptScreen - _last;
            double ms = Math.Max(1.0, (now - _lastTime).TotalMilliseconds);
            SwipeSpeed = step.Length / ms;
            DidSwipe = SwipeSpeed >= SwipeMinSpeed;
            if (step.Length > 0)
            {
                step.Normalize();
                SwipeVector = step;
            }

            offset = new Point(ptScreen.X - _last.X, ptScreen.Y - _last.Y);
            _last = ptScreen;
            _lastTime = now;
            return true;
        }

        public void EndDrag()
        {
            IsDragging = false;
        }
    }
}
