// Stand-in for Mixpanel.MixpanelConfig of the Mixpanel analytics client: the global settings.
namespace Mixpanel
{
    public class MixpanelConfig
    {
        public static MixpanelConfig Global { get; } = new MixpanelConfig();

        public MixpanelIpAddressHandling IpAddressHandling { get; set; }
    }
}
