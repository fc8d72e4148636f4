using System;
using System.Runtime.InteropServices;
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

        private const int WM_DPICHANGED = 0x02E0;

        /// <summary>
        /// The primary display's DPI factor (1.0 at 96 dpi).
        /// </summary>
        public double GetSystemDpiScale()
        {
            return DPIUtils.DPIX;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
                source.AddHook(WndProc);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            UpdateScaleFromCurrentLocation();
        }

        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam's low word is the new horizontal DPI; lParam points to the suggested window rectangle.
            if (msg == WM_DPICHANGED)
                UpdateSizeAndScale((wParam.ToInt32() & 0xFFFF) / 96.0, (RECT)Marshal.PtrToStructure(lParam, typeof(RECT)));
            return IntPtr.Zero;
        }

        /// <summary>
        /// Called after the window moved; CurrentWindowScaleFactor then tells the scale of the display it is on.
        /// </summary>
        protected virtual void UpdateScaleFromCurrentLocation()
        {
        }

        /// <summary>
        /// Called when the window's display DPI changed (dpiScale 1.0 at 96 dpi), with the window
        /// rectangle Windows suggests for it.
        /// </summary>
        protected virtual void UpdateSizeAndScale(double dpiScale, RECT newLocation)
        {
        }
    }
}
