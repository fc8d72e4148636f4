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
        /// <summary>The driver's pen (a polyline) and a PolylineInkTool pen are one value.</summary>
        Pen = stpePen,
        Highlighter = SB3_8 + 1,
        CreativePen,
        /// <summary>A pen drawn with a pattern (CustomInkTool) is one value with CreativePen.</summary>
        Custom = CreativePen,
        Erase,
        Select,
        Stamp,
        /// <summary>A pen taken from the tray starts with its tray tool.</summary>
        ToolStart,
        /// <summary>A tool given only as tool change XML.</summary>
        ToolXml,
        /// <summary>A command entry of a tool set (no drawing tool).</summary>
        Spotlight
    }
}
