/*
 * Checks the circle and polygon erasers on straight strokes built from coordinate pairs. Stroke
 * turns the pairs into points and marks the last as the stroke's end. Bounds gives the box the
 * erasers take. Pieces reduces each result to the start and end x of every connected run left, so
 * cuts can be compared as plain numbers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DraveZo;
using VellaNia.Eraser;
using Xunit;

namespace Tests.VellaNia
{
    public class EraserTests
    {
        private static List<InkPoint> Stroke(params double[] xy)
        {
            var points = new List<InkPoint>();
            // Values are read in x, y pairs, with the timestamp and last argument left at zero.
            for (int i = 0; i < xy.Length; i += 2)
            {
                points.Add(new InkPoint(xy[i], xy[i + 1], 0, 0));
            }
            // Marks the final point as the stroke's end, so Pieces closes the last run there.
            var last = points[points.Count - 1];
            last.IsConnectedToNext = false;
            points[points.Count - 1] = last;
            return points;
        }

        private static Rect Bounds(List<InkPoint> points)
        {
            // Spans the smallest to the largest x and y; a line from (-50, 0) to (50, 0) gives a
            // box 100 wide and 0 high.
            return new Rect(new Point(points.Min(p => p.X), points.Min(p => p.Y)), new Point(points.Max(p => p.X), points.Max(p => p.Y)));
        }

        /// <summary>
        /// The connected pieces left, as (start x, end x) of their first and last points.
        /// </summary>
        private static List<(double, double)> Pieces(List<InkPoint> points)
        {
            var pieces = new List<(double, double)>();
            int start = 0;
            for (int i = 0; i < points.Count; i++)
            {
                // A run ends at an unconnected point or at the last point, so an empty list gives
                // no pieces.
                if (!points[i].IsConnectedToNext || i == points.Count - 1)
                {
                    // Rounding to three places lets computed cut points such as 9.9999 compare
                    // equal to 10.
                    pieces.Add((System.Math.Round(points[start].X, 3), System.Math.Round(points[i].X, 3)));
                    start = i + 1;
                }
            }
            return pieces;
        }

        [Fact]
        public void CircleCutsTheGapOutOfALine()
        {
            var points = Stroke(-50, 0, 50, 0);
            EraseResult result = EraseByCircle.Erase(points, new Point(0, 0), 10, Bounds(points));

            Assert.True(result.IsModified);
            // The circle of radius 10 at the origin removes x from -10 to 10 and leaves two runs.
            Assert.Equal(new[] { (-50.0, -10.0), (10.0, 50.0) }, Pieces(result.Result));
        }

        [Fact]
        public void CircleLeavesAVerticalStrokeJustBesideItAlone()
        {
            // 10.4 from the centre: outside the circle of radius 10, inside the half unit the
            // segment's bounds are widened by.
            foreach (double x in new[] { -10.4, 10.4 })
            {
                var points = Stroke(x, -50, x, 50);
                // The stroke's bounds padded by half a pen width of 2, as InkBase.GetBounds gives.
                EraseResult result = EraseByCircle.Erase(points, new Point(0, 0), 10, new Rect(x - 1, -51, 2, 102));
                Assert.False(result.IsModified, "x = " + x);
            }
        }

        [Fact]
        public void CircleOverAVertexKeepsBothOutsideParts()
        {
            // The middle vertex lies inside the circle, yet each side is still cut exactly at the
            // circle's edge.
            var points = Stroke(-50, 0, 0, 0, 50, 0);
            EraseResult result = EraseByCircle.Erase(points, new Point(0, 0), 10, Bounds(points));

            Assert.True(result.IsModified);
            Assert.Equal(new[] { (-50.0, -10.0), (10.0, 50.0) }, Pieces(result.Result));
        }

        [Fact]
        public void CircleAwayFromTheStrokeChangesNothing()
        {
            var points = Stroke(-50, 0, 50, 0);
            // The centre is 40 above the line and the radius is 10, so no point is within reach.
            Assert.False(EraseByCircle.Erase(points, new Point(0, 40), 10, Bounds(points)).IsModified);
        }

        /// <summary>
        /// A square 20 wide centred on the origin, listed corner by corner.
        /// </summary>
        private static readonly List<Point> Square = new List<Point>
        {
            new Point(-10, -10), new Point(10, -10), new Point(10, 10), new Point(-10, 10)
        };

        [Fact]
        public void PolygonCutsTheGapOutOfALine()
        {
            var points = Stroke(-50, 0, 50, 0);
            EraseResult result = EraseByPolygon.Erase(points, Square, Bounds(points));

            Assert.True(result.IsModified);
            // The sides at x = -10 and 10 give the same cut as the circle.
            Assert.Equal(new[] { (-50.0, -10.0), (10.0, 50.0) }, Pieces(result.Result));
        }

        [Fact]
        public void PolygonOverAVertexKeepsBothOutsideParts()
        {
            var points = Stroke(-50, 0, 0, 0, 50, 0);
            EraseResult result = EraseByPolygon.Erase(points, Square, Bounds(points));

            Assert.True(result.IsModified);
            Assert.Equal(new[] { (-50.0, -10.0), (10.0, 50.0) }, Pieces(result.Result));
        }

        [Fact]
        public void StrokeMeetingAnEdgeLineOutsideTheEdgeIsKept()
        {
            // Starts at (-50, 10), on the line through the square's top edge but 40 beyond its
            // corner, and rises away from the square.
            var points = Stroke(-50, 10, 0, 50);
            EraseResult result = EraseByPolygon.Erase(points, Square, Bounds(points));

            Assert.False(result.IsModified);
        }

        [Fact]
        public void StrokeWhollyInsideIsErased()
        {
            var points = Stroke(-5, 0, 0, 2, 5, 0);
            // Every point lies within 10 of the origin on both axes, so nothing is left.
            EraseResult result = EraseByPolygon.Erase(points, Square, Bounds(points));

            Assert.True(result.IsModified);
            Assert.Empty(result.Result);
        }
    }
}
