/*
 * Drives the gesture classifier point by point through a small helper, then checks which contact
 * paths end as a tap and which end with no gesture at all.
 */
using System.Windows;
using DraveZo;
using InkToolbars;
using Xunit;

namespace Tests.InkToolbars
{
    /// <summary>
    /// The toolbar's contact classifier: BoardGrid raises Click only for a Tap.
    /// </summary>
    public class GestureDataTests
    {
        private static GestureInfo Gesture(params Point[] path)
        {
            var data = new GestureData(path[0]);
            // Only the points between the first and the last go through AddPoint, because the last
            // one closes the gesture; a one-point path uses the same point for both start and end.
            for (int i = 1; i < path.Length - 1; i++)
                data.AddPoint(path[i]);
            return data.EndPoint(path[path.Length - 1]);
        }

        [Fact]
        public void AContactThatStaysPutIsATap()
        {
            // The middle point is 20 across and 30 vertically from the start (about 36 away) and
            // this is still a tap, while a 31-unit move in the next test is not, so the limit is
            // no plain radius.
            GestureInfo info = Gesture(new Point(100, 100), new Point(120, 70), new Point(110, 105));
            Assert.Equal(GestureType.Tap, info.GestureType);
            Assert.Equal(new Point(110, 105), info.PtEnd.Point);
        }

        [Fact]
        public void AContactThatWandersOffIsNoTapEvenIfItComesBack()
        {
            // Once the contact has strayed, EndPoint returns null rather than a non-tap gesture.
            Assert.Null(Gesture(new Point(100, 100), new Point(131, 100), new Point(100, 100)));
        }
    }
}
