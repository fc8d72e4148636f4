/*
 * Wraps user32 and kernel32 calls so that callers work with WPF Point and Rect values instead of
 * Win32 structs. It covers the cursor position, window and client rectangles, descendant handles,
 * class names, z-order moves and pushing a window to the foreground. A read that fails returns a
 * default Point or Rect.Empty and does not throw. The client-rect and foreground methods pass
 * their optional INativeInterop to NativeInterop.GetInstance and make the call on the instance it
 * returns.
 */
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
            // On failure pt is not read and (0,0) is returned instead.
            if (!GetCursorPos(out pt))
                return new System.Windows.Point();
            return new System.Windows.Point(pt.X, pt.Y);
        }

        /// <summary>
        /// Sequential layout keeps the four ints in Win32 RECT order (left, top, right, bottom),
        /// which GetWindowRect and GetClientRect write into.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }

        private static readonly System.IntPtr HWND_TOP = System.IntPtr.Zero;
        /// <summary>
        /// In SetWindowPos's insert-after slot, 1 means the bottom of the z-order and -1 means
        /// above all non-topmost windows.
        /// </summary>
        private static readonly System.IntPtr HWND_BOTTOM = new System.IntPtr(1);
        private static readonly System.IntPtr HWND_TOPMOST = new System.IntPtr(-1);
        /// <summary>
        /// With NOSIZE and NOMOVE, SetWindowPos ignores the zero x, y, cx and cy passed with it, so
        /// only the z-order changes. NOACTIVATE leaves activation where it is.
        /// </summary>
        private const uint SWP_NOSIZE_NOMOVE_NOACTIVATE = 0x0001 | 0x0002 | 0x0010;

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(System.IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(System.IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        private static extern uint GetWindowThreadProcessIdNative(System.IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(System.IntPtr hWnd, System.Text.StringBuilder className, int maxCount);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(System.IntPtr hWnd, System.IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        private static extern System.IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool attach);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        /// <summary>The window's rectangle in screen pixels; empty when it cannot be read.</summary>
        public static System.Windows.Rect GetWindowRectEx(System.IntPtr hWnd, INativeInterop nativeInterop = null)
        {
            RECT rc;
            if (!GetWindowRect(hWnd, out rc))
                return System.Windows.Rect.Empty;
            // RECT holds edges and Rect wants a size. For example, edges (100,50)-(400,250) become
            // Rect(100,50,300,200).
            return new System.Windows.Rect(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top);
        }

        /// <summary>The window's client area in screen pixels; empty when it cannot be read.</summary>
        public static System.Windows.Rect GetClientRectEx(this System.IntPtr hWnd, INativeInterop nativeInterop = null)
        {
            RECT rc;
            // GetClientRect measures the client area from its own origin, so Left and Top are 0
            // and Right and Bottom are the width and height.
            if (!GetClientRect(hWnd, out rc))
                return System.Windows.Rect.Empty;
            System.Drawing.Point topLeft = new System.Drawing.Point(rc.Left, rc.Top);
            // topLeft goes by ref to the instance's ClientToScreen, and its updated value becomes
            // the rect's origin. The width and height still come from the client rect.
            NativeInterop.GetInstance(nativeInterop).ClientToScreen(hWnd, ref topLeft);
            return new System.Windows.Rect(topLeft.X, topLeft.Y, rc.Right - rc.Left, rc.Bottom - rc.Top);
        }

        private delegate bool EnumWindowsProc(System.IntPtr hWnd, System.IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(System.IntPtr hWndParent, EnumWindowsProc proc, System.IntPtr lParam);

        /// <summary>Handles of all the window's descendants.</summary>
        public static System.Collections.Generic.List<int> GetChildWindows(System.IntPtr hWndParent)
        {
            System.Collections.Generic.List<int> children = new System.Collections.Generic.List<int>();
            // EnumChildWindows calls the lambda for every descendant, not only direct children,
            // before it returns. Returning true keeps the enumeration going, so the list is
            // complete when the call ends.
            EnumChildWindows(hWndParent, (hWnd, lParam) => { children.Add(hWnd.ToInt32()); return true; }, System.IntPtr.Zero);
            return children;
        }

        public static uint GetWindowThreadProcessId(System.IntPtr hWnd, out uint processId)
        {
            return GetWindowThreadProcessIdNative(hWnd, out processId);
        }

        public static string GetClassNameWrapper(System.IntPtr hWnd)
        {
            System.Text.StringBuilder name = new System.Text.StringBuilder(256);
            // The StringBuilder's capacity of 256 is the buffer size given to Win32, so a longer
            // class name is cut to fit.
            GetClassName(hWnd, name, name.Capacity);
            return name.ToString();
        }

        /// <summary>Puts the window at the top of the topmost windows without activating it.</summary>
        public static void MoveToTopOfZOrder(System.IntPtr hWnd)
        {
            // HWND_TOPMOST also gives the window the topmost style, so it stays above non-topmost
            // windows afterwards.
            SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOACTIVATE);
        }

        /// <summary>Puts the window directly behind hWndInFront.</summary>
        public static void MoveBehindWindow(System.IntPtr hWnd, System.IntPtr hWndInFront)
        {
            SetWindowPos(hWnd, hWndInFront, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOACTIVATE);
        }

        public static void MoveWindowToBottom(System.IntPtr hWnd)
        {
            // HWND_BOTTOM places the window under all others, and a topmost window loses its
            // topmost style.
            SetWindowPos(hWnd, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOSIZE_NOMOVE_NOACTIVATE);
        }

        /// <summary>
        /// Makes the window the foreground window, joining the input of the current foreground
        /// window's thread so that Windows allows the switch.
        /// </summary>
        public static void ForceWindowIntoForeground(System.IntPtr hWnd, INativeInterop nativeInterop = null)
        {
            uint processId;
            // Only the thread that owns the current foreground window is needed here; the process
            // id is discarded.
            uint foregroundThread = GetWindowThreadProcessIdNative(GetForegroundWindow(), out processId);
            uint thisThread = GetCurrentThreadId();
            // Short-circuiting skips AttachThreadInput when the foreground thread is this thread.
            // attached records whether the attach succeeded, so the detach below only undoes a
            // real attach.
            bool attached = foregroundThread != thisThread && AttachThreadInput(thisThread, foregroundThread, true);
            NativeInterop.GetInstance(nativeInterop).SetForegroundWindow(hWnd);
            // Detaching after the switch separates the two threads' input queues again; otherwise
            // they would keep sharing input state.
            if (attached)
                AttachThreadInput(thisThread, foregroundThread, false);
        }
    }
}
