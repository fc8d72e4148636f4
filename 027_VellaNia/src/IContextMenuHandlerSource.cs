using System.Runtime.Versioning;
using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// Supplies where the context menu is placed and what its commands do.
    /// </summary>
    public interface IContextMenuHandlerSource
    {
        /// <summary>
        /// The out value reports whether the parent window is topmost.
        /// </summary>
        Point GetTopLeftPosition(Rect btnPosition, Size contextMenuSize, out bool bIsParentTopmost);

        bool CanExecuteCommand(string commandId);

        void ExecuteCommand(string commandId);

        bool IsCommandVisible(string commandId);
    }
}
