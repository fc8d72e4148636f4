/*
 * Holds the English interface text as compile-time constants, grouped by the screen or menu each
 * block belongs to. Because they are const, each value is copied into every assembly that reads it
 * when that assembly is compiled, so a changed value reaches another assembly only after that
 * assembly is rebuilt. Only the two slide names hold placeholders; no other entry has braces.
 */
namespace DraveZo
{
    /// <summary>
    /// User-interface text.
    /// </summary>
    public static class StringConstants
    {
        /// <summary>
        /// The short program name. Several notices and the viewer's title spell the same word in
        /// their own text rather than referring to this constant, so a rename must edit them as
        /// well.
        /// </summary>
        public const string STR_SMART_INK = "Ink";
        public const string STR_CANCEL = "Cancel";
        public const string STR_OK = "OK";

        // Office add-ins: reduced functionality notices and slide names
        public const string STR_OFFICE_RF_ACTIVATION = "Ink is limited because this Office program is not activated.";
        public const string STR_OFFICE_RF_READONLY = "Ink is limited because this document is read-only.";
        public const string STR_OFFICE_RF_FINAL = "Ink is limited because this document is marked as final.";
        public const string STR_OFFICE_PRES_RF = "Ink is limited while this presentation is shown.";
        public const string STR_OFFICE_RF_NOMSINK = "Ink is limited because Office ink tools are not available.";
        /// <summary>
        /// This is the catch-all notice. The other RF texts each name one reason ink is limited,
        /// and this one names none, for cases the others do not cover.
        /// </summary>
        public const string STR_OFFICE_RF_OTHER = "Ink is limited in this document.";
        /// <summary>
        /// Composite format string for string.Format: {0} takes the slide number, so 3 gives "Slide
        /// 3".
        /// </summary>
        public const string STR_PPT_SLIDE_NO_TEXT = "Slide {0}";
        /// <summary>
        /// {0} is the slide number and {1} the slide's text, so 3 and "Agenda" give "Slide 3:
        /// Agenda". A literal brace added to either slide name must be doubled, or string.Format
        /// throws FormatException.
        /// </summary>
        public const string STR_PPT_SLIDE_TEXT = "Slide {0}: {1}";

        // Document viewer
        public const string STR_SIDV = "Ink Document Viewer";
        public const string STR_VIEWER_TITLE_UNTITLED_DOCUMENT = "Untitled";
        /// <summary>
        /// Holds only the viewer's name, with no message of its own. The three numbered texts below
        /// each carry one failure: finding, opening or saving the document.
        /// </summary>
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
        /// <summary>
        /// Offers the same choice as BUTTON2_LABEL with "Always" left out, so only the promise of a
        /// lasting turn-off differs between the two labels.
        /// </summary>
        public const string STR_TURNOFFINK_DIALOGBOX_BUTTON2_LABEL_CORP = "Turn off ink for this application.";
        public const string STR_TURNOFFINK_CONFIRMBOX_MESSAGE1 = "Ink will be turned off for this application.";
        public const string STR_TURNOFFINK_CONFIRMBOX_MESSAGE2 = "You can turn it on again in the ink settings.";
        public const string STR_TURNOFFINK_CONFIRMBOX_BUTTON_TEXT = "Turn off";

