using System;
using System.Windows;
using VellaNia.Events;

namespace VellaNia
{
    /// <summary>
    /// Does all the event detection based on recognizon of the type of gesture that we received from Surface.
    /// Focusing purely on touches and the hold/swipe detections.
    /// </summary>
    internal class TouchAndHoldGestureDetector
    {
        /// <summary>
        /// Static, so every detector instance shares the delay, which is set again on each touch
        /// start.
        /// </summary>
        private static int TicksToSDKSwipe = 3000;
        private bool _sdkTouch = false;

        #region private members.
        private bool _released;
        private double _pixelDensity;
        private Point _ptOrigin;
        private DateTime _tStart;
        private GestureHandler _gestureHandler;
        #endregion

        /// <summary>
        /// the object that is keeping states about each pairs of points
        /// It is ASSUMED that this is always handling only one single point
        /// As we are only supporting single touch and hold detection.
        /// </summary>
        /// <param name="gestureHandler"></param>
        /// <param name="pixelDensity"></param>
        internal TouchAndHoldGestureDetector(GestureHandler gestureHandler, double pixelDensity)
        {
            _gestureHandler = gestureHandler;
            _pixelDensity = pixelDensity;
        }

        #region Gesture Surface detection methods

        private void DetermineContactType()
        {
            if (_gestureHandler.InSDKMode)
            {
                // SDK mode waits 500 ms before deciding on a gesture, other input waits 3000 ms.
                TicksToSDKSwipe = 500;
            }
            else
            {
                TicksToSDKSwipe = 3000;
            }
        }

        internal void onTouchStart(Point pt)
        {
            DetermineContactType();

            //If Ink strokes are being drawn and you switch to a non existing ink tool, we should ignore it from being a processed as a gesture
            if (_gestureHandler.ShouldAllowGesture() == false)
            {
                return;
            }

            _released = false;
            _ptOrigin = pt;
            _tStart = DateTime.Now;
        }

        /// <summary>
        /// Decides once, after the delay: staying within 1 inch of the start is a hold. Either way
        /// the touch is then released.
        /// </summary>
        private bool isHeld(Point ptCurrent)
        {
            if(_released)
            {
                return false;
            }
            else
            {
                TimeSpan ts = DateTime.Now.Subtract(_tStart);
                if (ts.TotalMilliseconds > TicksToSDKSwipe )
                {
                    //1 inch converted to board units in ink 
                    double stationaryThreshold  = 1  * _pixelDensity;
                    if (PointHelper.GetDistance(_ptOrigin, ptCurrent) < stationaryThreshold)
                    {
                        _released = true;
                        return true;
                    }
                    else
                    {
                        _released = true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// After the delay, a move beyond 0.15 inch is a swipe; e.g. density 13.45 gives about 2
        /// units. A smaller move is left to the hold test.
        /// </summary>
        private bool isSwipe(Point ptCurrent)
        {
            if(!_released)
            {
                TimeSpan ts = DateTime.Now.Subtract(_tStart);
                if (ts.TotalMilliseconds > TicksToSDKSwipe )
                {
                    double moveThreshold = 0.15 * _pixelDensity;
                    double dist = PointHelper.GetDistance(_ptOrigin, ptCurrent);
                    
                    if (dist > moveThreshold )
                    {
                        _released = true;
                        return true;
                    }
                }
            }

            return false;
        }

        private void onSwipe(Point ptCurrent)
        {
            _gestureHandler.OnSwipe(_ptOrigin, ptCurrent);
            //we don't require the up, so release it before then
            _released = true;
        }

        private void onHeld()
        {
            _gestureHandler.OnHold(_ptOrigin);
            //we don't require the up, so release it before then
            _released = true;
        }
        #endregion

        #region Touch Callback methods
        internal void onTouchMove(Point pt)
        {
            // Swipe is tested first; a touch that has not moved far enough goes on to the hold
            // test.
            if (isSwipe(pt))
            {
                onSwipe(pt);
            }
            else if (isHeld(pt))
            {
                onHeld();
            }
        }

        internal void onTouchEnd(Point pt)
        {
            if (isSwipe(pt))
            {
                onSwipe(pt);
            }
            else if (isHeld(pt))
            {
                onHeld();
            }
        }
        #endregion

        public void SetBoardPixelDensity(double boardPixelDensity)
        {
            _pixelDensity = boardPixelDensity;
        }
    }
}
