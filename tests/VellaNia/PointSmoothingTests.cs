using System;
using System.Collections.Generic;
using System.Linq;
using DraveZo;
using VellaNia.Filters;
using Xunit;

namespace Tests.VellaNia
{
    public class PointSmoothingTests
    {
        private static InkPoint At(double x, double y, long ms)
        {
            return new InkPoint(x, y, ms, 0);
        }

        [Fact]
        public void JitteryStrokeComesOutSmoothed()
        {
            var processor = new AggregratePointProcessor();
            var output = new List<InkPoint>(processor.PointerDown(At(0, 0, 0)));
            // A stroke along x that jumps 4 units up and down at each step.
            for (int i = 1; i <= 20; i++)
            {
                var points = processor.PointerMove(At(i * 10, i % 2 == 0 ? 4 : -4, i * 10));
                Assert.NotNull(points);
                output.AddRange(points);
            }

            Assert.Equal(new System.Windows.Point(0, 0), output[0].PointData);
            Assert.True(output.Count > 2);
            // After the averaging has settled in, the jitter is damped well below the input's.
            Assert.All(output.Skip(4), p => Assert.True(Math.Abs(p.Y) < 2.5, "y = " + p.Y));
            Assert.True(output.Last().X > 150);
        }

        [Fact]
        public void PointTooSoonAndTooCloseIsDropped()
        {
            var processor = new AggregratePointProcessor();
            processor.PointerDown(At(100, 100, 1000));

            // 100 ms later and 1+1 units away: under both the 500 ms and the 4 unit threshold.
            Assert.Null(processor.PointerMove(At(101, 101, 1100)));
            // Just as soon but 3+2 units away: far enough to keep.
            Assert.NotNull(processor.PointerMove(At(103, 102, 1100)));
            // Close to the last kept point but 600 ms later: old enough to keep.
            Assert.NotNull(processor.PointerMove(At(104, 102, 1700)));
        }

        [Fact]
        public void ShortConstructorStampsTheTime()
        {
            // The remover compares timestamps, so points made without one must carry the time.
            var processor = new AggregratePointProcessor();
            processor.PointerDown(new InkPoint(100, 100));
            Assert.Null(processor.PointerMove(new InkPoint(101, 101)));
        }

        [Fact]
        public void WithoutFilteringPointsPassThrough()
        {
            var processor = new AggregratePointProcessor(false);
            processor.PointerDown(At(0, 0, 0));
            var points = processor.PointerMove(At(1, 1, 1));
            Assert.Single(points);
            Assert.Equal(new System.Windows.Point(1, 1), points[0].PointData);
        }
    }
}
