// Stand-in for Mixpanel.MixpanelClient of the Mixpanel analytics client: TrackAsync records the
// event with its properties in MixpanelClient.Tracked (this process only) and sends nothing.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mixpanel
{
    public class MixpanelClient
    {
        public static readonly List<KeyValuePair<string, object>> Tracked = new List<KeyValuePair<string, object>>();

        public MixpanelClient(string token, MixpanelConfig config = null, object superProperties = null)
        {
        }

        public Task<bool> TrackAsync(string @event, object properties)
        {
            lock (Tracked)
            {
                Tracked.Add(new KeyValuePair<string, object>(@event, properties));
            }
            return Task.FromResult(true);
        }
    }
}
