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

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hWnd, ref NativeInterop.POINT point);

        /// <summary>
        /// Points from a to b, both ends included, about spacing apart; a segment shorter than
        /// spacing gives just its ends.
        /// </summary>
        public static System.Collections.Generic.List<Point> GeneratePointsAlongLine(Point a, Point b, int spacing)
        {
            int steps = Math.Max(1, (int)(GetDistance(a, b) / Math.Max(1, spacing)));
            System.Collections.Generic.List<Point> points = new System.Collections.Generic.List<Point>(steps + 1);
            for (int i = 0; i <= steps; i++)
            {
                points.Add(new Point(a.X + (b.X - a.X) * i / steps, a.Y + (b.Y - a.Y) * i / steps));
            }
            return points;
        }

        /// <summary>A screen point (pixels) in the client coordinates of the window.</summary>
        public static Point ConvertToClient(IntPtr hWnd, Point ptScreen)
        {
            NativeInterop.POINT pt = new NativeInterop.POINT { X = (int)Math.Round(ptScreen.X), Y = (int)Math.Round(ptScreen.Y) };
            ScreenToClient(hWnd, ref pt);
            return new Point(pt.X, pt.Y);
        }
    }
}
