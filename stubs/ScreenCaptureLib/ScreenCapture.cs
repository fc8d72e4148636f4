// Stands in for the maker's screen capture library (not available). A capture here takes the
// whole display (the given one, else the primary) as a PNG into the user's Pictures folder,
// whatever area or target was asked for, and raises the starting and stopping states around it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ScreenCaptureLib
{
    public enum ScreenCaptureState { CAPTURE_STARTING, CAPTURE_STOPPING }

    /// <summary>Where a capture is meant to go.</summary>
    public enum CaptureTarget { CloudStorage, Notebook, NoteApp }

    /// <summary>Receives the result of a capture: its target and the file written.</summary>
    public class CaptureTargetSink
    {
        public CaptureTarget Target { get; set; }
        public string FileName { get; set; }
    }

    public class ScreenCaptureStateEventArgs : EventArgs
    {
        public ScreenCaptureStateEventArgs(ScreenCaptureState state) { CaptureState = state; }
        public ScreenCaptureState CaptureState { get; private set; }
    }

    public delegate void ScreenCaptureStateChangedHandler(object sender, ScreenCaptureStateEventArgs e);

    public static partial class ScreenCapture
    {
        public static event ScreenCaptureStateChangedHandler ScreenCaptureStateChanged;

        public static Task CaptureRectangle(object connector, CaptureTarget target, CaptureTargetSink sink)
        {
            return Capture(null, target, sink);
        }

        public static Task CaptureWindow(string displayId, object connector, CaptureTarget target, CaptureTargetSink sink)
        {
            return Capture(displayId, target, sink);
        }

        public static Task CaptureDisplay(string displayId, object connector, CaptureTarget target, CaptureTargetSink sink)
        {
            return Capture(displayId, target, sink);
        }

        public static Task CaptureFreehand(object connector, CaptureTarget target, CaptureTargetSink sink)
        {
            return Capture(null, target, sink);
        }

        private static Task Capture(string displayId, CaptureTarget target, CaptureTargetSink sink)
        {
            RaiseState(ScreenCaptureState.CAPTURE_STARTING);
            try
            {
                Screen screen = Array.Find(Screen.AllScreens, s => s.DeviceName == displayId) ?? Screen.PrimaryScreen;
                Rectangle bounds = screen.Bounds;
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, string.Format("Capture {0:yyyy-MM-dd HH.mm.ss}.png", DateTime.Now));
                using (Bitmap bmp = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    bmp.Save(file, ImageFormat.Png);
                }
                if (sink != null)
                {
                    sink.Target = target;
                    sink.FileName = file;
                }
            }
            finally
            {
                RaiseState(ScreenCaptureState.CAPTURE_STOPPING);
            }
            return Task.CompletedTask;
        }

        private static void RaiseState(ScreenCaptureState state)
        {
            ScreenCaptureStateChangedHandler handler = ScreenCaptureStateChanged;
            if (handler != null)
            {
                handler(null, new ScreenCaptureStateEventArgs(state));
            }
        }
    }
}
