using System.Windows;

namespace DraveZo
{
    public static class RectHelpers
    {
        public static Rect RectFromRectangle(System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
    }
}
