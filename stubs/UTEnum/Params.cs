// Stand-in for UTEnum.Params of the usage tracking service: names of the values an event carries.
namespace UTEnum
{
    public enum Params
    {
        ANNOTATION_COUNT,
        ANNOTATION_SELECT_COUNT,
        INPUT_MODE,
        NB_MINUTES_SINCE_LAST_MEASURE,
        OverlayMaximum,
        PEN_ANNOTATION_PER_TOOL_COUNT,
        PEN_ANNOTATION_PER_TOOL_TOOL_TYPE,
        PEN_ANNOTATION_SELECTION_COUNT,
        PEN_SESSION_USER_COUNT_ANNOTATION_COUNT,
        PEN_SESSION_USER_COUNT_APP_NAME,
        Time,
        TotalOverlayCount,
        HIJACKED_NAME,
        SMART_OVERRIDE,
        PARAM_ADDIN_INK_COLOR,
        PARAM_ADDIN_INK_WIDTH,
        PARAM_ADDIN_INK_ERASER_SIZE,
        PARAM_ADDIN_INK_PB_TYPE,
        PARAM_APPLICATION,
        PARAM_INK_TOOLBAR_NAME,
        ADD_MODIFY,
        ButtonName,
        FAVOURITE_FAVOURITES_OBJECT_CLICK_TYPE,
        TARGET,
        TOOLSET_TOOL_NAME,
        TYPE
    }
}
