// Stand-in for the VelleVioWindowTracker helpers of the maker's window tracker library: bringing a
// window of this program to the foreground.
using System;
using System.Runtime.InteropServices;

namespace VelleVioWindowTracker
{
    /// <summary>Application-level services the helpers are built with; none is called.</summary>
    public class WindowTrackerApplicationHelpers
    {
    }

    public interface IWindowTrackerHelpers
    {
        void SetAttachedWndToForegroundWindow(IntPtr hWnd);
    }

    public class WindowTrackerHelpers : IWindowTrackerHelpers
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr processId);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>nativeInterop is the program's native interop object; it is not needed here.</summary>
        public WindowTrackerHelpers(object nativeInterop, WindowTrackerApplicationHelpers applicationHelpers)
        {
        }

        /// <summary>
        /// Makes hWnd the foreground window, joining the input of the current foreground thread so
        /// that Windows allows the switch.
        /// </summary>
        public void SetAttachedWndToForegroundWindow(IntPtr hWnd)
        {
            uint foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint thisThread = GetCurrentThreadId();
            bool attached = foregroundThread != thisThread && AttachThreadInput(thisThread, foregroundThread, true);
            SetForegroundWindow(hWnd);
            if (attached)
            {
                AttachThreadInput(thisThread, foregroundThread, false);
            }
        }
    }
}
