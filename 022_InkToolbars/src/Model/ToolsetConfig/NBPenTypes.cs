namespace InkToolbars.Model.ToolsetConfig
{
  // Because a saved preference JSON file will store these enums by index value,
  // these must never be re-ordered.  New entries must be added at the end, thus 
  // appending index values.
  public enum NBPenTypes { Plain, Calligraphic, Creative, Magic, Highlighter, Text,
    /// <summary>
    /// Add new pen types after ShapeRecognition only.
    /// </summary>
    Crayon, PaintBrush, ShapeRecognition };
}
