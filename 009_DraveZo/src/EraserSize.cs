namespace DraveZo
{
    /// <summary>
    /// Eraser sizes offered by the toolbar; each value is the eraser diameter in pixels that
    /// EraserInkTool takes (Medium is its default).
    /// </summary>
    public enum EraserSize
    {
        Small = EraserInkTool.DefaultEraserSize / 2,
        Medium = EraserInkTool.DefaultEraserSize,
        Large = EraserInkTool.DefaultEraserSize * 2
    }
}
