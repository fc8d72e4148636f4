using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace DraveZo
{
    /// <summary>
    /// Window that knows the DPI scale of the display it is on (1.0 at 96 dpi).
    /// </summary>
    public class DPIAwareWindow : Window
    {
        /// <summary>
        /// DPI of the window's display relative to the primary display (1.0 when they match or
        /// before the window has a handle).
        /// </summary>
        public double CurrentWindowScaleFactor
        {
            get
            {
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                if (hWnd == IntPtr.Zero)
                    return 1.0;
                double scaleX, scaleY;
                DPIUtils.GetCurrentDisplayDPIFactor(hWnd, out scaleX, out scaleY);
                return scaleX;
            }
        }

        public double DisplayDPI
        {
            get
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source != null && source.CompositionTarget != null)
                {
                    return source.CompositionTarget.TransformToDevice.M11;
                }
                return DPIUtils.DPIX;
            }
        }
    }
}
