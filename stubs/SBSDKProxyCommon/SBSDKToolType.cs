// Stand-in for SBSDKToolType of the maker's SBSDKProxyCommon library: the tool set on the board.
namespace SBSDKProxyCommon
{
    public enum SBSDKToolType
    {
        SELECTION,
        PEN,
        ERASER,
    }
}
