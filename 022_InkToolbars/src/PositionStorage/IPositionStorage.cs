using System.Windows;

namespace InkToolbars.PositionStorage
{
    /// <summary>
    /// Saved toolbar positions per display and toolbar type, as fractions (0..1) of the display.
    /// </summary>
    public interface IPositionStorage
    {
        /// <summary>Null when nothing is stored for this display and type.</summary>
        Point? GetPosition(string displayId, ToolbarType tt);
        void StorePosition(string displayId, ToolbarType tt, Point position);
        void ResetAllPositions();
    }
}
