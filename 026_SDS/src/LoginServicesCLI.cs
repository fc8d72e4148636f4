namespace SDS
{
    using System;
    using System.Collections.Generic;

    using PelteZa.Login;
    using PelteZa.WebServices;

    unsafe public partial class LoginServicesCLI
    {
        private LoginServicesCLI()
        {
            _webServices = new WebServices(this);
            _loginServices = new LoginServices(this);
            _statusChangedCallbacks = new Dictionary<int, CallbackHelperCLI>();
            _entitlementCallbacks = new Dictionary<int, CallbackHelperCLI>();
            _tokenExpiringCallbacks = new Dictionary<int, CallbackHelperCLI>();
            // CleanUp unsubscribes both before it frees the helpers in the maps.
            _loginServices.UserDetailsChanged += OnUserDetailsChanged;
            _loginServices.AccessTokenExpiring += OnTokenExpiring;
        }

        /// <summary>
        /// Tells every registered native status callback that the signed-in user's details changed.
        /// </summary>
        private void OnUserDetailsChanged(Object sender, EventArgs e)
        {
            lock (this)
            {
                if (_statusChangedCallbacks != null)
                {
                    foreach (CallbackHelperCLI callback in _statusChangedCallbacks.Values)
                    {
                        if (callback != null && callback.GetUserDetailsHandler() != null)
                            callback.GetUserDetailsHandler()->userDetailsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Tells every registered native token callback that the access token is about to expire.
        /// </summary>
        private void OnTokenExpiring(Object sender, EventArgs e)
        {
            lock (this)
            {
                if (_tokenExpiringCallbacks != null)
                {
                    foreach (CallbackHelperCLI callback in _tokenExpiringCallbacks.Values)
                    {
                        if (callback != null && callback.GetAccessTokenHandler() != null)
                            callback.GetAccessTokenHandler()->accessTokenExpiring();
                    }
                }
            }
        }
    }
}
