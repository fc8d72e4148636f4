namespace DraveZo.SBSDK
{
    /// <summary>
    /// Whether a board is attached and whether it is in HID-only mode (its contacts then come as
    /// HID input, not through the board driver).
    /// </summary>
    public interface IBoardModeInfo
    {
        bool IsBoardAttached(int boardNum);
        bool IsHIDModeOnly(int boardNum);
    }
}
