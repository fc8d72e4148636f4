// Stand-in for TouchInputType of the maker's SBSDKProxyCommon library: the input a tool is set for.
namespace SBSDKProxyCommon
{
    public enum TouchInputType
    {
        ALL,
        FINGER,
        PEN,
    }
}
