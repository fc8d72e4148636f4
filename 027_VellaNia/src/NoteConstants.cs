namespace VellaNia
{
    /// <summary>
    /// Note window sizes in WPF units; the half values are half of the minimum width and height
    /// (370/2 = 185, 260/2 = 130).
    /// </summary>
    public class NoteConstants
    {
        public const double NoteMinimumHeight = 260.0;
        public const double NoteMinimumWidth = 370.0;
        public const double NoteHalfWidth = 185.0;
        public const double NoteHalfHeight = 130.0;
        public const double NoteDefaultHeight = 300.0;
        public const double NoteDefaultWidth = 370.0;
        public const double NoteWindowPadding = 5;
        public const double TitleBarHeight = 28.0;
        public const double TaskBarHeight = 12.0;
        public const double CloseBtnMargin = 12.0;
        public const double ToolBarTitleWidth = 120.0;
        public const double MinWindowMove = 70.0;
        public const double NoteBottomEdgeThreshold = 65.0; //the distance from a drag target and the bottom edge of the screen
        public const double NoteTopEdgeThreshold = 20.0;
        public const double NoteEdgeThreshold = 20.0;
    }
}
