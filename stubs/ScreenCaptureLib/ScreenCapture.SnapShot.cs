// Stands in for the part of the maker's screen capture library that the capture window (014) and
// the note (015) use: start and stop, the capture kinds without a target (they go to the default
// target), a note capture, the display centre and the DPI factors. Captures work as in
// ScreenCapture.cs: the whole display is taken.
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ScreenCaptureLib
{
    /// <summary>The capture a caller asks for.</summary>
    public enum CaptureType { Rectangle, Window, Display, Freehand }

    public static partial class ScreenCapture
    {
        /// <summary>Nothing to prepare here; the localisation object is not needed.</summary>
        public static void Initialize(object localization)
        {
        }

        public static void Shutdown()
        {
        }

        public static Task CaptureRectangle()
        {
            return CaptureRectangle(null, CaptureTarget.CloudStorage, null);
        }

        public static Task CaptureWindow()
        {
            return CaptureWindow(null, null, CaptureTarget.CloudStorage, null);
        }

        public static Task CaptureDisplay(string displayId)
        {
            return CaptureDisplay(displayId, null, CaptureTarget.CloudStorage, null);
        }

        public static Task CaptureFreehand()
        {
            return CaptureFreehand(null, CaptureTarget.CloudStorage, null);
        }

        /// <summary>rect is in screen pixels; the display holding it is taken.</summary>
        public static Task CaptureRectangle(System.Windows.Rect rect, object connector, CaptureTarget target)
        {
            System.Drawing.Rectangle area = new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            return Capture(Screen.FromRectangle(area).DeviceName, target, null);
        }

        /// <summary>Centre of the display in screen pixels (the primary display when not found).</summary>
        public static System.Windows.Point GetDisplayCenter(string displayId)
        {
            Screen screen = Array.Find(Screen.AllScreens, s => s.DeviceName == displayId) ?? Screen.PrimaryScreen;
            return new System.Windows.Point(screen.Bounds.Left + screen.Bounds.Width / 2.0, screen.Bounds.Top + screen.Bounds.Height / 2.0);
        }
    }

    public static class Capture
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(System.Drawing.Point pt, uint flags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hMonitor, int dpiType, out uint dpiX, out uint dpiY);

        /// <summary>System DPI over 96.</summary>
        public static double GetSystemDPIFactor()
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX / 96.0;
            }
        }

        /// <summary>DPI of the display under the screen point over 96; the system factor where per-monitor DPI is not available.</summary>
        public static double GetDpiFactorForCurrentDisplayWithPoint(System.Windows.Point pt)
        {
            try
            {
                uint dpiX, dpiY;
                IntPtr monitor = MonitorFromPoint(new System.Drawing.Point((int)pt.X, (int)pt.Y), 2);
                if (GetDpiForMonitor(monitor, 0, out dpiX, out dpiY) == 0)
                    return dpiX / 96.0;
            }
            catch (Exception)
            {
            }
            return GetSystemDPIFactor();
        }

        public static void ForceWindowIntoForeground(IntPtr hWnd)
        {
            SetForegroundWindow(hWnd);
        }
    }
}
