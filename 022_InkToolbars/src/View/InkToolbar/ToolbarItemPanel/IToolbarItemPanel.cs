using System.Windows;
using DraveZo;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>A tray panel shown above the wheel for one wheel item.</summary>
    public interface IToolbarItemPanel
    {
        Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size);
        bool ShouldLeftAlignArrow();
        void WheelToggle();
        void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size);
    }

    /// <summary>A panel that shows the pens of a tool set and follows the current tool.</summary>
    public interface IToolSetDisplayPanel
    {
        InkTool CurrentTool { set; }
    }
}
