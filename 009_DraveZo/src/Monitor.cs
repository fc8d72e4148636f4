using System.Windows;

namespace DraveZo
{
    //Helpers for the system's screen geometry
    public class Monitor : IMonitor
    {
        public Rect GetMonitorRectEx(Point point)
        {
            return GetMonitorRect(point);
        }

        //Get monitor rect from a given WPF point (a WPF point is in 96 dpi)
        public static Rect GetMonitorRect(Point point)
        {
            Rect r = GetMonitorRectPixels(point);
            // Dividing by the same factors used for the lookup returns the pixel bounds to WPF
            // units.
            return new Rect(r.Left / DPIUtils.DPIX, r.Top / DPIUtils.DPIY, r.Width / DPIUtils.DPIX, r.Height / DPIUtils.DPIY);
        }

        public Rect GetMonitorRectPixelsEx(Point point)
        {
            return GetMonitorRectPixels(point);
        }

        //Get monitor rect from a given WPF point (a WPF point is in 96 dpi), rect is in pixels
        public static Rect GetMonitorRectPixels(Point point)
        {
            // Screen.FromPoint works in physical pixels, so the point is scaled up first; the int
            // cast truncates, e.g. X 100.7 at factor 1.5 gives 151.
            System.Drawing.Point pt_drawing = new System.Drawing.Point((int)(point.X * DPIUtils.DPIX), (int)(point.Y * DPIUtils.DPIY));
            // A point outside every screen still yields the nearest screen.
            var monitor = System.Windows.Forms.Screen.FromPoint(pt_drawing);
            System.Drawing.Rectangle monitorBounds = monitor.Bounds;
            return RectHelpers.RectFromRectangle(monitorBounds);
        }
    }
}
