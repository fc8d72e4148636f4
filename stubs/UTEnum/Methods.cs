// Stand-in for UTEnum.Methods of the usage tracking service: how or where it happened.
namespace UTEnum
{
    public enum Methods
    {
        NullOverlay,
        CLOCK_TICK,
        COUNT,
        M_YOUTUBE,
        Overlay_CreateStats
    }
}
