using System;
using System.Windows;
using System.Windows.Threading;
using VellaNia.Events;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Fires a TouchAndHold gesture when a touch stays within 1 cm on each axis for
    /// TOUCH_HOLD_GESTURE_TIME_LIMIT seconds.
    /// </summary>
    public class TouchAndHoldGestureDetector
    {
        public const int TOUCH_HOLD_GESTURE_TIME_LIMIT = 1;
        protected DispatcherTimer _timer;
        protected Point? _startPoint;
        protected GestureHandler _gestureHandler;
        protected double _boardPixPerCM;

        /// <summary>
        /// A density of 0 falls back to 13.45 pixels per cm, which avoids a zero movement
        /// tolerance.
        /// </summary>
        public TouchAndHoldGestureDetector(GestureHandler gestureHandler, double boardPixelDensity = GestureData.DefaultBoardPixelDensity)
        {
            _timer = new DispatcherTimer();
            _timer.Interval = new System.TimeSpan(0, 0, TOUCH_HOLD_GESTURE_TIME_LIMIT);
            _timer.Tick += new EventHandler(onGestureDetected);
            _gestureHandler = gestureHandler;
            _boardPixPerCM = boardPixelDensity != 0 ? boardPixelDensity : GestureData.DefaultBoardPixelDensity;
        }

        internal void SetBoardPixelDensity(double boardPixelDensity)
        {
            _boardPixPerCM = boardPixelDensity != 0 ? boardPixelDensity : GestureData.DefaultBoardPixelDensity;
        }

        public void onTouchStart(Point point)
        {
            _startPoint = point;
            // Stop then Start restarts the full interval when a new touch begins during a pending
            // one.
            _timer.Stop();
            _timer.Start();
        }

        public void onTouchMove(Point point)
        {
            if (!_startPoint.HasValue)
            {
                return;
            }

            double diffX = Math.Abs(point.X - _startPoint.Value.X);
            double diffy = Math.Abs(point.Y - _startPoint.Value.Y);

            // The tolerance is per axis: at 13.45 px/cm a move of 14 px in either X or Y cancels
            // the hold.
            if ((diffX > 1 * _boardPixPerCM) || (diffy > 1 * _boardPixPerCM))
            {
                _timer.Stop();
                _startPoint = null;
            }
        }

        public void onTouchEnd(Point point)
        {
            _startPoint = null;
            _timer.Stop();
        }

        /// <summary>
        /// Stopping the timer first makes the gesture fire at most once per touch. A touch that has
        /// already ended or moved too far raises nothing.
        /// </summary>
        protected void onGestureDetected(object sender, EventArgs e)
        {
            _timer.Stop();

            if (_gestureHandler != null)
            {
                if(_startPoint.HasValue)
                {
                    _gestureHandler(this, new GestureEventArgs(GestureType.TouchAndHold, _startPoint.Value, _startPoint.Value));
                }
            }
        }
    }
}
