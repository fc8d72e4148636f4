/*
 * Keeps toolbar positions in a dictionary for the life of the object, so nothing survives a
 * restart.
 */
using System.Collections.Generic;
using System.Windows;

namespace InkToolbars.PositionStorage
{
    /// <summary>Positions kept for this run only (corporate installs do not remember them).</summary>
    public class PositionStorageInMemory : IPositionStorage
    {
        private readonly Dictionary<string, Point> _positions = new Dictionary<string, Point>();

        public Point? GetPosition(string displayId, ToolbarType tt)
        {
            Point pt;
            // The key joins the display id and the type name, e.g. "DISPLAY1|Red"; a missing key
            // gives null, not a default point.
            return _positions.TryGetValue(displayId + "|" + tt, out pt) ? pt : (Point?)null;
        }

        public void StorePosition(string displayId, ToolbarType tt, Point position)
        {
            _positions[displayId + "|" + tt] = position;
        }

        public void ResetAllPositions()
        {
            _positions.Clear();
        }
    }
}
