// Stand-in for UTAPI.UsageTrackingConfig of the usage tracking service's client: the product's
// name and the version of the running program.
using System.Reflection;

namespace UTAPI
{
    public class UsageTrackingConfig
    {
        public string productName;
        public string productVersion;

        public static UsageTrackingConfig getUTConfig(string productName)
        {
            Assembly entry = Assembly.GetEntryAssembly();
            return new UsageTrackingConfig { productName = productName, productVersion = entry == null ? "" : entry.GetName().Version.ToString() };
        }
    }
}
