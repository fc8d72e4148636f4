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
        TotalOverlayCount
    }
}
