namespace DraveZo
{
    /// <summary>
    /// Selects and moves ink instead of drawing.
    /// </summary>
    public class SelectionTool : InkTool
    {
        public SelectionTool()
        {
            ToolType = ToolType.Select;
        }
    }
}
