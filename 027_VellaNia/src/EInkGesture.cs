namespace VellaNia
{
    /// <summary>Editing gestures written over recognised text.</summary>
    public enum EInkGesture
    {
        EInkG_None,
        /// <summary>^ : insert text at its top.</summary>
        EInkG_CaretSymbol,
        /// <summary>A vertical line: insert a space.</summary>
        EInkG_InsertSpace,
        /// <summary>A horizontal line through text: delete it.</summary>
        EInkG_RemoveSymbol,
        /// <summary>A loop around text: replace it.</summary>
        EInkG_ReplaceSymbol
    }
}
