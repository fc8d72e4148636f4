namespace PelteZa.ServiceRegion
{
    /// <summary>
    /// Supplied by the client to tell the services which cloud region the user is in.
    /// </summary>
    public interface IRegionProvider
    {
    }
}
