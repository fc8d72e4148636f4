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
        public string Mode { get; set; }
    }
}