        // Pen toolbar (022)
        public const string STR_PEN = "Pen";
        public const string STR_CALLIGRAPHIC_PEN = "Calligraphic pen";
        public const string STR_CREATIVE_PEN = "Creative pen";
        public const string STR_MAGIC_PEN = "Magic pen";
        public const string STR_HIGHLIGHTER = "Highlighter";
        public const string STR_TEXT_PEN = "Text pen";
        public const string STR_CRAYON = "Crayon";
        public const string STR_PAINT_BRUSH = "Paintbrush";
        public const string STR_SHAPE_PEN = "Shape recognition pen";
        /// <summary>
        /// A shorter wording of STR_SHAPE_PEN ("Shape pen" against "Shape recognition pen"); both
        /// name the same pen.
        /// </summary>
        public const string STR_SHORT_SHAPE_PEN = "Shape pen";
        public const string STR_ERASER = "Eraser";
        /// <summary>
        /// Reads the same as STR_CAPTURE_INK but is a separate constant, so the overlay menu and
        /// the pen toolbar can change their wording apart.
        /// </summary>
        public const string STR_CAPTURE = "Capture";
        public const string STR_TOOLBOX = "Toolbox";
        public const string STR_COLOR_SELECT = "Select a color";
        public const string STR_PEN_TYPE_STANDARD = "Standard";
        public const string STR_PEN_TYPE_NOTEBOOK = "Notebook";
        public const string STR_NOTEBOOK_PANEL_LABEL = "Pens";
        public const string STR_TOOLSET_DESKTOP = "Desktop";
        public const string STR_TOOLSET_OFFICE = "Office";
        public const string STR_OFFICE_TOOLSET = "Use the pens of the Office program.";
        public const string STR_OFFICE_TOOLSET_BTN = "Show Office pens";
        public const string STR_NO_ACETATE_MESSAGE = "Ink is turned off for this application.";
        public const string STR_NO_ACETATE_MORE_LINK = "More information";
        public const string STR_STANDARD_CREATIVEPENS = "Creative pens";
        public const string STR_MY_CREATIVEPENS = "My creative pens";
        public const string STR_STANDARD_STAMPS = "Stamps";
        public const string STR_MY_STAMPS = "My stamps";
        /// <summary>
        /// Has the same text as STR_STANDARD_STAMPS; the panel heading and the standard set are
        /// separate constants that happen to read alike.
        /// </summary>
        public const string STR_STAMP_PANEL = "Stamps";
        public const string STR_PROPERTIES_DONE = "Done";
        public const string STR_PROPERTIES_PANEL_THICKNESS = "Thickness";
        public const string STR_PROPERTIES_PANEL_STYLE = "Style";
        public const string STR_PROPERTIES_PANEL_START = "Start";
        public const string STR_PROPERTIES_PANEL_END = "End";
        public const string STR_PROPERTIES_PANEL_RECENT_COLORS = "Recent colors";
        public const string STR_FAVORITE_PEN_PANEL_LABEL = "Favorites";
        public const string STR_FAVORITE_PEN_PANEL_ADD_TITLE = "Add a favorite pen";
        public const string STR_FAVORITE_PEN_PANEL_EDIT_TITLE = "Edit favorite pen";
        public const string STR_FAVORITE_PEN_PANEL_ADD_BUTTON = "Add";
        public const string STR_FAVORITE_PEN_PANEL_SAVE_BUTTON = "Save";
        public const string STR_FAVORITE_PEN_PANEL_EDIT = "Edit";
        public const string STR_FAVORITE_PEN_PANEL_CUSTOMIZE_PEN = "Customize pen";
        public const string STR_FAVORITE_STAMP_PANEL_ADD_TITLE = "Add a favorite stamp";
        public const string STR_FAVORITE_SMARTTOOL_PANEL_ADD_TITLE = "Add a favorite tool";
        /// <summary>
        /// Reads the same as STR_PEN but is kept apart, so the favourite panel's Pen, Stamp and
        /// Tool choices can be reworded as a set.
        /// </summary>
        public const string STR_FAVORITE_PANEL_PEN_SELECTION = "Pen";
        public const string STR_FAVORITE_PANEL_STAMP_SELECTION = "Stamp";
        public const string STR_FAVORITE_PANEL_TOOL_SELECTION = "Tool";
        public const string STR_ATTRIBUTION_PANEL_LABEL = "Names";
        public const string STR_ATTRIBUTION_PANEL_PLACEHOLDER = "Write a name";
        public const string STR_ATTRIBUTION_PANEL_EMPTY_HELP = "Add a name to tag the ink you write with it.";
        public const string STR_CLOSE_DLG_CONFIRM = "Close the pen toolbar?";
        public const string STR_CLOSE_DLG_REOPEN = "You can open it again from the ink settings.";
        public const string STR_CLOSE_DLG_CLOSE_BTN = "Close";
        public const string STR_CLOSE_FINGER_DLG_CONFIRM = "Close the touch toolbar?";
        /// <summary>
        /// The touch toolbar's close dialog mirrors the pen toolbar's dialog above. It says the
        /// toolbar comes back on the next touch, where the pen one points to the ink settings.
        /// </summary>
        public const string STR_CLOSE_FINGER_DLG_REOPEN = "It opens again the next time you touch the board.";
        public const string STR_SETTINGS_FINGER_INK_TITLE = "Touch toolbar";
        public const string STR_RUN_INK_AGAIN_TEXT = "Open ink the next time the computer starts";
        public const string STR_BOARD_UNCONNECTED_MESSAGE = "No board is connected.";
        public const string STR_NO_FINGER_TEXT = "This board does not support touch ink.";
        /// <summary>
        /// STR_NO_FINGER_TEXT covers a connected board without touch ink, and this one covers the
        /// case with no board at all.
        /// </summary>
        public const string STR_NO_FINGER_TEXT_NOBOARD = "Connect a board to use touch ink.";
        public const string STR_SPLASH_TITLE = "Welcome to the pen toolbar";
        public const string STR_SPLASH_SUBTITLE_TRAY = "Pick up a pen to show its toolbar.";
        /// <summary>
        /// An alternative to the tray subtitle above; the two differ only in where a pen is picked
        /// from, the tray or the toolbar.
        /// </summary>
        public const string STR_SPLASH_SUBTITLE_NO_TRAY = "Touch the toolbar to pick a pen.";
        public const string STR_SPLASH_TIP1_LABEL = "Pick a pen";
        public const string STR_SPLASH_TIP2_LABEL = "Change the color";
        public const string STR_SPLASH_TIP3_LABEL = "Erase";
        public const string STR_SPLASH_TIP4_LABEL = "Move the toolbar";
        public const string STR_SPLASH_SHOW_AGAIN_TIP = "Show this again";
        public const string STR_SPLASH_LEARN_MORE = "Learn more";
        /// <summary>
        /// Has the same text as STR_PROPERTIES_DONE but is a separate constant, so the splash and
        /// the properties panel can change their button wording apart.
        /// </summary>
        public const string STR_SPLASH_DONE = "Done";
        public const string STR_TIP_TIPS = "Tips";
        public const string STR_TIP_INSTR1 = "Write here.";
        public const string STR_TIP_INSTR2 = "Touch where the text goes.";
    }
}
