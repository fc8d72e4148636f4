using System;
using System.Runtime.InteropServices;

namespace DraveZo
{
    public class Constants
    {
        /// <summary>
        /// Upper bound on board numbers, exposed as a property rather than a const, so callers read
        /// it at run time.
        /// </summary>
        public static int MAX_BOARD_NUM
        {
            get
            {
                return 255;
            }
        }

        public const string VelleVioUserAppSettingsRegistryKey = @"HKEY_CURRENT_USER\Software\SMART Technologies\SMART Ink\UserAppSettings";
        public const string VelleVioUserAppSettingsHKCUKey = @"Software\SMART Technologies\SMART Ink\UserAppSettings";
        public const string OfficeUpgradeWarningShown = "OfficeUpgradeWarningShown";
        public const string VelleVioRootKey = @"Software\SMART Technologies\SMART Ink";
        public const string VelleVioGoWireRootkey = @"Software\SMART Technologies\GoWire\HKLM\SMART Technologies\SMART Ink";

        // SubKeys
        public const string BelnoRexubKey = "SMART Note";

        /// <summary>
        /// Percentage, so 100 means a fully opaque note.
        /// </summary>
        public const int NoteDefaultOpacity = 100;

        // Registry Correlations:
        public const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
        public const string ExcelAppPathsKey = @"excel.exe";
        public const string PowerPointAppPathsKey = @"powerpnt.exe";
        public const string WordAppPathsKey = @"winword.exe";

        // Ink Space toolbar style //
        public const string SKIN_TYPE_KEY = "SkinType";
        public const string SHOWING_FINGER_KEY = "ShowingFinger";
        public const string HIDE_PEN_TOOLBAR_PERM_KEY = "HidePenToolbarPerm";

        /// <summary>
        /// The minimum height and width that a SMART Ink window has to be, in order for the pen toolbars to remain
        /// visible. Anything smaller than this will hide the toolbar.
        /// </summary>
        public const int MinimumWindowWidthForToolBar = 220;
        public const int MinimumWindowHeightForToolBar = 350;

        // Command values for timeout calls:
        public const int SHUTDOWN_VALUE = 1;
        public const int SHOW_TOOLBARS_VALUE = 2;
        public const int HIDE_TOOLBARS_VALUE = 3;
        public const int SHOW_FINGER_VALUE = 4;
        public const int HIDE_FINGER_VALUE = 5;

        /// <summary>
        /// Compared in seconds; feedback arriving in fewer than 5 seconds counts as a response.
        /// </summary>
        public const double NoBoardFeedbackWaitTime = 5; // We need to wait < this many seconds for board feedback.

        static bool? _isXP = null;

        private const int VER_NT_WORKSTATION = 1;

        #region Public Static Methods

        /// <summary>
        /// The result is cached in _isXP. If GetVersionEx fails on a non-XP version, _isXP stays
        /// null and _isXP.Value throws on the return line.
        /// </summary>
        public static bool IsWindowsXP()
        {
            if (_isXP != null)
            {
                return _isXP.Value;
            }

            OperatingSystem os = Environment.OSVersion;
            // if Platform ID is Win32 and version is 5.1
            bool isXP = (os.Platform == PlatformID.Win32NT
                && os.Version.Major == 5
                && os.Version.Minor == 1);

            if (!isXP)
            {
                NativeMethods.OSVERSIONINFOEX osVersionInfo = new NativeMethods.OSVERSIONINFOEX();
                // GetVersionEx needs the struct size filled in before the call, or it fails.
                osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(NativeMethods.OSVERSIONINFOEX)); // set the size for P/Invoke

                // Another check to see if 64-bit XP
                if (NativeMethods.GetVersionEx(ref osVersionInfo))
                {
                    // Version 5.2 is shared with server editions, so the workstation product type
                    // singles out 64-bit XP.
                    _isXP = (os.Version.Major == 5
                        && os.Version.Minor == 2
                        && osVersionInfo.wProductType == VER_NT_WORKSTATION);
                }
            }
            else
            {
                _isXP = isXP;
            }
            return _isXP.Value;
        }

        /// <summary>
        /// The key is read from HKLM. A missing or non-integer EnableLUA value reports UAC as off.
        /// </summary>
        public static bool IsUACEnabled(IRegistry reg = null)
        {
            bool retVal = false;

            IRegistry registry = (reg != null) ? reg : new WindowsRegistry();

            object val = registry.GetSetting(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Policies\System", null, "EnableLUA");
            if (val != null && val is int)
            {
                retVal = ((int)val) != 0;
            }

            return retVal;
        }

        /// <summary>
        /// Reads the Win8DpiScaling value from HKEY_CURRENT_USER\Control Panel\Desktop.
        /// Returns 1 when no value is set.
        /// </summary>
        public static int GetWin8DPIScaling(IRegistry reg = null)
        {
            // Default used when the value is missing or is not a DWORD.
            int retVal = 1;

            IRegistry registry = (reg != null) ? reg : new WindowsRegistry();

            object obj = registry.GetSetting(Microsoft.Win32.RegistryHive.CurrentUser, @"Control Panel\Desktop", null, "Win8DpiScaling");
            if (obj != null && obj is int)
            {
                retVal = (int)obj;
            }

            return retVal;
        }

        #endregion
    }
}
