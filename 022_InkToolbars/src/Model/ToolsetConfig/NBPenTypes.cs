namespace InkToolbars.Model.ToolsetConfig
{
  // Because a saved preference JSON file will store these enums by index value,
  // these must never be re-ordered.  New entries must be added at the end, thus 
  // appending index values.
  public enum NBPenTypes { Pen, Calligraphic, Creative, Magic, Highlighter, TextPen,
    /// <summary>
    /// Add new pen types after Shape only.
    /// </summary>
    Crayon, Paintbrush, Shape };
}
