namespace DraveZo
{
    /// <summary>
    /// Whether an overlay takes the mouse (Captured) or shows ink for it to draw (Visible).
    /// </summary>
    public enum MouseInteractionState
    {
        Captured,
        Visible
    }
}
