using System.Runtime.InteropServices;

namespace DraveZo
{
    public static class NativeInteropHelpers
    {
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out NativeInterop.POINT point);

        /// <summary>
        /// The cursor position in screen pixels; (0,0) if it cannot be read.
        /// </summary>
        public static System.Windows.Point GetMouseLocationEx()
        {
            NativeInterop.POINT pt;
            if (!GetCursorPos(out pt))
                return new System.Windows.Point();
            return new System.Windows.Point(pt.X, pt.Y);
        }
    }
}
