namespace DraleRix
{
    /// <summary>
    /// What BoardInfo.CheckBoardChangedStatus found different after a board status change.
    /// </summary>
    public enum BoardChangedStatus
    {
        NoChange = 0,
        BoardCountChanged,
        BoardOrientChanged,
        TouchRecognitionChanged,
        CalligraphicInkChanged,
        MultiTouchChanged,
    }
}
