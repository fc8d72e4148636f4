/*
 * Converts between device pixels and WPF units and finds each monitor's effective DPI, keeping all
 * state in static fields. Init must run first: it reads the primary monitor's effective DPI into
 * scale factors, where 96 DPI is 1.0, adjusts the toolbar offset, and records which Windows
 * version is running. Until then every factor is 1, the primary DPI is 96 and the version flags
 * are false, so the per-monitor methods take their fallback branches. On Windows 8.1, 10 or 11
 * those methods ask the monitor under a point or window; otherwise they return the primary factors
 * times 96.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Forms;

namespace DraveZo
{
    public class DPIUtils
    {
        #region Fields
        /// <summary>
        /// Primary display scale factor, effective DPI divided by 96; it stays 1 until Init runs
        /// and is the divisor in every DivideByDPI overload.
        /// </summary>
        private static double _dpiX = 1;
        private static double _dpiY = 1;
        /// <summary>
        /// Starts at the normal offset; only SetToolbarOffset changes it, to the enlarged value,
        /// and nothing in this class sets it back.
        /// </summary>
        private static double _dpiVelleVioToolbarDefaultOffsetX = 320.0;
        private const double VelleVioToolbarDefaultOffsetX = 320.0;
        private const double VelleVioToolbarDefaultOffsetX_Enlarged = 345.0;
        private const double DPILargerDisplay = 1.5; // 150.0%
        /// <summary>
        /// Caption button width that, together with a factor of exactly 1.5 on both axes, selects
        /// the enlarged toolbar offset.
        /// </summary>
        private const Int32 DPILargerCaptionButtonWidth_SwitchedFromSmaller = 64; // Some 150.0% display device result in 64 instead of 66 that is from 1.25

        /// <summary>
        /// Primary monitor effective DPI in raw units, the reference that GetDPIAdjustedPoint
        /// scales against.
        /// </summary>
        private static uint _dpiPrimaryX = 96;
        private static uint _dpiPrimaryY = 96;

        /// <summary>
        /// Set only by InitializePrimaryMonitorDPISettings; while all three are false, every
        /// per-monitor method falls back to the primary factors.
        /// </summary>
        private static bool _isWin8_1 = false;
        private static bool _isWin10 = false;
        private static bool _isWin11 = false;
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the DPI values from the primary display.
        /// </summary>
        public static void Init()
        {
            System.UInt32 dpiX;
            System.UInt32 dpiY;
            var _monitor = NativeMethods.MonitorFromPoint(new Point(0, 0), /*MONITOR_DEFAULTTOPRIMARY*/1);
            NativeMethods.GetDpiForMonitor(_monitor, MONITOR_DPI_TYPE.MDT_Effective_DPI, out dpiX, out dpiY);
            // Example: 144 DPI gives a factor of 1.5 and 120 DPI gives 1.25.
            _dpiX = dpiX / 96.0;
            _dpiY = dpiY / 96.0;

            // set toolbar offset b/c 150% display has special resolutions 
            SetToolbarOffset();

            // initialize primary monitor DPI settings
            InitializePrimaryMonitorDPISettings();
        }

        private static void InitializePrimaryMonitorDPISettings()
        {
            _isWin8_1 = OSUtilities.IsWindows8_1();
            _isWin10 = OSUtilities.IsWindows10();
            _isWin11 = OSUtilities.IsWindows11();
            if (_isWin8_1 || _isWin10 || _isWin11)
            {
                var _monitor = NativeMethods.MonitorFromPoint(new Point(0, 0), /*MONITOR_DEFAULTTOPRIMARY*/1);
                NativeMethods.GetDpiForMonitor(_monitor, MONITOR_DPI_TYPE.MDT_Effective_DPI, out _dpiPrimaryX, out _dpiPrimaryY);
            }
            else
            {
                // Before Windows 8.1 the primary DPI is rebuilt from the factors, so 1.25 gives
                // back 120.
                _dpiPrimaryX = (uint)(_dpiX * 96);
                _dpiPrimaryY = (uint)(_dpiY * 96);
            }
        }
  
        /// <summary>
        /// Get DPI for current Display where point is the location
        /// this is for VelleVio to call
        /// </summary>
        public static void GetDPIForCurrentDisplayWithPoint(System.Drawing.Point point, out uint dpiX, out uint dpiY)
        {
            if (_isWin8_1 || _isWin10 || _isWin11)
            {
                // Nearest-monitor mode lets a point that lies off every screen still resolve to a
                // display.
                var _monitor = NativeMethods.MonitorFromPoint(point, /*MONITOR_DEFAULTTONEAREST*/2);
                NativeMethods.GetDpiForMonitor(_monitor, MONITOR_DPI_TYPE.MDT_Effective_DPI, out dpiX, out dpiY);
            }
            else
            {
                dpiX = (uint)(_dpiX * 96);
                dpiY = (uint)(_dpiY * 96);
            }
        }

        /// <summary>
        /// GetDPIForCurrentDisplayWithPoint for a point in WPF units, scaled to pixels by the
        /// primary display factor first.
        /// </summary>
        public static void GetDPIForCurrentDisplayWithWPFPoint(System.Windows.Point point, out uint dpiX, out uint dpiY)
        {
            // Example: with a factor of 1.5 the WPF point (100, 40) queries pixel (150, 60); the
            // int casts drop any fraction.
            GetDPIForCurrentDisplayWithPoint(new Point((int)(point.X * _dpiX), (int)(point.Y * _dpiY)), out dpiX, out dpiY);
        }

        public static void GetDPIForCurrentDisplayForWindow(IntPtr hWnd, out uint dpiX, out uint dpiY)
        {
            if (_isWin8_1 || _isWin10 || _isWin11)
            {
                var _monitor = NativeMethods.MonitorFromWindow(hWnd, /*MONITOR_DEFAULTTONEAREST*/2);
                NativeMethods.GetDpiForMonitor(_monitor, MONITOR_DPI_TYPE.MDT_Effective_DPI, out dpiX, out dpiY);
            }
            else
            {
                dpiX = (uint)(_dpiX * 96);
                dpiY = (uint)(_dpiY * 96);
            }
        }

        /// <summary>
        /// Adjusts the inputed point according to the dpi of its monitor relative to the primary monitor dpi.
        /// </summary>
        public static Point GetDPIAdjustedPoint(Point point, uint dpiX, uint dpiY)
        {
            if (_isWin8_1 || _isWin10 || _isWin11)
            {
                // Bounds of the display that holds the point, used so the offset inside that
                // display is what gets scaled.
                Rectangle monitorBounds = System.Windows.Forms.Screen.GetBounds(point);
                int adapted_x = point.X;
                if (dpiX < _dpiPrimaryX)
                {
                    // Below the primary DPI the absolute coordinate is scaled: dpiX 72 against 96
                    // turns X 400 into 300.
                    adapted_x = (int)(point.X * ((long)dpiX) / ((long)_dpiPrimaryX));
                }
                else
                {
                    // Otherwise the offset from the monitor's left edge is scaled and the edge
                    // added back: Left 1920, X 2000, dpiX 144 against 96 gives 80 * 1.5 + 1920 =
                    // 2040. The long casts keep the product from overflowing int.
                    adapted_x = (int)((point.X - monitorBounds.Left) * ((long)dpiX) / ((long)_dpiPrimaryX) + monitorBounds.Left);
                }

                int adapted_y = point.Y;
                if (dpiY < _dpiPrimaryY)
                {
                    adapted_y = (int)(point.Y * ((long)dpiY) / ((long)_dpiPrimaryY));
                }
                else
                {
                    adapted_y = (int)((point.Y - monitorBounds.Top) * ((long)dpiY) / ((long)_dpiPrimaryY) + monitorBounds.Top);
                }
                return new Point(adapted_x, adapted_y);
            }
            // Before Windows 8.1 the point comes back unchanged.
            return point;
        }

        public static void SetToolbarOffset()
        {
            Size captionButtonSize = SystemInformation.CaptionButtonSize;
            // Exact double equality holds here because 144 / 96 is exactly 1.5; any other factor
            // keeps the current offset.
            if ((_dpiX == DPILargerDisplay) && (_dpiY == DPILargerDisplay) && (captionButtonSize.Width == DPILargerCaptionButtonWidth_SwitchedFromSmaller))
            {
                _dpiVelleVioToolbarDefaultOffsetX = VelleVioToolbarDefaultOffsetX_Enlarged;
            }
        }


        #endregion


        #region Properties
        public static double DPIX
        {
            get { return _dpiX; }
        }
        public static double DPIY
        {
            get { return _dpiY; }
        }
        /// <summary>
        /// Pixels to WPF units: each coordinate is divided by the DPI factor.
        /// </summary>
        public static System.Windows.Point DivideByDPI(System.Windows.Point pt)
        {
            // Example: a factor of 1.5 turns pixel (300, 150) into (200, 100).
            return new System.Windows.Point(pt.X / _dpiX, pt.Y / _dpiY);
        }

        public static System.Windows.Rect DivideByDPI(System.Windows.Rect rect)
        {
            return new System.Windows.Rect(rect.X / _dpiX, rect.Y / _dpiY, rect.Width / _dpiX, rect.Height / _dpiY);
        }

        /// <summary>
        /// WPF units to pixels.
        /// </summary>
        public static System.Windows.Rect MultiplyByDPI(System.Windows.Rect rect)
        {
            return new System.Windows.Rect(rect.X * _dpiX, rect.Y * _dpiY, rect.Width * _dpiX, rect.Height * _dpiY);
        }

        public static double DPIVelleVioToolbarDefaultOffsetX
        {
            get { return _dpiVelleVioToolbarDefaultOffsetX; }
        }
        #endregion

        /// <summary>
        /// False when the window is DPI unaware (awareness 0); before Windows 10 the process's
        /// awareness is taken.
        /// </summary>
        public static bool IsWindowDPIAware(IntPtr hWnd)
        {
            try
            {
                // Awareness 0 means unaware. When user32 lacks these exports the call throws
                // EntryPointNotFoundException and the process-wide setting is used instead.
                return NativeMethods.GetAwarenessFromDpiAwarenessContext(NativeMethods.GetWindowDpiAwarenessContext(hWnd)) != 0;
            }
            catch (EntryPointNotFoundException)
            {
                return NativeMethods.IsProcessDPIAware();
            }
        }

        public static void GetCurrentDisplayDPIFactor(IntPtr hWnd, out double scaleX, out double scaleY)
        {
            if (_isWin8_1 || _isWin10 || _isWin11)
            {
                uint dpiForCurrentDisplayX;
                uint dpiForCurrentDisplayY;
                // The window's monitor DPI is read first, then Init refreshes the primary factors
                // so the ratio uses current values: a window on a 144 DPI monitor with a primary
                // factor of 1.25 gives 1.5 / 1.25 = 1.2. The version flags come from Init, so
                // before any Init call this method returns 1.0.
                DPIUtils.GetDPIForCurrentDisplayForWindow(hWnd, out dpiForCurrentDisplayX, out dpiForCurrentDisplayY);
                DPIUtils.Init();
                scaleX = ((dpiForCurrentDisplayX / 96.0) / DPIUtils.DPIX);
                scaleY = ((dpiForCurrentDisplayY / 96.0) / DPIUtils.DPIY);
            }
            else
            {
                scaleX = 1.0;
                scaleY = 1.0;
            }
        }

        public static System.Drawing.Rectangle DivideByDPI(System.Drawing.Rectangle rect)
        {
            // The casts truncate: X 301 at factor 1.5 becomes 200.
            return new System.Drawing.Rectangle((int)(rect.X / _dpiX), (int)(rect.Y / _dpiY), (int)(rect.Width / _dpiX), (int)(rect.Height / _dpiY));
        }

        /// <summary>
        /// GetCurrentDisplayDPIFactor for a display given by its device name (the primary display
        /// when no display has that name), measured at its centre.
        /// </summary>
        public static void GetCurrentDisplayDPIFactor(string displayId, out double scaleX, out double scaleY)
        {
            // Array.Find yields null when no device name matches, which selects the primary
            // screen.
            System.Windows.Forms.Screen screen = Array.Find(System.Windows.Forms.Screen.AllScreens, s => s.DeviceName == displayId)
                ?? System.Windows.Forms.Screen.PrimaryScreen;
            uint dpiX, dpiY;
            // The DPI is sampled at the display's centre point, then Init refreshes the primary
            // factors before the same ratio as above is taken.
            GetDPIForCurrentDisplayWithPoint(new System.Drawing.Point(screen.Bounds.X + screen.Bounds.Width / 2, screen.Bounds.Y + screen.Bounds.Height / 2), out dpiX, out dpiY);
            Init();
            scaleX = (dpiX / 96.0) / DPIX;
            scaleY = (dpiY / 96.0) / DPIY;
        }
    }
}
