using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// Screen geometry for a point given in WPF units.
    /// </summary>
    public interface IMonitor
    {
        Rect GetMonitorRectEx(Point point);
        Rect GetMonitorRectPixelsEx(Point point);
    }
}
