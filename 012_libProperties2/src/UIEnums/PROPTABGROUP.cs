namespace libProperties2.UIEnums
{
    /// <summary>
    /// The first five values match the first five caption ids, eGraphSettings through
    /// eObjectAnimation. The graphs group, however, is 5 here rather than 0.
    /// </summary>
    public enum PROPTABGROUP
    {
        PROPTAB_ITEM_DEFAULT = 0,
        PROPTAB_ITEM_FILL_EFFECTS = 1,
        PROPTAB_ITEM_LINE_STYLE = 2,
        PROPTAB_ITEM_TEXT_STYLE = 3,
        PROPTAB_ITEM_ANIMATION = 4,
        PROPTAB_ITEM_GRAPHS = 5,
    }
}
