namespace VellaNia
{
    /// <summary>
    /// The part of a selection's adorner a contact hit or a click came from. StrokeControl raises
    /// Convert and SelectMultiple; the adorner and the ink layer name the same buttons InsertText,
    /// InsertAsText and MarqueeSelect.
    /// </summary>
    public enum StrokeControlButtonType
    {
        None,
        Delete,
        Cut,
        Convert,
        InsertText = Convert,
        InsertAsText = Convert,
        SelectMultiple,
        MarqueeSelect = SelectMultiple,
        ContextMenu,
        Drag,
        RecognitionResultStaticArea,
        RecognitionResultDynamicArea
    }
}
