using System;
using System.Runtime.InteropServices;
using System.Windows;
using DraveZo;
using DraveZo.Tracker;
using RalsaTra;

namespace InkToolbars.Tracker
{
    /// <summary>
    /// Reports which top-level window a pointer went down on: every down through OnAnyWindowTouched,
    /// and a down on another window than the last one through OnTouchWindowChanged. Mouse downs come
    /// from the global mouse hook; board downs are reported by the host through
    /// HIDOrMouseContactDown.
    /// </summary>
    public class PointerDownWindowTracker
    {
        private const int MousePointerId = -5;
        private const uint GA_ROOT = 2;

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(POINT pt);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int X; public int Y; }

        private readonly ToolbarWindowInfo _toolbarInfo;
        private IntPtr _lastWindow = IntPtr.Zero;

        public event TouchWindowChanged OnTouchWindowChanged;
        public event AnyWindowTouched OnAnyWindowTouched;

        public PointerDownWindowTracker(IOverlayHelper helper, ToolbarWindowInfo toolbarInfo)
        {
            _toolbarInfo = toolbarInfo;
            MouseHook.GlobalMouseDown += MouseHook_GlobalMouseDown;
        }

        private void MouseHook_GlobalMouseDown(object sender, GlobalMouseEventArgs e)
        {
            Point pt = e.MousePoint;
            IntPtr hWnd = WindowFromPoint(new POINT { X = (int)pt.X, Y = (int)pt.Y });
            HIDOrMouseContactDown(-1, MousePointerId, hWnd, pt);
        }

        /// <summary>A pointer went down on hWnd (any window of it) at the screen point pt.</summary>
        public void HIDOrMouseContactDown(int boardId, int pointerId, IntPtr hWnd, Point pt)
        {
            IntPtr topLevel = hWnd == IntPtr.Zero ? IntPtr.Zero : GetAncestor(hWnd, GA_ROOT);
            if (topLevel == IntPtr.Zero)
            {
                topLevel = hWnd;
            }

            if (OnAnyWindowTouched != null)
            {
                OnAnyWindowTouched(boardId, pointerId, topLevel, pt, _toolbarInfo);
            }

            // Touches on the toolbars themselves do not move the focus window.
            if (topLevel != _lastWindow && !_toolbarInfo.IsWindowToolbarWindow(topLevel))
            {
                _lastWindow = topLevel;
                if (OnTouchWindowChanged != null)
                {
                    OnTouchWindowChanged(boardId, pointerId, topLevel, pt);
                }
            }
        }
    }
}
