// Stand-in for UTAPI.SessionStart of the usage tracking service's client: a usage session, kept
// in this process by UsageTrackingService; SessionEnd.log() marks its end.
using System;
using UTEnum;

namespace UTAPI
{
    public class SessionStart
    {
        public SMARTProducts Product { get; private set; }
        public string Version { get; private set; }
        public TrackedSoftwareTypes SoftwareType { get; private set; }
        public DateTime Started { get; private set; }
        public DateTime? Ended { get; internal set; }

        public SessionStart(SMARTProducts product, string version, TrackedSoftwareTypes softwareType)
        {
            Product = product;
            Version = version;
            SoftwareType = softwareType;
            Started = DateTime.Now;
        }
    }

    public class SessionEnd
    {
        public void log()
        {
            SessionStart session = UsageTrackingService.Session;
            if (session != null && session.Ended == null)
                session.Ended = DateTime.Now;
        }
    }
}
