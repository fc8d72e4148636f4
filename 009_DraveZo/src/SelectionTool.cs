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

        /// <summary>The driver's name for the selection tool.</summary>
        public override string ToXML()
        {
            return CreationXML ?? "<no_tool />";
        }
    }
}
