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
        PEN_SESSION_USER_COUNT
    }
}
