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
        int GetWindowLong(IntPtr hWnd, int index);
        int SetWindowLong(IntPtr hWnd, int index, int value);
        bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, NativeInteropDefinitions.SetWindowPosFlags flags);
        bool ClientToScreen(IntPtr hWnd, ref System.Drawing.Point point);
    }
}
