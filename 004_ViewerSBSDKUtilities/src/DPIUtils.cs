using System.Windows;
using System.Windows.Media;

namespace ViewerSBSDKUtilities
{
    public class DPIUtils 
    {
        private static double _dpiX;
        private static double _dpiY;
        public static double DPIX { get { return _dpiX; } }
        public static double DPIY { get { return _dpiY; } }

        /// <summary>
        /// Scale factors default to 1.0 when no main window exists yet, so dividing by them leaves
        /// coordinates unchanged.
        /// </summary>
        static DPIUtils()
        {
            _dpiX = 1.0;
            _dpiY = 1.0;

            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // M11 and M22 of the device transform are the horizontal and vertical DPI ratios,
                // e.g. 1.25 at 120 DPI.
                Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
                _dpiX = m.M11;
                _dpiY = m.M22;
            }
        }
    }
}
