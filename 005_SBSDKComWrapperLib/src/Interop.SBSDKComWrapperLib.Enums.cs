namespace SBSDKComWrapperLib
{
    // Enums of the board driver's type library. The sources hold no numbers for them, so each
    // member takes the next value in order; only the members this code names are declared.

    public enum _SBCSDK_TOOL_TYPE
    {
    }

    public enum _SBCSDK_MOUSE_EVENT_FLAG
    {
        SBSDK_MOUSE_EVENT_FLAG_NONE = 0,
    }

    public enum _SBCSDK_BOARD_STATUS
    {
        SBCSDK_BOARD_STATUS_DETACHED = 0,
        SBCSDK_BOARD_STATUS_ATTACHED = 1,
    }

    public enum _SBCSDK_PEN_TRAY_TOOL
    {
        SBCSDK_PEN_TRAY_TOOL_NONE = 0,
    }

    public enum _SBCSDK_MOUSE_STATE
    {
    }

    public enum _SBCSDK_CONTACT_STATE
    {
        SBCSDK_CONTACT_STATE_DOWN = 0,
        SBCSDK_CONTACT_STATE_MOVE = 1,
        SBCSDK_CONTACT_STATE_UP = 2,
    }

    /// <summary>Flags: ALL holds every gesture, ZOOM_ROTATE only zoom and rotate.</summary>
    [System.Flags]
    public enum _SBCSDK_GESTURE_EVENT_FLAG
    {
        SBCSDK_GESTURE_EVENT_FLAG_NONE = 0,
        SBCSDK_GESTURE_ZOOM_ROTATE = 1,
        SBCSDK_GESTURE_SNAP = 2,
        SBCSDK_GESTURE_EVENT_FLAG_ALL = 3,
    }

    public enum _SBCSDK_CAPTURE_FLAG
    {
    }

    public enum _SBCSDK_BOARD_CAPABILITIES
    {
    }

    public enum _SBCSDK_GET_BOARD_DOUBLE_SETTING
    {
        SBCSDK_GET_BOARD_DOUBLE_SETTING_WIDTH_CM = 0,
    }

    public enum _SBCSDK_INT_HARDWARE_PARAMETER
    {
        SBCSDK_INT_HARDWARE_PARAMETER_TOUCH_RECOGNITION = 0,
        SBCSDK_INT_HARDWARE_PARAMETER_PEN_ID = 1,
        SBCSDK_INT_HARDWARE_PARAMETER_CALLIGRAPHIC_INK = 2,
        SBCSDK_INT_HARDWARE_PARAMETER_ATTRIBUTION = 3,
    }

    public enum _SBCSDK_APP_SETTING
    {
    }

    public enum _SBCSDK_VOLUME_DEVICE
    {
    }

    public enum _SBCSDK_MUTE_DEVICE
    {
    }

    public enum _SBCSDK_TOOL_CHANGE_TYPE
    {
        SBCSDK_TOOL_CHANGE_TYPE_ALL_BOARDS = 1,
    }

    public enum _SBCSDK_BUBBLE_NOTIFICATION_TYPE
    {
    }
}
