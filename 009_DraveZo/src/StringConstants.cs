namespace DraveZo
{
    /// <summary>
    /// User-interface text.
    /// </summary>
    public static class StringConstants
    {
        public const string STR_SMART_INK = "Ink";
        public const string STR_CANCEL = "Cancel";
        public const string STR_OK = "OK";

        // Office add-ins: reduced functionality notices and slide names
        public const string STR_OFFICE_RF_ACTIVATION = "Ink is limited because this Office program is not activated.";
        public const string STR_OFFICE_RF_READONLY = "Ink is limited because this document is read-only.";
        public const string STR_OFFICE_RF_FINAL = "Ink is limited because this document is marked as final.";
        public const string STR_OFFICE_PRES_RF = "Ink is limited while this presentation is shown.";
        public const string STR_OFFICE_RF_NOMSINK = "Ink is limited because Office ink tools are not available.";
        public const string STR_OFFICE_RF_OTHER = "Ink is limited in this document.";
        public const string STR_PPT_SLIDE_NO_TEXT = "Slide {0}";
        public const string STR_PPT_SLIDE_TEXT = "Slide {0}: {1}";

        // Document viewer
        public const string STR_SIDV = "Ink Document Viewer";
        public const string STR_VIEWER_TITLE_UNTITLED_DOCUMENT = "Untitled";
        public const string STR_VIEWER_ERROR = "Document Viewer";
        public const string STR_VIEWER_ERROR_1 = "The document could not be found.";
        public const string STR_VIEWER_ERROR_2 = "The document could not be opened.";
        public const string STR_VIEWER_ERROR_3 = "The document could not be saved.";

        // Overlay menu
        public const string STR_CAPTURE_INK = "Capture";
        public const string STR_CAPTURE_TITLE = "Screen Capture";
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
