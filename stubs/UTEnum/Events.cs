// Stand-in for UTEnum.Events of the usage tracking service: what happened.
namespace UTEnum
{
    public enum Events
    {
        ConfigChange,
        CONVERT_ANNOTATION_TO_TEXT,
        COPY_ANNOTATIONS,
        DELETE_ANNOTATIONS,
        MOVE_ANNOTATIONS,
        Overlay,
        PEN_ANNOTATION_FREQUENCY,
        PEN_ANNOTATION_PER_TOOL,
        PEN_SESSION_USER_COUNT,
        EDOCLIB_Document_Open,
        EVT_INK_TOOLBAR,
        EVENT_INK_PENCHANGED,
        EVENT_INK_PENHIGHLIGHTER,
        EVENT_INK_ERASERCHANGE,
        EVENT_INKTOOLBAR_SELECTTOOL,
        BLACKLIST,
        FAVORITES,
        FAVOURITE_BUTTON_CLICK,
        INTERACTION__INK_TOOLBAR_FOOTER,
        TOOLSET_SELECT_TOOL,
        TextInput,
        WB_CAPTURE,
        idlecp_menu
    }
}
