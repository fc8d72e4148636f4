using System;
using System.Windows;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// State of a toolbar or panel as the idle manager and the wheel drive it. Docked is the
    /// controller's name for a toolbar that is not shown: one value with Hidden.
    /// </summary>
    public enum InteractionState { Hidden, Idle, Active, Extended, Stationary, Favorites, PanelHidden, Docked = Hidden }

    /// <summary>Edges of a display; several can be near at once.</summary>
    [Flags]
    public enum ScreenEdge { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8 }

    public delegate void TouchAndHoldEventHandler(object sender, TouchAndHoldEventArgs e);
    public delegate void PointerIDEventHandler(int pointerId);
    public delegate void InteractionStateChangedHandler(UIElement element, InteractionState newState);

    public class TouchAndHoldEventArgs : EventArgs
    {
        public TouchAndHoldEventArgs(int contactId, Point location)
        {
            ContactId = contactId;
            Location = location;
        }
        public int ContactId { get; private set; }
        public Point Location { get; private set; }
    }
}
