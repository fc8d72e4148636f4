using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// An element that takes board contacts itself; points are in its own coordinates.
    /// </summary>
    public interface IContactHandler
    {
        void OnContactDown(int contactId, Point pt, Size size);
        void OnContactMove(int contactId, Point pt, Size size);
        void OnContactUp(int contactId, Point pt, Size size);
        void OnRightClick(int contactId, Point pt);

        /// <summary>
        /// Dragging the element drags its window.
        /// </summary>
        bool EnableWindowDrag { get; }

        /// <summary>
        /// A drag on the element activates its window.
        /// </summary>
        bool ActivateWindowOnDrag { get; }
    }
}
