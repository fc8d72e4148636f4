namespace DraveZo
{
    /// <summary>
    /// Toolbar scale, smallest first; the values keep that order for DisplayUtils.CompareTo and
    /// are what the SizeOverride setting stores.
    /// </summary>
    public enum ToolbarSize
    {
        ExtraSmall = 0,
        Small = 1,
        Medium = 2,
        Large = 3,
        Regular = Medium,
        Normal = Medium,
        NORMAL = Medium,
        Tiny = ExtraSmall,
        /// <summary>Smaller than ExtraSmall.</summary>
        DoubleExtraSmall = -1
    }
}
