namespace SDS
{
    using System;

    unsafe public partial class LoginServicesCLI
    {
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
