/*
 * Each test writes values under its own subkey of the root key, in both the user hive and the
 * machine hive. It then reads them back through Settings.GetSettingValue using a WindowsRegistry.
 * The RegistryCleanup objects are built in the constructor, before any Put. Dispose removes both
 * subkey trees first and then any parent keys that did not exist beforehand.
 */
using System;
using DraveZo;
using Microsoft.Win32;
using Xunit;

namespace Tests.TaldaTor
{
    /// <summary>
    /// Settings.GetSettingValue on the (Mono-emulated) registry: per-user value first, then the machine one,
    /// and the machine-side ForceOverride modes. Each test works in its own subkey and removes what it made.
    /// </summary>
    [Collection("Registry")]
    public sealed class SettingsRegistryTests : IDisposable
    {
        private const string Name = "TestValue";
        /// <summary>
        /// A fresh GUID per instance keeps each test's values apart.
        /// </summary>
        private readonly string _subKey = "SettingsTest" + Guid.NewGuid().ToString("N");
        private readonly RegistryCleanup _user;
        private readonly RegistryCleanup _machine;

        public SettingsRegistryTests()
        {
            // Must run before any Put creates the path, or no key would be recorded as missing.
            _user = new RegistryCleanup(Registry.CurrentUser, Path);
            _machine = new RegistryCleanup(Registry.LocalMachine, Path);
        }

        [Fact]
        public void UserValueComesBeforeMachineValue()
        {
            // Neither hive has the value yet, and that reads as null.
            Assert.Null(Read());

            Put(Registry.LocalMachine, Name, 1);
            Assert.Equal(1, Read());

            Put(Registry.CurrentUser, Name, 2);
            Assert.Equal(2, Read());
        }

        [Fact]
        public void ForceOverrideReadsMachineValueAndLeavesUserValue()
        {
            Put(Registry.CurrentUser, Name, 2);
            Put(Registry.LocalMachine, Name, 1);
            // The mode is kept in a machine value named after the setting with ForceOverride
            // appended.
            Put(Registry.LocalMachine, Name + "ForceOverride", (int)Settings.ForceOverrideMode.Override);

            Assert.Equal(1, Read());
            Assert.Equal(2, UserValue(Name));
        }

        [Fact]
        public void SetOnceCopiesMachineValueOncePerCounter()
        {
            Put(Registry.CurrentUser, Name, 2);
            Put(Registry.LocalMachine, Name, 1);
            // The low 16 bits hold the mode and the bits above them hold a counter, here 3, which
            // later appears in OverrideApplied.
            Put(Registry.LocalMachine, Name + "ForceOverride", (3 << 16) | (int)Settings.ForceOverrideMode.OverrideSetOnce);

            Assert.Equal(1, Read());
            // The read itself copies the machine value into the user hive.
            Assert.Equal(1, UserValue(Name));
            Assert.Equal(3, UserValue(Name + "OverrideApplied"));

            // Applied already: the user's later change stands.
            Put(Registry.CurrentUser, Name, 5);
            // The counter is still 3, so no copy happens again.
            Assert.Equal(5, Read());

            // A higher counter applies it again.
            Put(Registry.LocalMachine, Name + "ForceOverride", (4 << 16) | (int)Settings.ForceOverrideMode.OverrideSetOnce);
            Assert.Equal(1, Read());
            // Counter 4 is above the recorded 3, so the value is copied again and the new counter
            // is stored.
            Assert.Equal(4, UserValue(Name + "OverrideApplied"));
        }

        [Fact]
        public void SetWithoutCreateWritesNothingWhenTheSubkeyIsMissing()
        {
            // Creates the test path, so the only thing missing is the subkey passed to the call
            // below; its final false asks for no creation.
            Put(Registry.CurrentUser, "Other", 0);

            Assert.False(new WindowsRegistry().SetSetting(RegistryHive.CurrentUser, Path, "Missing", Name, 1, false));
            Assert.Null(UserValue(Name));
        }

        private object Read()
        {
            return Settings.GetSettingValue(_subKey, Name, new WindowsRegistry());
        }

        private string Path
        {
            // This full path below each hive is shared by Put, UserValue, both cleanups and
            // Dispose.
            get { return Constants.VelleVioRootKey + "\\" + _subKey; }
        }

        private void Put(RegistryKey hive, string name, int value)
        {
            using (var key = hive.CreateSubKey(Path))
            {
                key.SetValue(name, value);
            }
        }

        private object UserValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Path))
            {
                // Null when the key is missing.
                return key?.GetValue(name);
            }
        }

        public void Dispose()
        {
            // The false argument allows a tree the test never made; Restore then removes any
            // emptied parents.
            Registry.CurrentUser.DeleteSubKeyTree(Path, false);
            Registry.LocalMachine.DeleteSubKeyTree(Path, false);
            _user.Restore();
            _machine.Restore();
        }
    }
}
