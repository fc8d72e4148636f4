/*
 * Classifies a single pointer contact as a gesture from its start point and the points that
 * follow. The constructor stamps the start point with the current time. AddPoint is called for
 * each move and measures distance from the start point, ruling out a swipe or a touch when a
 * threshold is exceeded. EndPoint adds the final point and returns a GestureInfo, or null when no
 * gesture type was detected.
 */
using System;
using System.Windows;

using DraveZo;

namespace InkToolbars
{
    public class GestureInfo
    {
        public GestureType GestureType { get; set; }
        public TimePointData PtStart { get; set; }
        public TimePointData PtEnd { get; set; }

        public int PointerId { get; set; }
    }

    public class GestureData
    {
        private const int MaxVerticalTravelSwipe = 80;
        private const int MinHorizontalTravelSwipe = 200;
        private const int MaxSwipeDurationMs = 600;

        private const int MaxTouchDurationMs = 130;
        internal const int MaxTouchTravelDistance = 30;

        public const int MaxDoubleTapSeparationMs = 300;
        public const int MaxDoubleTapTravelDistance = 50;

        public const int MaxTwoTapSeparationMs = 800;
        public const int MaxTwoTapVerticalTravelDistance = 120;
        public const int MaxTwoTapHorizontalTravelDistance = 800;
        
        /// <summary>
        /// Stays None until EndPoint classifies the gesture.
        /// </summary>
        private GestureType detectedGestureType = GestureType.None;

        /// <summary>
        /// Both flags start true and AddPoint only clears them, so a disqualified gesture stays
        /// disqualified even if the pointer moves back near the start.
        /// </summary>
        private bool bSwipePossible = true;
        private bool bTouchPossible = true;

        public TimePointData PtStart { get; set; }
        public TimePointData PtEnd { get; set; }

        public GestureData(Point ptStart)
        {
            PtStart = new TimePointData(ptStart);
        }

        public void AddPoint(Point ptNext)
        {
            // For example, start (100,100) and next (125,140) give y movement 40, which rules out
            // a touch (over 30) but still allows a swipe (40 is at most 80).
            var yMovement = Math.Abs(ptNext.Y - PtStart.Point.Y);
            var xMovement = Math.Abs(ptNext.X - PtStart.Point.X);

            if (bSwipePossible && yMovement > MaxVerticalTravelSwipe)
            {
                bSwipePossible = false;
            }

            if (bTouchPossible)
            {
                if (xMovement > MaxTouchTravelDistance || yMovement > MaxTouchTravelDistance)
                {
                    bTouchPossible = false;
                }
            }
        }

        public GestureInfo EndPoint(Point ptEnd)
        {
            // The release point is checked as well, so lifting far from the start rules out a
            // touch.
            AddPoint(ptEnd);
            PtEnd = new TimePointData(ptEnd);

            var timeInContactMs = DateTime.Now.Subtract(PtStart.Timestamp).TotalMilliseconds;

            if (detectedGestureType == GestureType.None)
            {
                if (bTouchPossible)
                {
                   detectedGestureType = GestureType.Touch;
                }
            }

            // Callers must handle null, which is returned when no gesture type was set.
            GestureInfo returnValue = null;

            if (detectedGestureType != GestureType.None)
            {
                returnValue = new GestureInfo
                {
                    GestureType = detectedGestureType,
                    PtStart = this.PtStart,
                    PtEnd = this.PtEnd
                };
            }

            return returnValue;
        }
    }

    public struct TimePointData
    {
        public DateTime Timestamp;
        public Point Point;

        public TimePointData(Point pt)
        {
            Point = pt;
            Timestamp = DateTime.Now;
        }
    }
}
