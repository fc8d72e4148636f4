// Stands in for the maker's spotlight, magnifier and screen-shade library (not available). Each
// tool is a borderless topmost window over one display (the given one, else the primary) that
// closes on a click, a tap or Escape.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Screen = System.Windows.Forms.Screen;

namespace SpotlightLib
{
    public abstract class ScreenToolWindow : Window
    {
        protected ScreenToolWindow(string displayId)
        {
            Screen screen = Array.Find(Screen.AllScreens, s => s.DeviceName == displayId) ?? Screen.PrimaryScreen;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Topmost = true;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = screen.Bounds.Left;
            Top = screen.Bounds.Top;
            Width = screen.Bounds.Width;
            Height = screen.Bounds.Height;
            MouseUp += (s, e) => Close();
            TouchUp += (s, e) => Close();
            KeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };
        }

        /// <summary>Device name of the display with that index, null (the primary) when out of range.</summary>
        protected static string DisplayName(int displayNum)
        {
            return displayNum >= 0 && displayNum < Screen.AllScreens.Length ? Screen.AllScreens[displayNum].DeviceName : null;
        }
    }

    /// <summary>Darkens the display except for a round spot in its middle.</summary>
    public class SpotlightWindow : ScreenToolWindow
    {
        public SpotlightWindow(object connector) : this(null, connector) { }

        /// <summary>From an ink layer (028): display by index; the target area and pen colour are not used.</summary>
        public SpotlightWindow(int displayNum, Rect targetRectScreen, object connector, Color? penColor) : this(DisplayName(displayNum), connector) { }

        public SpotlightWindow(string displayId, object connector) : base(displayId)
        {
            Geometry all = new RectangleGeometry(new Rect(0, 0, Width, Height));
            double radius = Math.Min(Width, Height) / 5.0;
            Geometry spot = new EllipseGeometry(new Point(Width / 2.0, Height / 2.0), radius, radius);
            Content = new System.Windows.Shapes.Path
            {
                Data = new CombinedGeometry(GeometryCombineMode.Exclude, all, spot),
                Fill = new SolidColorBrush(Color.FromArgb(0xCC, 0, 0, 0))
            };
        }
    }

    /// <summary>Covers the display with an opaque shade.</summary>
    public class ScreenShadeWindow : ScreenToolWindow
    {
        public ScreenShadeWindow(object connector) : this(null, connector) { }

        public ScreenShadeWindow(string displayId, object connector) : base(displayId)
        {
            Background = new SolidColorBrush(Color.FromRgb(0x30, 0x30, 0x30));
        }
    }

    /// <summary>Shows the middle of the display at twice its size.</summary>
    public class MagnifyWindow : ScreenToolWindow
    {
        public MagnifyWindow(object connector) : this(null, connector) { }

        /// <summary>From an ink layer (028): display by index; the target area and pen colour are not used.</summary>
        public MagnifyWindow(int displayNum, Rect targetRectScreen, object connector, Color? penColor) : this(DisplayName(displayNum), connector) { }

        public MagnifyWindow(string displayId, object connector) : base(displayId)
        {
            using (var bmp = new System.Drawing.Bitmap((int)Width, (int)Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen((int)Left, (int)Top, 0, 0, bmp.Size);
                }
                IntPtr hBitmap = bmp.GetHbitmap();
                var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                    Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                Content = new System.Windows.Controls.Image
                {
                    Source = source,
                    Stretch = Stretch.Fill,
                    RenderTransform = new ScaleTransform(2.0, 2.0, Width / 2.0, Height / 2.0)
                };
            }
        }
    }
}
