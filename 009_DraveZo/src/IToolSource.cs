using DraveZo.BrushPattern;

namespace DraveZo
{
    /// <summary>
    /// Gives the tool (and the brush patterns for crayons and paintbrushes) of each pointer.
    /// </summary>
    public interface IToolSource
    {
        InkTool GetToolForPointerId(int pointerId);
        BrushPatternMap GetPatternMap(int pointerId);
    }
}
