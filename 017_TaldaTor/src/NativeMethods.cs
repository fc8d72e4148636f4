/*
 * Declares the Windows calls used to read and test the OS version and to find monitors and their
 * DPI, plus the enums and struct those calls take. A version test goes in order:
 * VerSetConditionMask builds a condition mask one field at a time, then VerifyVersionInfo checks
 * the fields named in the type mask against an OSVERSIONINFOEX. A DPI lookup goes from a point or
 * window to a monitor handle, then to GetDpiForMonitor.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DraveZo
{
    internal enum MONITOR_DPI_TYPE
    {
        MDT_Effective_DPI = 0
    }

    [Flags]
    internal enum VerifyVersionInfoFlags : uint
    {
        VER_MINORVERSION = 0x00000001,
        VER_MAJORVERSION = 0x00000002,
        VER_PRODUCT_TYPE = 0x00000080
    }

    internal enum VerSetConditionMaskFlags : byte
    {
        VER_EQUAL = 1
    }

    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Must hold the struct's marshalled size before GetVersionEx or VerifyVersionInfo
            /// reads the struct.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// A fixed inline buffer of 128 UTF-16 characters, matching the native struct's layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool VerifyVersionInfo(ref OSVERSIONINFOEX osVersionInfo, VerifyVersionInfoFlags typeMask, ulong conditionMask);

        [DllImport("kernel32.dll")]
        internal static extern ulong VerSetConditionMask(ulong conditionMask, VerifyVersionInfoFlags typeMask, VerSetConditionMaskFlags condition);

        /// <summary>
        /// dwFlags chooses what is returned when no monitor contains the point.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr MonitorFromPoint(Point pt, uint dwFlags);

        [DllImport("user32.dll")]
        internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        /// <summary>
        /// Returns an HRESULT; zero means dpiX and dpiY were filled.
        /// </summary>
        [DllImport("shcore.dll")]
        internal static extern int GetDpiForMonitor(IntPtr hmonitor, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDpiAwarenessContext(IntPtr hwnd);

        [DllImport("user32.dll")]
        internal static extern int GetAwarenessFromDpiAwarenessContext(IntPtr value);

        [DllImport("user32.dll")]
        internal static extern bool IsProcessDPIAware();
    }
}
