// Stand-in for SCALE of the maker's SBSDKProxyCommon library: a display's scale factors.
namespace SBSDKProxyCommon
{
    public struct SCALE
    {
        public double scaleX;
        public double scaleY;
    }
}
