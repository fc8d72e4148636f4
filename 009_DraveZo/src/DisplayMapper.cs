using System.Windows;
using System.Windows.Forms;

namespace DraveZo
{
    /// <summary>
    /// Names the displays by device name (and numbers them, 0 = the first of Screen.AllScreens)
    /// and maps screen points and rectangles, in pixels unless the name says WPF, to them.
    /// </summary>
    public static class DisplayMapper
    {
        public static int GetDisplayNumForScreenPoint(Point pt)
        {
            Screen screen = Screen.FromPoint(new System.Drawing.Point((int)pt.X, (int)pt.Y));
            return System.Array.IndexOf(Screen.AllScreens, screen);
        }

        /// <summary>
        /// The id (device name) of the display holding the largest part of the rectangle.
        /// </summary>
        public static string MapRectToDisplay(Rect rect)
        {
            return MapRectangleToDisplay(new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height));
        }

        public static string MapRectangleToDisplay(System.Drawing.Rectangle rect)
        {
            return Screen.FromRectangle(rect).DeviceName;
        }

        /// <summary>The displays a window lies on, by the ids of the displays its rectangle touches.</summary>
        public static string[] MapWindowToDisplays(System.IntPtr hWnd)
        {
            Rect rc = NativeInteropHelpers.GetWindowRectEx(hWnd, null);
            return System.Array.ConvertAll(System.Array.FindAll(Screen.AllScreens,
                s => RectHelpers.RectFromRectangle(s.Bounds).IntersectsWith(rc)), s => s.DeviceName);
        }

        /// <summary>The display under a point given in WPF units.</summary>
        public static string MapPointWPFToDisplay(Point pt)
        {
            return Screen.FromPoint(new System.Drawing.Point((int)(pt.X * DPIUtils.DPIX), (int)(pt.Y * DPIUtils.DPIY))).DeviceName;
        }

        /// <summary>Ids of all displays.</summary>
        public static System.Collections.Generic.List<string> Displays
        {
            get { return new System.Collections.Generic.List<string>(System.Array.ConvertAll(Screen.AllScreens, s => s.DeviceName)); }
        }

        public static string Primary
        {
            get { return Screen.PrimaryScreen.DeviceName; }
        }

        /// <summary>
        /// Empty for an id that names no display.
        /// </summary>
        public static Rect GetScreenBoundsForDisplay(string displayId)
        {
            Screen screen = FindScreen(displayId);
            return screen == null ? Rect.Empty : RectHelpers.RectFromRectangle(screen.Bounds);
        }

        public static Rect GetBoundsForDisplay(string displayId)
        {
            return GetScreenBoundsForDisplay(displayId);
        }

        /// <summary>The display less the taskbar; empty for an id that names no display.</summary>
        public static Rect GetWorkingAreaForDisplay(string displayId)
        {
            return RectHelpers.RectFromRectangle(GetWorkingAreaForDisplayAsRectangle(displayId));
        }

        public static System.Drawing.Rectangle GetWorkingAreaForDisplayAsRectangle(string displayId)
        {
            Screen screen = FindScreen(displayId);
            return screen == null ? System.Drawing.Rectangle.Empty : screen.WorkingArea;
        }

        /// <summary>The display's bounds in WPF units.</summary>
        public static Rect GeRectangleWPFForDisplay(string displayId)
        {
            return ToWPF(GetScreenBoundsForDisplay(displayId));
        }

        /// <summary>The bounds, in WPF units, of the display under a point given in WPF units.</summary>
        public static Rect GetDisplayRectFromPointWPF(Point pt)
        {
            return GeRectangleWPFForDisplay(MapPointWPFToDisplay(pt));
        }

        private static Rect ToWPF(Rect rc)
        {
            return rc.IsEmpty ? rc : new Rect(rc.X / DPIUtils.DPIX, rc.Y / DPIUtils.DPIY, rc.Width / DPIUtils.DPIX, rc.Height / DPIUtils.DPIY);
        }

        private static Screen FindScreen(string displayId)
        {
            return System.Array.Find(Screen.AllScreens, s => s.DeviceName == displayId);
        }
    }
}
