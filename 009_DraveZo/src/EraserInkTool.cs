namespace DraveZo
{
    /// <summary>
    /// Erases ink under a circle of EraserSize pixels. In "eraser" mode a board contact's own size
    /// replaces it.
    /// </summary>
    public class EraserInkTool : InkTool
    {
        public const int DefaultEraserSize = 60;

        public EraserInkTool()
            : this(DefaultEraserSize)
        {
        }

        public EraserInkTool(int eraserSize)
        {
            ToolType = ToolType.Erase;
            EraserSize = eraserSize;
            Mode = "eraser";
        }

        public int EraserSize { get; set; }

        /// <summary>The board's eraser set the tool, not a program.</summary>
        public bool IsPhysicalEraser()
        {
            return CreationXML != null &&
                !string.Equals(ToolManagerHelper.GetToolMetaDataSource(CreationXML), "software", System.StringComparison.OrdinalIgnoreCase);
        }

        public override string ToXML()
        {
            return CreationXML ?? string.Format(System.Globalization.CultureInfo.InvariantCulture, "<erase size=\"{0}\" />", EraserSize);
        }
    }
}
