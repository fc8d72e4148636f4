using SBSDKProxyCommon;

namespace SBSDKUtilities
{
    public partial class SBSDKHelper
    {
        /// <summary>
        /// Makes the proxy client; the board's tool changes arrive through it from now on.
        /// </summary>
        private void InitializeSBSDKProxyClient()
        {
            proxyClient = new SBSDKProxyClient();
            proxyClient.OnXMLToolChange += SbsdkEvents_OnXMLToolChange;
        }
    }
}
