namespace DraveZo
{
    /// <summary>Which pen property a pen-panel control changed.</summary>
    public enum PropertyType
    {
        PropPenType,
        PropWidth,
        PropLineStyle,
        PropLineStart,
        PropLineEnd,
        PropOpacity
    }
}
