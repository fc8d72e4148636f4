/*
 * Win32 constants and a callback signature for positioning windows, registering restart, finding a
 * child window and hooking window events. Members of enums marked Flags combine with bitwise OR.
 */
using System;

namespace DraveZo
{
    public static class NativeInteropDefinitions
    {
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            /// <summary>
            /// Each value is a single bit, so OR gives combinations; for example, NOSIZE | NOMOVE |
            /// NOACTIVATE is 0x0013.
            /// </summary>
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002,
            SWP_NOZORDER = 0x0004,
            SWP_NOACTIVATE = 0x0010,
            SWP_SHOWWINDOW = 0x0040,
            SWP_HIDEWINDOW = 0x0080
        }

        /// <summary>Flags of RegisterApplicationRestart; the default restarts in every case.</summary>
        [Flags]
        public enum RestartFlags
        {
            RECOVERY_DEFAULT = 0
        }

        /// <summary>Relation asked of GetWindow.</summary>
        public enum GetWindow_Cmd : uint
        {
            /// <summary>
            /// With this command, GetWindow returns the window's child at the top of the z-order.
            /// </summary>
            GW_CHILD = 5
        }

        /// <summary>Callback of SetWinEventHook.</summary>
        public delegate void WinEventDelegateProc(IntPtr hWinEventHook, uint eventType, IntPtr hWnd, int idObject,
            int idChild, uint dwEventThread, uint dwmsEventTime);
    }
}
