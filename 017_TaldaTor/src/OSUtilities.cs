/*
 * Detects which Windows version is running and caches most answers in nullable statics so the
 * native or WMI query runs once per process. XP, Vista and 7 combine Environment.OSVersion with
 * the product type from GetVersionEx; 8 and 8.1 ask VerifyVersionInfo for an exact 6.2 or 6.3
 * workstation match; 10 and 11 search the Win32_OperatingSystem caption from WMI.
 * GetWindowsVersionString tries the checks in order from XP to 11 and returns the first match's
 * name, or an empty string. The instance methods forward to the statics to serve the IOSUtilities
 * interface.
 */
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace DraveZo
{
    public class OSUtilities : IOSUtilities
    {
        #region Constants
        /// <summary>
        /// Product type of a client edition as opposed to a server; compared against GetVersionEx
        /// output and used as the expected value for 8 and 8.1.
        /// </summary>
        public const Int32 VER_NT_WORKSTATION = 1;
        /// <summary>
        /// Names returned by GetWindowsVersionString; the 10 and 11 names are also the substrings
        /// sought in the WMI caption.
        /// </summary>
        public const String OS_XP = "Windows XP";
        public const String OS_VISTA = "Windows Vista";
        public const String OS_WIN7 = "Windows 7";
        public const String OS_WIN8 = "Windows 8";
        public const String OS_WIN8_1 = "Windows 8.1";
        public const String OS_WIN10 = "Windows 10";
        public const String OS_WIN11 = "Windows 11";
        #endregion

        #region Class Members
        /// <summary>
        /// Null means not yet computed; a false result is cached as well as a true one, except in
        /// IsWindows7, where a failed GetVersionEx leaves null so the next call tries again.
        /// </summary>
        private static bool? _isXP = null;
        private static bool? _isWin7 = null;
        private static bool? _isWin8 = null;
        private static bool? _isWin8_1 = null;
        private static bool? _isWin10 = null;
        private static bool? _isWin11 = null;
        #endregion

        #region IOSUtilities Implementation
        public bool IsWinXP()
        {
            return IsWindowsXP();
        }

        public bool IsWin10()
        {
            return IsWindows10();
        }

        public bool IsWin11()
        {
            return IsWindows11();
        }

        public bool IsWinVista()
        {
            return IsWindowsVista();
        }

        public bool IsWin7()
        {
            return IsWindows7();
        }

        public bool IsWin8()
        {
            return IsWindows8();
        }

        public string GetWinVersionString()
        {
            return GetWindowsVersionString();
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Version 5.1 on the NT platform is XP; otherwise 5.2 counts only for a workstation
        /// product type, which separates 64-bit XP from server systems sharing that version.
        /// </summary>
        public static bool IsWindowsXP()
        {
            if (_isXP != null)
            {
                return _isXP.Value;
            }

            var os = Environment.OSVersion;
            // if Platform ID is Win32 and version is 5.something
            _isXP = (os.Platform == PlatformID.Win32NT
                && os.Version.Major == 5
                && os.Version.Minor == 1);

            // The false stored above stays cached if GetVersionEx fails.
            if (_isXP == false)
            {
                var osVersionInfo = new NativeMethods.OSVERSIONINFOEX();
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke

                // Another check to see if 64-bit XP
                if (NativeMethods.GetVersionEx(ref osVersionInfo))
                {
                    _isXP = (os.Version.Major == 5
                        && os.Version.Minor == 2
                        && osVersionInfo.wProductType == VER_NT_WORKSTATION);
                }
            }

            return (_isXP == null) ? false : _isXP.Value;
        }

        /// <summary>
        /// Not cached: each call queries again, and a failed GetVersionEx yields false.
        /// </summary>
        public static bool IsWindowsVista()
        {
            var os = Environment.OSVersion;
            // if Platform ID is Win32 and version is 6.something
            var osVersionInfo = new NativeMethods.OSVERSIONINFOEX();
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke

            return NativeMethods.GetVersionEx(ref osVersionInfo) && ((os.Version.Major == 6
                && os.Version.Minor == 0
                && osVersionInfo.wProductType == VER_NT_WORKSTATION));
        }

        public static bool IsWindows7()
        {
            if (_isWin7 != null)
            {
                return _isWin7.Value;
            }

            var os = Environment.OSVersion;
            // if Platform ID is Win32 and version is 6.something
            var osVersionInfo = new NativeMethods.OSVERSIONINFOEX();
            osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke
            // If GetVersionEx fails the cache stays null, false is returned and the next call
            // retries.
            if (NativeMethods.GetVersionEx(ref osVersionInfo))
            {
                _isWin7 = (os.Version.Major == 6
                   && os.Version.Minor == 1
                   && osVersionInfo.wProductType == VER_NT_WORKSTATION);
            }

            return (_isWin7 == null) ? false : _isWin7.Value;
        }

        public static bool IsWindows8()
        {
            if (_isWin8 != null)
            {
                return _isWin8.Value;
            }

            var os = Environment.OSVersion;
            var osv = new NativeMethods.OSVERSIONINFOEX();
            // if Platform ID is Win32 and version is 6.something

            osv.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke
            // These fields hold the expected values, not the actual ones; VerifyVersionInfo
            // compares the running system against them on the fields named in flags.
            osv.dwMajorVersion = 6;
            osv.dwMinorVersion = 2;
            osv.wProductType = (byte)VER_NT_WORKSTATION;
            // Initialize the OSVERSIONINFOEX structure.
            VerifyVersionInfoFlags flags = VerifyVersionInfoFlags.VER_MAJORVERSION | VerifyVersionInfoFlags.VER_MINORVERSION | VerifyVersionInfoFlags.VER_PRODUCT_TYPE;
            // Each VerSetConditionMask call adds an equality condition for one field to the mask.
            UInt64 conditionMask = 0;
            // Initialize the condition mask.
            conditionMask = NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_MAJORVERSION, VerSetConditionMaskFlags.VER_EQUAL);
            conditionMask = conditionMask | NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_MINORVERSION, VerSetConditionMaskFlags.VER_EQUAL);
            conditionMask = conditionMask | NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_PRODUCT_TYPE, VerSetConditionMaskFlags.VER_EQUAL);
            
            // Even when verification passes, a system whose WMI caption names Windows 10 or 11 is
            // not counted as 8; this may run the WMI query and fills those caches too.
            _isWin8 = NativeMethods.VerifyVersionInfo(ref osv, flags, conditionMask) && !(IsWindows10() || IsWindows11());

            return (_isWin8 == null) ? false : _isWin8.Value;
        }

        public static bool IsWindows8_1()
        {
            if (_isWin8_1 != null)
            {
                return _isWin8_1.Value;
            }

            var os = Environment.OSVersion;
            var osv = new NativeMethods.OSVERSIONINFOEX();
            // if Platform ID is Win32 and version is 6.something

            osv.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke
            osv.dwMajorVersion = 6;
            osv.dwMinorVersion = 3;
            osv.wProductType = (byte)VER_NT_WORKSTATION;
            // Initialize the OSVERSIONINFOEX structure.
            VerifyVersionInfoFlags flags = VerifyVersionInfoFlags.VER_MAJORVERSION | VerifyVersionInfoFlags.VER_MINORVERSION | VerifyVersionInfoFlags.VER_PRODUCT_TYPE;
            UInt64 conditionMask = 0;
            // Initialize the condition mask.
            conditionMask = NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_MAJORVERSION, VerSetConditionMaskFlags.VER_EQUAL);
            conditionMask = conditionMask | NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_MINORVERSION, VerSetConditionMaskFlags.VER_EQUAL);
            conditionMask = conditionMask | NativeMethods.VerSetConditionMask(conditionMask, VerifyVersionInfoFlags.VER_PRODUCT_TYPE, VerSetConditionMaskFlags.VER_EQUAL);

            // Unlike IsWindows8, no Windows 10 or 11 exclusion is applied to this result.
            _isWin8_1 = NativeMethods.VerifyVersionInfo(ref osv, flags, conditionMask);

            return (_isWin8_1 == null) ? false : _isWin8_1.Value;
        }

        public static bool IsWindows10()
        {
            if (_isWin10 != null)
            {
                return _isWin10.Value;
            }

            // A plain substring test on the caption text decides the result.
            object caption = GetOsCaption();
            _isWin10 = (caption.ToString().Contains(OS_WIN10));

            return (_isWin10 == null) ? false : _isWin10.Value;
        }

        public static bool IsWindows11()
        {
            if (_isWin11 != null)
            {
                return _isWin11.Value;
            }

            object caption = GetOsCaption();
            _isWin11 = (caption.ToString().Contains(OS_WIN11));

            return (_isWin11 == null) ? false : _isWin11.Value;
        }

        /// <summary>
        /// Returns the Caption property of the first Win32_OperatingSystem instance; First throws
        /// InvalidOperationException when the query returns none. The finally block disposes every
        /// ManagementObject after the caption is read, and the using blocks dispose the searcher
        /// and the result collection.
        /// </summary>
        private static object GetOsCaption()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            using (var results = searcher.Get())
            {
                var objects = results.OfType<ManagementObject>().ToList();
                try
                {
                    return objects.Select(x => x.GetPropertyValue("Caption")).First();
                }
                finally
                {
                    foreach (var obj in objects)
                    {
                        obj.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Get Windows Version E.G. "Windows 7", "Windows XP"
        /// </summary>
        public static string GetWindowsVersionString()
        {
            // The first check that returns true wins, so the order matters; IsWindows8 already
            // excludes 10 and 11, which lets it come before them.
            if (IsWindowsXP())
            {
                return OS_XP;
            }
            else if (IsWindowsVista())
            {
                return OS_VISTA;
            }
            else if (IsWindows7())
            {
                return OS_WIN7;
            }
            else if (IsWindows8())
            {
                return OS_WIN8;
            }
            else if (IsWindows8_1())
            {
                return OS_WIN8_1;
            }
            else if (IsWindows10())
            {
                return OS_WIN10;
            }
            else if (IsWindows11())
            {
                return OS_WIN11;
            }
            else
            {
                // Reached when no check matches.
                return string.Empty;
            }
        }


        #endregion Public Members
    }
}
