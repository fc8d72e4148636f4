/*
 * Index of a window's extended style, and its no-activate style bit.
 */
namespace DraveZo
{
    public static class EnumConstants
    {
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_NOACTIVATE = 0x08000000;
    }
}
