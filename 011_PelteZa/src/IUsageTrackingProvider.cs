namespace PelteZa
{
    /// <summary>
    /// Supplied by the client to receive the services' usage events.
    /// </summary>
    public interface IUsageTrackingProvider
    {
        void LogEvent(int eventId, int methodId);
    }
}
