using System.Windows;
using System.Windows.Forms;

namespace DraveZo
{
    /// <summary>
    /// Numbers the displays (0 = the first of Screen.AllScreens) and maps screen points and
    /// rectangles, in pixels, to them.
    /// </summary>
    public static class DisplayMapper
    {
        public static int GetDisplayNumForScreenPoint(Point pt)
        {
            Screen screen = Screen.FromPoint(new System.Drawing.Point((int)pt.X, (int)pt.Y));
            return System.Array.IndexOf(Screen.AllScreens, screen);
        }

        /// <summary>
        /// The display holding the largest part of the rectangle.
        /// </summary>
        public static int MapRectToDisplay(Rect rect)
        {
            Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height));
            return System.Array.IndexOf(Screen.AllScreens, screen);
        }

        /// <summary>
        /// Empty for a number that names no display.
        /// </summary>
        public static Rect GetScreenBoundsForDisplay(int display)
        {
            Screen[] screens = Screen.AllScreens;
            if (display < 0 || display >= screens.Length)
                return Rect.Empty;
            return RectHelpers.RectFromRectangle(screens[display].Bounds);
        }
    }
}
