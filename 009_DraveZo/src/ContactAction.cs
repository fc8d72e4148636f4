namespace DraveZo
{
    /// <summary>What a contact on a board-aware control has turned into so far.</summary>
    public enum ContactAction
    {
        None,
        undefined = None,
        Swipe,
        TrackMove,
        dragging,
        scrolling
    }
}
