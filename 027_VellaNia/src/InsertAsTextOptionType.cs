namespace VellaNia
{
    /// <summary>
    /// How insert-as-text was asked for.
    /// </summary>
    public enum InsertAsTextOptionType
    {
        Button,
        ContextMenu,
        UserTapOnInsertAsText
    }
}
