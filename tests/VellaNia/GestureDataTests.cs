/*
 * Each gesture is built by constructing GestureData on the first point, adding the middle points
 * with AddPoint and ending with EndPoint. EndPoint returns the classified gesture or null. The
 * tests check the swipe and touch limits on distance and, in the last test, the limit on elapsed
 * time.
 */
using System.Windows;
using DraveZo;
using VellaNia;
using Xunit;

namespace Tests.VellaNia
{
    public class GestureDataTests
    {
        // 13.45 board pixels per centimetre: a swipe needs over 67 across and under 80 vertically,
        // a touch stays within 13.45 on each axis.
        private static GestureInfo Gesture(params Point[] path)
        {
            var data = new GestureData(path[0]);
            // Skips the first and last points, which the constructor and EndPoint take; a
            // two-point path adds none.
            for (int i = 1; i < path.Length - 1; i++)
                data.AddPoint(path[i]);
            return data.EndPoint(path[path.Length - 1]);
        }

        public GestureDataTests()
        {
            // Compile the path once, so the timed gestures below are not slowed by it.
            Gesture(new Point(0, 0), new Point(1, 1));
        }

        [Fact]
        public void QuickSideMoveIsASwipe()
        {
            // 100 across and 10 down: over 67 sideways and under 80 vertically.
            GestureInfo info = Gesture(new Point(0, 0), new Point(40, 5), new Point(100, 10));
            Assert.Equal(GestureType.Swipe, info.GestureType);
            Assert.Equal(new Point(100, 10), info.PtEnd.Point);
        }

        [Fact]
        public void QuickStillContactIsATouch()
        {
            // Moves 5 by 2, within 13.45 on each axis.
            GestureInfo info = Gesture(new Point(50, 50), new Point(55, 52));
            Assert.Equal(GestureType.Touch, info.GestureType);
        }

        [Fact]
        public void SideMoveThatDriftsTooFarDownIsNoGesture()
        {
            // Ends level, but the middle point is 90 down, beyond the 80 allowed.
            Assert.Null(Gesture(new Point(0, 0), new Point(50, 90), new Point(100, 0)));
        }

        [Fact]
        public void ShortMoveBeyondTheTouchBoxIsNoGesture()
        {
            // 20 across is too far for a touch and too short for a swipe.
            Assert.Null(Gesture(new Point(0, 0), new Point(20, 0)));
        }

        [Fact]
        public void SlowSideMoveIsNoSwipe()
        {
            var data = new GestureData(new Point(0, 0));
            // Without this wait, 100 across would count as a swipe.
            System.Threading.Thread.Sleep(700);
            Assert.Null(data.EndPoint(new Point(100, 0)));
        }
    }
}
