namespace SDS
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    using PelteZa;
    using PelteZa.Login;
    using PelteZa.Login.Events;
    using PelteZa.ServiceRegion;
    using PelteZa.SharingServices;
    using PelteZa.SharingServices.Events;
    using PelteZa.WebServices;
    using PelteZa.Welcome;

    unsafe partial class CallbackHelperCLI	: IDisposable
    {
        public UserDetailsFunctionWrapper* GetUserDetailsHandler()
        {
            return _userDetailsHandler;
        }

        public AccessTokenFunctionWrapper* GetAccessTokenHandler()
        {
            return _accessTokenHandler;
        }

        public BoolResultFunctionWrapper* GetBoolResultHandler()
        {
            return _boolResultHandler;
        }

        public EntitlementDataFunctionWrapper* GetEntitlementDataHandler()
        {
            return _entitlementDataHandler;
        }
        
        public TranslationProviderFunctionWrapper* GetTranslationProviderHandler()
        {
            return _translationProviderHandler;
        }

        public UsageTrackingFunctionWrapper* GetUsageTrackingFunctionHandler()
        {
            return _usageTrackingHandler;
        }

        public WelcomeResultFunctionWrapper* GetWelcomeResultHandler()
        {
            return _welcomeResultHandler;
        }

        public LoggingFunctionWrapper* GetLoggingHandler()
        {
            return _loggingHandler;
        }


        /// <summary>
        /// Frees each native wrapper that is still set and nulls its field. Getters then return
        /// null, so callers that check for null skip the native call, and calling CleanUp again
        /// does nothing.
        /// </summary>
        public void CleanUp()
        {
            if (_userDetailsHandler != null)
            {
                delete(_userDetailsHandler);
                // Nulling right after delete stops GetUserDetailsHandler from handing out a freed
                // pointer.
                _userDetailsHandler = null;
            }
            if (_accessTokenHandler != null)
            {
                delete(_accessTokenHandler);
                _accessTokenHandler = null;
            }
            if (_boolResultHandler != null)
            {
                delete(_boolResultHandler);
                _boolResultHandler = null;
            }
            if (_translationProviderHandler != null)
            {
                delete(_translationProviderHandler);
                _translationProviderHandler = null;
            }
            if (_entitlementDataHandler != null)
            {
                delete(_entitlementDataHandler);
                _entitlementDataHandler = null;
            }
            if (_welcomeResultHandler != null)
            {
                delete(_welcomeResultHandler);
                _welcomeResultHandler = null;
            }
            if (_usageTrackingHandler != null)
            {
                delete(_usageTrackingHandler);
                _usageTrackingHandler = null;
            }
            if (_loggingHandler != null)
            {
                delete(_loggingHandler);
                _loggingHandler = null;
            }
        }

        /// <summary>
        /// Disposing releases no native wrapper. Those are freed only through CleanUp.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private UserDetailsFunctionWrapper* _userDetailsHandler;
        private AccessTokenFunctionWrapper* _accessTokenHandler;
        private BoolResultFunctionWrapper* _boolResultHandler;
        private TranslationProviderFunctionWrapper* _translationProviderHandler;
        private UsageTrackingFunctionWrapper* _usageTrackingHandler;
        private EntitlementDataFunctionWrapper* _entitlementDataHandler;
        private WelcomeResultFunctionWrapper* _welcomeResultHandler;
        private LoggingFunctionWrapper* _loggingHandler;
    }


    class UsageTrackingImplCLI : IUsageTrackingProvider, IDisposable
    {
        /// <summary>
        /// Forwards to the native usage-tracking callback. The event is dropped when there is no
        /// helper or its handler is null.
        /// </summary>
        public unsafe virtual void LogEvent(int eventId, int methodId)
        {
            if (_callback != null)
            {
                if (_callback.GetUsageTrackingFunctionHandler() != null)
                    _callback.GetUsageTrackingFunctionHandler()->logEvent(eventId, methodId);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private CallbackHelperCLI _callback;
    }

    class LoggingImplCLI : ILoggingProvider, IDisposable
    {
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private CallbackHelperCLI _callback;
    }

    unsafe public class RegionProviderCLI : IRegionProvider, IDisposable
    {
        /// <summary>
        /// Stores the native pointer as given. Dispose does not free it, so the caller keeps the
        /// pointed-to helper alive while this object is in use.
        /// </summary>
        public RegionProviderCLI( regionlib.IRegionHelper * regionHelper )
        {
            _regionHelper = regionHelper;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private regionlib.IRegionHelper * _regionHelper;
    }



    unsafe public class DesktopServicesCLI : ITranslationProvider, IDisposable
    {
        /// <summary>
        /// Creates the instance on the first call, and every later call returns that same object.
        /// </summary>
        public static DesktopServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new DesktopServicesCLI();
            }

            return _instance;
        }

        public void SetRegionProvider(RegionProviderCLI region)
        {
            _regionProvider = region;
            // Keeps a reference here until DestroyObjects and also hands the provider to
            // RegionProvider.Initialize.
            RegionProvider.Initialize(region);
        }

        public void ValidateProxy()
        {
            _webServices.ValidateProxy();
        }

        /// <summary>
        /// Login cleanup runs before this object's own translation wrapper is released. Fields are
        /// nulled once freed, so a repeated call finds nothing left to release here.
        /// </summary>
        public void DestroyObjects()
        {
            LoginServicesCLI loginServices = LoginServicesCLI.GetInstance();
            loginServices.CleanUp();

            // Serializes with other sections that lock this same instance.
            lock (this)
            {
                if (_translatedStringCallback != null)
                {
                    _translatedStringCallback.CleanUp();
                    _translatedStringCallback = null;
                }
                _regionProvider = null;

                
            }

        }

        /// <summary>
        /// Returns false (left-to-right) when no translation helper or native handler is set,
        /// including after DestroyObjects. The one-byte marshalling gives native callers a
        /// single-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool IsRightToLeftLanguage()
        {
            if (_translatedStringCallback != null)
            {
                if (_translatedStringCallback.GetTranslationProviderHandler() != null)
                    return _translatedStringCallback.GetTranslationProviderHandler()->isRightToLeftLanguage();
            }
            return false;
        }

        private DesktopServicesCLI()
        {
            // Need to add Tls v1.2 and v1.3 to the ServicePointManager SecurityProtocol.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls13;

            // The protocol flags are set before WebServices is created, so they are already in
            // effect for any request it makes.
            _webServices = new WebServices(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only drops the reference, and nothing is released.
                _webServices = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        static DesktopServicesCLI _instance;

        private CallbackHelperCLI _translatedStringCallback;

        private UsageTrackingImplCLI _usageTracking;

        private PelteZa.WebServices.WebServices _webServices;

        private LoggingImplCLI _loggingCallback;
        private RegionProviderCLI _regionProvider;
    }

	unsafe public partial class LoginServicesCLI : ITranslationProvider, IDisposable
    {
        public static LoginServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LoginServicesCLI();
            }

            return _instance;
        }
        
        /// <summary>
        /// The lock matches the one in CleanUp. Dictionary.Remove ignores an identifier that is not
        /// present.
        /// </summary>
        public void RemoveTokenExpiringCallback(int identifier)
        {
            lock (this)
            {
                CallbackHelperCLI callback;
                if (_tokenExpiringCallbacks.TryGetValue(identifier, out callback) && callback != null)
                    callback.CleanUp();
                _tokenExpiringCallbacks.Remove(identifier);
            }    
        }

        /// <summary>
        /// The request's Context carries the helper to answer. A context that is not a
        /// CallbackHelperCLI, or a helper whose bool handler is already released, causes the result
        /// to be dropped.
        /// </summary>
        public void OnBoolResultCallback(Object sender, BoolResultEventArgs e)
        {
            CallbackHelperCLI callback = e.Context as CallbackHelperCLI;
            if (callback != null)
            {
                if (callback.GetBoolResultHandler() != null)
                    callback.GetBoolResultHandler()->boolResult(e.Result);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool IsRightToLeftLanguage()
        {
            if (_translatedStringCallback != null)
            {
                if (_translatedStringCallback.GetTranslationProviderHandler() != null)
                    return _translatedStringCallback.GetTranslationProviderHandler()->isRightToLeftLanguage();
            }
            return false;
        }
        
        /// <summary>
        /// Event handlers are unsubscribed before the login services are destroyed and before the
        /// native wrappers are freed below. After that, no further user-detail or token-expiry
        /// event can reach a helper whose pointers are released.
        /// </summary>
        public void CleanUp()
        {
            if (_loginServices != null)
            {
                _loginServices.UserDetailsChanged -= OnUserDetailsChanged;
                _loginServices.AccessTokenExpiring -= OnTokenExpiring;
                _loginServices.DestroyObjects();
            }

            lock (this)
            {

                if (_statusChangedCallbacks != null)
                {
                    // Each helper frees its native wrappers before the map is cleared, and null
                    // entries are skipped. Setting the map to null afterwards means a second
                    // CleanUp skips this block.
                    foreach (CallbackHelperCLI callback in _statusChangedCallbacks.Values)
                    {
                        if (callback != null)
                            callback.CleanUp();
                    }
                    _statusChangedCallbacks.Clear();
                    _statusChangedCallbacks = null;
                }
                if (_entitlementCallbacks != null)
                {
                    foreach (CallbackHelperCLI callback in _entitlementCallbacks.Values)
                    {
                        if (callback != null)
                            callback.CleanUp();
                    }
                    _entitlementCallbacks.Clear();
                    _entitlementCallbacks = null;
                }
                if (_tokenExpiringCallbacks != null)
                {
                    foreach (CallbackHelperCLI callback in _tokenExpiringCallbacks.Values)
                    {
                        if (callback != null)
                            callback.CleanUp();
                    }
                    _tokenExpiringCallbacks.Clear();
                    _tokenExpiringCallbacks = null;
                }

                if (_translatedStringCallback != null)
                {
                    _translatedStringCallback.CleanUp();
                    _translatedStringCallback = null;
                }
            }
        }

        /// <summary>
        /// pOwner is a boxed window handle. Null leaves the dialog owner unchanged. The unboxing
        /// cast needs the box to hold an IntPtr and throws InvalidCastException for any other value
        /// type.
        /// </summary>
        internal void SetParentHWND(ValueType pOwner)
        {
            if (pOwner != null)
            {                
                _loginServices.SetDialogOwner((IntPtr)pOwner);
            }
        }
            
        /// <summary>
        /// This only drops references, and no helper's CleanUp is called. Native wrappers held in
        /// the maps must be released through CleanUp before this runs, or they are no longer
        /// reachable from here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {                
                lock (this)
                {
                    _loginServices = null;

                    if (_statusChangedCallbacks != null)
                    {
                        _statusChangedCallbacks.Clear();
                        _statusChangedCallbacks = null;
                    }
                    if (_entitlementCallbacks != null)
                    {
                        _entitlementCallbacks.Clear();
                        _entitlementCallbacks = null;
                    }
                    if (_tokenExpiringCallbacks != null)
                    {
                        _tokenExpiringCallbacks.Clear();
                        _tokenExpiringCallbacks = null;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        static private LoginServicesCLI _instance;

        private LoginServices _loginServices;

        private WebServices _webServices;

        private int _nextCallbackIdentifier;
        private Dictionary<int, CallbackHelperCLI> _statusChangedCallbacks;
        private Dictionary<int, CallbackHelperCLI> _entitlementCallbacks;
        private Dictionary<int, CallbackHelperCLI> _tokenExpiringCallbacks;

        private CallbackHelperCLI _translatedStringCallback;
    }

    unsafe internal class SharingCallbackHelperCLI : IDisposable
    {

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public BoolResultFunctionWrapper* _boolResultWrapper;

    }

    unsafe internal class SharingServicesCLI : ITranslationProvider, IDisposable
    {
        private SharingServicesCLI()
        {
            _sharingServices = new SharingServices(this);
        }

        private void OnShareToBoardStatusCallback(Object sender, ShareToBoardEventArgs e)
        {
            // Context is read through ContentServicesUploadEventArgs, and this cast throws if the
            // event args are not of that type.
            SharingCallbackHelperCLI callback = ((ContentServicesUploadEventArgs)e).Context as SharingCallbackHelperCLI;
            if (callback != null)
            {
                callback._boolResultWrapper->boolResult(e.SharingStatus);
            }
        }
        private void OnSaveToContentServicesStatusCallback(Object sender, ContentServicesUploadEventArgs e)
        {
            SharingCallbackHelperCLI callback = e.Context as SharingCallbackHelperCLI;
            if (callback != null)
            { 
                callback._boolResultWrapper->boolResult(e.UploadStatus);
            }
        }

        public static SharingServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SharingServicesCLI();
            }

            return _instance;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool IsRightToLeftLanguage()
        {
            if (_translatedStringCallback != null)
            {
                if (_translatedStringCallback.GetTranslationProviderHandler() != null)
                    return _translatedStringCallback.GetTranslationProviderHandler()->isRightToLeftLanguage();
            }
            return false;        
        }

        internal void SetParentHWND(ValueType pOwner)
        {
            if (pOwner != null)
            {
                _sharingServices.SetDialogOwner((IntPtr)pOwner);
            }
        }

        /// <summary>
        /// IsRightToLeftLanguage reads this helper, and until one is set it reports false.
        /// </summary>
        internal void SetTranslationCallback(CallbackHelperCLI translationCallback)
        {
            _translatedStringCallback = translationCallback;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private static SharingServicesCLI _instance;

        private SharingServices _sharingServices;

        private CallbackHelperCLI _translatedStringCallback;

    }


    unsafe public class WelcomeServicesCLI : ITranslationProvider, IDisposable
    {
        private WelcomeServicesCLI()
        {
            _welcomeServices = new WelcomeServices(this);
        }

        public static WelcomeServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WelcomeServicesCLI();
            }
            return _instance;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        virtual public bool IsRightToLeftLanguage()
        {
            if (_translatedStringCallback != null)
            {
                if (_translatedStringCallback.GetTranslationProviderHandler() != null)
                    return _translatedStringCallback.GetTranslationProviderHandler()->isRightToLeftLanguage();
            }
            return false;
        }

        internal void SetParentHWND(ValueType pOwner)
        {
            if (pOwner != null)
            {
                _welcomeServices.SetDialogOwner((IntPtr)pOwner);
            }
        }

        internal void CleanUp()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                _welcomeServices = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        static private WelcomeServicesCLI _instance;

        private WelcomeServices _welcomeServices;
        private CallbackHelperCLI _translatedStringCallback;
    }

    unsafe public class RegionServicesCLI
    {
        private RegionServicesCLI()
        {
            // The region helper is created once, together with the single instance.
            _helper = new ServiceRegionHelper();
        }

        static public RegionServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RegionServicesCLI();
            }

            return _instance;
        }


        public void SetParentHWND(ValueType pOwner)
        {
            if( pOwner != null )
            {
                _helper.SetDialogOwner( (IntPtr) pOwner );
            }
        }

        public void ShowSmartCloudRegion()
        {
            _helper.ShowSmartCloudRegion();
        }

        static private RegionServicesCLI _instance;

        private ServiceRegionHelper _helper;
    }

    unsafe public class EntitlementServicesCLI : IDisposable
    {
        public static EntitlementServicesCLI GetInstance()
        {
            if (_instance == null)
            {
                _instance = new EntitlementServicesCLI();
            }

            return _instance;
        }
        
        public void CleanUp()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                _entitlementServices = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private EntitlementServicesCLI()
        {
            _entitlementServices = new PelteZa.Entitlement.EntitlementServices();
        }

        static private EntitlementServicesCLI _instance;

        private PelteZa.Entitlement.EntitlementServices _entitlementServices;
    }
}
