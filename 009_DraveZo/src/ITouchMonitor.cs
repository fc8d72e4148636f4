using System;
using System.Windows;
using DraveZo.Tracker;

namespace DraveZo
{
    /// <summary>
    /// Reports pointer downs anywhere on the screen: (pointer id, contact id, window under the
    /// pointer, screen point, toolbar windows).
    /// </summary>
    public interface ITouchMonitor
    {
        void AddPointerDownListener(Action<int, int, IntPtr, Point, ToolbarWindowInfo> listener);
        void RemovePointerdownListener(Action<int, int, IntPtr, Point, ToolbarWindowInfo> listener);
    }
}
