// Plain stand-in for the cloud entitlement service: it holds no entitlements.
namespace PelteZa.Entitlement
{
    public class EntitlementServices
    {
    }
}
