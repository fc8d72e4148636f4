using DraveZo;
using SMARTInkWindowTracker;

namespace InkToolbars
{
    /// <summary>How the toolbar shows a tool for the tool set of the window in front.</summary>
    public static class InkToolExtensions
    {
        /// <summary>
        /// The tool as the current tool display shows it for that tool set: every tool set shows a
        /// tool as it is.
        /// </summary>
        public static InkTool GetEffectiveToolForToolSet(this InkTool tool, WindowEvaluationClass toolSet)
        {
            return tool;
        }
    }
}
