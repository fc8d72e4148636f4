using System.Windows;
using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Board input of one toolbar window as its panels see it: every contact down, move and up,
    /// and a way to feed mouse input into the same listeners.
    /// </summary>
    public abstract class ToolbarConsumer
    {
        public abstract event MonitorTouchEventHandler MonitorContactDown;
        public abstract event MonitorTouchEventHandler MonitorContactMove;
        public abstract event MonitorTouchEventHandler MonitorContactUp;

        public abstract void InsertMonitorDownEvent(Window w, int contactId, Point pt, Size size);
        public abstract void InsertMonitorMoveEvent(Window w, int contactId, Point pt, Size size);
        public abstract void InsertMonitorUpEvent(Window w, int contactId, Point pt, Size size);
    }
}
