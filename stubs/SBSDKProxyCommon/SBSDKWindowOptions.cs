// Stand-in for SBSDKWindowOptions of the maker's SBSDKProxyCommon library: how an attached window takes
// board input.
using System;

namespace SBSDKProxyCommon
{
    [Flags]
    public enum SBSDKWindowOptions
    {
        SBSDK_MAIN_WINDOW = 1,
        SBSDK_PASS_TOUCH_MSGS = 2,
        FLGSBSDK_PROXY_REPORT_CLICK = 4,
        FLGSBSDK_PROXY_PROCESS_TOOLCHANGE = 8,
    }
}
