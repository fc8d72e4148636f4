namespace PelteZa
{
    /// <summary>
    /// Supplied by the client to receive the services' log output.
    /// </summary>
    public interface ILoggingProvider
    {
    }
}
