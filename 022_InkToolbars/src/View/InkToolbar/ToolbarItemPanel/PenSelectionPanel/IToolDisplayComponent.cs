using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>A button that marks itself when it matches the current tool.</summary>
    public interface IToolDisplayComponent
    {
        void SetCurrentTool(InkTool tool);
    }
}
