using System;
using System.Collections.Generic;
using System.Windows;
using VellaNia;
using Xunit;

namespace Tests.VellaNia
{
    public class TouchAndHoldTests
    {
        /// <summary>Ends the one-second wait at once (the timer's tick).</summary>
        private class Detector : TouchAndHoldGestureDetector
        {
            public Detector(List<Point> held) : base((s, e) => held.Add(e.StartPoint)) { }
            public void Tick() { onGestureDetected(null, EventArgs.Empty); }
        }

        /// <summary>
        /// The overlay menu button's press-and-hold: a contact still within a centimetre (13.45
        /// units) when the second is up is held; one that moved further, or was lifted, is not.
        /// </summary>
        [Fact]
        public void OnlyAStillContactIsHeld()
        {
            var held = new List<Point>();
            var detector = new Detector(held);
            detector.onTouchStart(new Point(10, 10));
            detector.onTouchMove(new Point(23, 20));
            detector.Tick();
            detector.onTouchStart(new Point(50, 50));
            detector.onTouchMove(new Point(50, 64));
            detector.Tick();
            detector.onTouchStart(new Point(80, 80));
            detector.onTouchEnd(new Point(80, 80));
            detector.Tick();

            Assert.Equal(new[] { new Point(10, 10) }, held);
        }
    }
}
