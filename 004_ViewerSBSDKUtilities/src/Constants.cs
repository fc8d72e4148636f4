using System;
using System.Runtime.InteropServices;

namespace ViewerSBSDKUtilities
{
    /// <summary>
    /// Detects the Windows XP class of OS, used to limit gesture flags sent to the board SDK.
    /// </summary>
    public class Constants
    {
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        private const int VER_NT_WORKSTATION = 0x00000001;

        [DllImport("kernel32.dll")]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        public static bool IsWindowsXP()
        {
            bool isWindowsXP = false;
            OperatingSystem os = Environment.OSVersion;
            isWindowsXP = (os.Platform == PlatformID.Win32NT) &&
                   (os.Version.Major == 5) && (os.Version.Minor == 1);

            if (!isWindowsXP)
            {
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
                // GetVersionEx reads the size field to pick the structure layout, so it must be
                // set before the call.
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));

                if (GetVersionEx(ref osVersionInfo))
                {
                    // Version 5.2 with a workstation product type is the 64-bit XP edition; the
                    // same version number on a server product type returns false.
                    return (os.Version.Major == 5) && (os.Version.Minor == 2) &&
                        (osVersionInfo.wProductType == VER_NT_WORKSTATION); 
                }
            }

            return isWindowsXP;
        }
    }
}
