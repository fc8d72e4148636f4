// Stand-in for UTAPI.UsageTrackingService of the usage tracking service's client: keeps the
// session and the opt-in state in this process and sends nothing.
namespace UTAPI
{
    public static class UsageTrackingService
    {
        public static UsageTrackingConfig Config { get; private set; }
        public static SessionStart Session { get; private set; }
        public static bool IsOn { get; private set; }

        public static void initializeUsageTracking(UsageTrackingConfig config, SessionStart session)
        {
            Config = config;
            Session = session;
        }

        public static void turnOn()
        {
            IsOn = true;
        }

        public static void turnOff()
        {
            IsOn = false;
        }

        public static void shutdown()
        {
            Config = null;
            Session = null;
        }
    }
}
