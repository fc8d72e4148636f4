using System.Windows;

namespace DraveZo
{
    public static class RectHelpers
    {
        public static Rect RectFromRectangle(System.Drawing.Rectangle rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static System.Drawing.Rectangle RectangleFromRect(Rect rect)
        {
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }
    }
}
