namespace DraveZo
{
    /// <summary>
    /// The pen widths the toolbar draws a pen shape for, thinnest first (1, 2, 3, 6, 10, 15, 21
    /// and 28 pixels).
    /// </summary>
    public enum PenSize
    {
        Thinnest,
        Thin,
        Medium,
        Large,
        Huge,
        Colossal,
        Gigantic,
        Maximum
    }
}
