// Stand-in for Mixpanel.MixpanelIpAddressHandling of the Mixpanel analytics client: how the
// service derives a user's location.
namespace Mixpanel
{
    public enum MixpanelIpAddressHandling
    {
        UseRequestIp
    }
}
