namespace DraveZo
{
    /// <summary>
    /// Kind of pen a tool draws with; usage tracking counts strokes per kind.
    /// </summary>
    public enum PenTypes
    {
        Pen,
        Calligraphic,
        Creative,
        Magic,
        Highlighter,
        TextPen,
        Crayon,
        Paintbrush,
        ShapeRecognition,
        Brush1,
        Paintbrush1,
        // Names the pen toolbar also compares a tool's pen type with.
        Undefined,
        HIGHLIGHTER_PEN,
        ADVANCED_DRY_ERASER,
        Rectangle
    }
}
