namespace PelteZa.ServiceRegion
{
    /// <summary>
    /// Holds the client's region provider for the services.
    /// </summary>
    public static class RegionProvider
    {
        private static IRegionProvider _provider;

        public static void Initialize(IRegionProvider provider)
        {
            _provider = provider;
        }
    }
}
