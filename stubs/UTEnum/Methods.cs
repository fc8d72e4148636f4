// Stand-in for UTEnum.Methods of the usage tracking service: how or where it happened.
namespace UTEnum
{
    public enum Methods
    {
        NullOverlay,
        CLOCK_TICK,
        COUNT,
        M_YOUTUBE,
        Overlay_CreateStats,
        RI_DOCVIEWEROPEN_AUTO,
        METHOD_INK,
        METHOD_MODE_KEY,
        ADD_EDIT_COMPLETE,
        ButtonClick,
        CLICK,
        click,
        MOUSE,
        OPENHELPFILE,
        TOOLSET_SELECT_TOOL
    }
}
