// Stands in for the native half of this mixed-mode DLL, which is not in this code base: the holders of the
// C++ client's callbacks and the region helper, reached only through pointers the client hands in. Nothing
// here creates a holder, so a call through one does nothing and there is nothing to free.
namespace SDS
{
    public struct UserDetailsFunctionWrapper
    {
        public void userDetailsChanged() { }
    }

    public struct AccessTokenFunctionWrapper
    {
        public void accessTokenExpiring() { }
    }

    public struct BoolResultFunctionWrapper
    {
        public void boolResult(bool result) { }
    }

    public struct TranslationProviderFunctionWrapper
    {
        public bool isRightToLeftLanguage() { return false; }
    }

    public struct UsageTrackingFunctionWrapper
    {
        public void logEvent(int eventId, int methodId) { }
    }

    public struct EntitlementDataFunctionWrapper { }

    public struct WelcomeResultFunctionWrapper { }

    public struct LoggingFunctionWrapper { }

    unsafe partial class CallbackHelperCLI
    {
        private static void delete<T>(T* holder) where T : unmanaged { }
    }
}

namespace regionlib
{
    public struct IRegionHelper { }
}
