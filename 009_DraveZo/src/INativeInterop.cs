/*
 * Gathers the window-system calls the program makes: finding windows by point, class, parent or
 * relation, reading and changing window styles and placement, converting points between client and
 * screen, event hooks, restart registration and foreground control.
 */
using System;

namespace DraveZo
{
    /// <summary>
    /// The window system calls the code makes, behind an interface so another implementation can
    /// be passed in.
    /// </summary>
    public interface INativeInterop
    {
        IntPtr WindowFromPoint(System.Drawing.Point point);
        /// <summary>
        /// index takes values such as EnumConstants.GWL_EXSTYLE, whose bits include
        /// WS_EX_NOACTIVATE.
        /// </summary>
        int GetWindowLong(IntPtr hWnd, int index);
        int SetWindowLong(IntPtr hWnd, int index, int value);
        bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, NativeInteropDefinitions.SetWindowPosFlags flags);
        /// <summary>
        /// Both conversions change the point in place through ref.
        /// </summary>
        bool ClientToScreen(IntPtr hWnd, ref System.Drawing.Point point);
        bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point point);
        IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, string className, string windowName);
        int RegisterApplicationRestart(string commandLineArgs, NativeInteropDefinitions.RestartFlags flags);
        /// <summary>
        /// The returned handle is what UnhookWinEvent takes to remove the hook.
        /// </summary>
        IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, NativeInteropDefinitions.WinEventDelegateProc winEventProc, uint idProcess, uint idThread, uint flags);
        bool UnhookWinEvent(IntPtr hWinEventHook);
        bool SetForegroundWindow(IntPtr hWnd);
        bool IsWindowVisible(IntPtr hWnd);
        IntPtr FindWindow(string className, string windowName);
        IntPtr GetParent(IntPtr hWnd);
        IntPtr GetWindow(IntPtr hWnd, NativeInteropDefinitions.GetWindow_Cmd cmd);
        uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);
        /// <summary>Stops edge swipes from leaving a full-screen window.</summary>
        void DisableEdgeGestureWhenFullScreen(IntPtr hWnd);
    }
}
