namespace DraveZo
{
    /// <summary>
    /// Kind of tool a board or a tool change XML selects. InkTool.FromXML maps the tool element
    /// to one of these.
    /// </summary>
    public enum ToolType
    {
        stpeUnknown = 0,
        stpePen,
        Rewards,
        SB3_8,
        /// <summary>
        /// The driver's pen (a polyline) and a PolylineInkTool pen are one value; ToolXml, a pen
        /// given by tool change XML, is that value too.
        /// </summary>
        Pen = stpePen,
        ToolXml = stpePen,
        Highlighter = SB3_8 + 1,
        CreativePen,
        /// <summary>A pen drawn with a pattern (CustomInkTool) is one value with CreativePen.</summary>
        Custom = CreativePen,
        Erase,
        /// <summary>A pen put back into its tray (pen tray events) and the eraser are one value.</summary>
        ToolStart = Erase,
        Select,
        Stamp,
        /// <summary>A command entry of a tool set (no drawing tool).</summary>
        Spotlight
    }
}
