/*
 * Checks how the web services environment is picked, once against the real per-user registry and
 * otherwise through a fake key that serves one Env value per hive. The reader caches its first
 * result in a private static field. Each test clears that field by reflection before and after it
 * runs, or an earlier test's result would be returned instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using PelteZa.Login;
using PelteZa.SystemServices;
using Xunit;

namespace Tests.PelteZa
{
    /// <summary>
    /// EnvironmentManager.ReadCurrentWebServicesEnvironment: per-user Env, then machine Env, else PROD; read once.
    /// </summary>
    [Collection("Registry")]
    public sealed class EnvironmentManagerTests : IDisposable
    {
        /// <summary>
        /// Taken from the manager's private static field, so the real registry test and the fake
        /// key both use the same path.
        /// </summary>
        private static readonly string Subkey = (string)typeof(EnvironmentManager)
            .GetField("WebServicesSubkey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public EnvironmentManagerTests()
        {
            ResetCache();
        }

        public void Dispose()
        {
            ResetCache();
        }

        [Fact]
        public void ReadsUserValueFromRegistry()
        {
            string keyName = Registry.CurrentUser.Name + "\\" + Subkey;
            var cleanup = new RegistryCleanup(Registry.CurrentUser, Subkey);
            object old = Registry.GetValue(keyName, "Env", null);
            try
            {
                // Lower-case text is still accepted; the value parses to PREPROD.
                Registry.SetValue(keyName, "Env", "preprod");

                Assert.Equal(WebServicesEnvironment.PREPROD, EnvironmentManager.ReadCurrentWebServicesEnvironment());
            }
            finally
            {
                // Puts back the prior value, or removes the one written here if there was none.
                using (var key = Registry.CurrentUser.OpenSubKey(Subkey, true))
                {
                    if (old == null)
                    {
                        key.DeleteValue("Env", false);
                    }
                    else
                    {
                        key.SetValue("Env", old);
                    }
                }
                cleanup.Restore();
            }
        }

        /// <summary>
        /// A user value that parses wins, and a blank one falls through to the machine value. A
        /// number maps to its enum value. An unparseable user value gives PROD without trying the
        /// machine value, and an undefined number such as 9 also gives PROD.
        /// </summary>
        [Theory]
        [InlineData("TEST", "DEV", WebServicesEnvironment.TEST)]
        [InlineData(" ", "uat", WebServicesEnvironment.UAT)]
        [InlineData(null, "2", WebServicesEnvironment.PREPROD)]
        [InlineData("bogus", "DEV", WebServicesEnvironment.PROD)]
        [InlineData(null, "9", WebServicesEnvironment.PROD)]
        [InlineData(null, null, WebServicesEnvironment.PROD)]
        public void UserThenMachineElseProd(string user, string machine, WebServicesEnvironment expected)
        {
            var registry = new FakeRegistryKey();
            registry.Env[RegistryHive.CurrentUser] = user;
            registry.Env[RegistryHive.LocalMachine] = machine;

            Assert.Equal(expected, EnvironmentManager.ReadCurrentWebServicesEnvironment(registry));
        }

        [Fact]
        public void LaterReadsKeepTheFirstResult()
        {
            var registry = new FakeRegistryKey();
            registry.Env[RegistryHive.CurrentUser] = "DEV";
            EnvironmentManager.ReadCurrentWebServicesEnvironment(registry);

            // Changing the value after the first read has no effect, since the cached DEV is
            // returned.
            registry.Env[RegistryHive.CurrentUser] = "TEST";
            Assert.Equal(WebServicesEnvironment.DEV, EnvironmentManager.ReadCurrentWebServicesEnvironment(registry));
        }

        private static void ResetCache()
        {
            // Nulling the static cache makes the next read go back to the registry.
            typeof(EnvironmentManager).GetField("_currentEnv", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // Holds one Env value per hive under the web services subkey, 32-bit view only.
        private sealed class FakeRegistryKey : IRegistryKey
        {
            /// <summary>
            /// Shared by every key opened from this one, so values the test sets are seen through
            /// all of them.
            /// </summary>
            public readonly Dictionary<RegistryHive, string> Env;
            private readonly RegistryHive _hive;

            public FakeRegistryKey() : this(new Dictionary<RegistryHive, string>(), RegistryHive.CurrentUser)
            {
            }

            private FakeRegistryKey(Dictionary<RegistryHive, string> env, RegistryHive hive)
            {
                Env = env;
                _hive = hive;
            }

            public IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view)
            {
                // Only the 32-bit view is served; any other view gives null.
                return view == RegistryView.Registry32 ? new FakeRegistryKey(Env, hive) : null;
            }

            public IRegistryKey OpenSubKey(string name)
            {
                // A hive with an entry, even a null one, has the subkey. A missing entry means no
                // subkey, which also keeps GetValue's indexer from failing.
                return name == Subkey && Env.ContainsKey(_hive) ? this : null;
            }

            public object GetValue(string name)
            {
                // Reads the value for the hive this key was opened on.
                return name == "Env" ? Env[_hive] : null;
            }

            public void Dispose()
            {
            }
        }
    }
}
