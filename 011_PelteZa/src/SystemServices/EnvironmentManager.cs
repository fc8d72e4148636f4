using Microsoft.Win32;
using PelteZa.Login;
using System;

namespace PelteZa.SystemServices
{
    /// <summary>
    /// Resolves the web services environment once per process; every later call returns the cached
    /// value, so registry changes after the first read are ignored.
    /// </summary>
    public static class EnvironmentManager
    {
        private const string WebServicesSubkey = @"Software\SMART Technologies\Web Services";
        private static WebServicesEnvironment? _currentEnv;

        public static WebServicesEnvironment ReadCurrentWebServicesEnvironment(IRegistryKey registryKey = null)
        {
            if (_currentEnv != null)
            {
                return _currentEnv.Value;
            }

            string env = null;

            //Since this is a one time per-run read+parse,will not refactor into a method
            //as that would pull registry exceptions farther from here (eg: into Startup)
            var hkcu = registryKey ?? new RegistryKey();
            // The 32-bit view is forced so both 32-bit and 64-bit processes read the same key.
            using (var key = hkcu.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var subKey = key.OpenSubKey(WebServicesSubkey))
            {
                if (subKey != null)
                {
                    env = subKey.GetValue("Env") as string;
                }
            }

            // Machine-wide value is consulted only when the per-user value is missing or blank, so
            // the user setting wins.
            if (string.IsNullOrWhiteSpace(env))
            {
                var hklm = registryKey ?? new RegistryKey();

                using (var key = hklm.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var subKey = key.OpenSubKey(WebServicesSubkey))
                {
                    if (subKey != null)
                    {
                        env = subKey.GetValue("Env") as string;
                    }
                }
            }

            WebServicesEnvironment result;
            // Parsing is case-insensitive by upper-casing first, so "preprod" maps to PREPROD; a
            // numeric string such as "2" also parses.
            if (!string.IsNullOrWhiteSpace(env) &&
                Enum.TryParse(env.ToUpperInvariant(), out result) &&
                Enum.IsDefined(typeof(WebServicesEnvironment), result))
            {
                _currentEnv = result;
            }

            // Missing, blank or unparseable values all fall back to PROD.
            if (_currentEnv == null)
            {
                _currentEnv = WebServicesEnvironment.PROD;
            }

            return _currentEnv.Value;
        }
    }
}
