using PelteZa.Common;

namespace PelteZa.Login.IdentityClient
{
    /// <summary>
    /// Common base of the per-environment identity data; the region part of their host names.
    /// </summary>
    class IdentityDataBase
    {
        internal static string GetRegionSubURL()
        {
            return new MultiRegionHelper().GetPrependedRegionForUrl();
        }
    }
}
