using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// A board contact seen on window w, in the window's coordinates, before it is routed to a
    /// control.
    /// </summary>
    public delegate void MonitorTouchEventHandler(Window w, int contactId, Point pt, Size size);
}
