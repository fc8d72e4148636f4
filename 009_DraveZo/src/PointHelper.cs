using System;
using System.Windows;

namespace DraveZo
{
    public static class PointHelper
    {
        public static double GetDistance(Point a, Point b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Length of the vector from the origin to pt.
        /// </summary>
        public static double GetApproxLength(this Point pt)
        {
            return Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
        }

        /// <summary>
        /// Rounded to whole pixels.
        /// </summary>
        public static System.Drawing.Point PointToDrawingPoint(this Point pt)
        {
            return new System.Drawing.Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y));
        }

        public static Point DrawingPointToPoint(System.Drawing.Point pt)
        {
            return new Point(pt.X, pt.Y);
        }
    }
}
