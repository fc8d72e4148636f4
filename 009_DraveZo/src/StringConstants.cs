namespace DraveZo
{
    /// <summary>
    /// User-interface text.
    /// </summary>
    public static class StringConstants
    {
        public const string STR_SMART_INK = "Ink";
        public const string STR_CANCEL = "Cancel";

        // Overlay menu
        public const string STR_CAPTURE_INK = "Capture";
        public const string STR_CLEARALLINK = "Clear ink";
        public const string STR_DISABLEINK = "Turn off ink";

        // Stroke context menu
        public const string STR_COPY = "Copy";
        public const string STR_CUT = "Cut";
        public const string STR_DELETE = "Delete";
        public const string STR_CONVERT_TO_TEXT = "Insert as text";
        public const string STR_SELECTALL = "Select all";
        public const string STR_DESELECTALL = "Deselect all";
        public const string STR_CONTEXT_SELECTMULTIPLE = "Select multiple";

        // Bubbles
        public const string STR_MARQUEE_PROMPT = "Draw a box around the ink to select it.";
        public const string STR_INSERT_PROMPT = "Touch here to insert the text:";

        // Turn-off dialogs
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON1_TEXT = "This window";
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON1_LABEL = "Turn off ink for this window until it closes.";
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON2_TEXT = "This application";
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON2_LABEL = "Always turn off ink for this application.";
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON2_LABEL_CORP = "Turn off ink for this application.";
        public const string STR_TURNOFFINK_CONFIRMBOX_MESSAGE1 = "Ink will be turned off for this application.";
        public const string STR_TURNOFFINK_CONFIRMBOX_MESSAGE2 = "You can turn it on again in the ink settings.";
        public const string STR_TURNOFFINK_CONFIRMBOX_BUTTON_TEXT = "Turn off";
    }
}
