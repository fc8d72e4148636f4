/*
 * Tells whether a window belongs to Excel, Word or PowerPoint. Win32 gives the id of the process
 * that owns the window, and that process's lowercased name is looked up in a fixed list. A null
 * handle, an unknown window or an exited process gives false.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DraveZo
{
    public static class OfficeUtils
    {
        /// <summary>
        /// Kept lowercase, because names are lowercased before the lookup.
        /// </summary>
        private static readonly string[] OfficeProcessNames = { "excel", "winword", "powerpnt" };

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        /// <summary>True when the window belongs to an Excel, Word or PowerPoint process.</summary>
        public static bool IsOfficeWindow(IntPtr hWnd)
        {
            uint processId;
            if (hWnd == IntPtr.Zero || GetWindowThreadProcessId(hWnd, out processId) == 0)
            {
                return false;
            }
            try
            {
                string name = Process.GetProcessById((int)processId).ProcessName;
                return Array.IndexOf(OfficeProcessNames, name.ToLowerInvariant()) >= 0;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
