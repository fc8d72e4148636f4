/*
 * Declares delegate signatures for tracker events about focus changes and touched or changed
 * windows, passing board, pointer, window handle, point and toolbar info.
 */
using DraleRix;
using DraveZo.Tracker;
using System;
using System.Windows;

namespace InkToolbars.Tracker
{
    public delegate void FocusChange(IntPtr focusWindow);
    public delegate void AnyWindowTouched(int boardId, int pointerID, IntPtr focusWindow, Point point, ToolbarWindowInfo tbInfo);
    public delegate void TouchWindowChanged(int boardId, int pointerId, IntPtr focusWindow, Point pt);
    public delegate void WindowChanged(int boardId, IntPtr focusWindow);
}
