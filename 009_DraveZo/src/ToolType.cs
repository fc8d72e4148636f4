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
        Pen,
        Highlighter,
        CreativePen,
        Custom,
        Erase,
        Select,
        Stamp
    }
}
