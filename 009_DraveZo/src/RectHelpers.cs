/*
 * Converts rectangles between System.Drawing's integer Rectangle and WPF's double Rect, and scales
 * a Rect from pixels to WPF units.
 */
using System.Windows;

namespace DraveZo
{
    public static class RectHelpers
    {
        public static Rect RectFromRectangle(System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// Pixels to WPF units (DPIUtils.DivideByDPI).
        /// </summary>
        public static Rect DivideByDPI(this Rect rect)
        {
            return DPIUtils.DivideByDPI(rect);
        }

        public static System.Drawing.Rectangle RectangleFromRect(Rect rect)
        {
            // The casts truncate toward zero, so a width of 10.7 becomes 10, whereas PointHelper
            // rounds.
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
    }
}
