using System.Windows;
using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// A window that moves itself when dragged or flicked through a SimpleDragBoardAwareConsumer.
    /// </summary>
    public interface IDraggableWindow
    {
        /// <summary>Scales the drag threshold; a positive finite value.</summary>
        double GetDragThresholdModifier();
        void DragStart(IContactHandler src, Point ptWindow);
        /// <summary>Returns true when the window moved for this point.</summary>
        bool DragContinue(IContactHandler ich, Point ptWindow);
        void DragEnd(IContactHandler ich, Point ptWindow);
        void StartFlick(double speed, Vector direction);
        void CancelFlick();
        Window Window { get; }
    }
}
