using System;
using DraveZo;
using Microsoft.Win32;
using MixpanelUsage;
using Xunit;

namespace Tests.MixpanelUsage
{
    /// <summary>
    /// The user's opt-in to usage tracking and the per-install client id, both kept in the
    /// customer experience key under HKCU (the Mono-emulated registry); values are put back afterwards.
    /// </summary>
    [Collection("Registry")]
    public sealed class MixpanelUtilsTests : IDisposable
    {
        // The customer experience key sits beside the program's own key.
        private static readonly string CustExpKey = Constants.VelleVioRootKey.Substring(0, Constants.VelleVioRootKey.LastIndexOf('\\')) + @"\Customer Experience";
        private readonly RegistryCleanup _cleanup = new RegistryCleanup(Registry.CurrentUser, CustExpKey);
        private readonly object _oldParticipate;
        private readonly object _oldCid;

        public MixpanelUtilsTests()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CustExpKey))
            {
                _oldParticipate = key.GetValue("Participate");
                _oldCid = key.GetValue("cid");
                key.DeleteValue("Participate", false);
                key.DeleteValue("cid", false);
            }
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CustExpKey))
            {
                Put(key, "Participate", _oldParticipate);
                Put(key, "cid", _oldCid);
            }
            _cleanup.Restore();
        }

        private static void Put(RegistryKey key, string name, object value)
        {
            if (value == null)
                key.DeleteValue(name, false);
            else
                key.SetValue(name, value);
        }

        private static void SetParticipate(object value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(CustExpKey))
            {
                key.SetValue("Participate", value);
            }
        }

        [Fact]
        public void TrackingOnlyWhenUserOptedIn()
        {
            Assert.False(MixpanelUtils.IsUsageTrackingEnabled());
            SetParticipate(1);
            Assert.True(MixpanelUtils.IsUsageTrackingEnabled());
            SetParticipate(0);
            Assert.False(MixpanelUtils.IsUsageTrackingEnabled());
            // Only a DWORD counts; a string "1" is read as off.
            SetParticipate("1");
            Assert.False(MixpanelUtils.IsUsageTrackingEnabled());
        }

        [Fact]
        public void ClientIdIsMadeOnceAndKept()
        {
            // Made without its constructor, whose Windows version query has no kernel32 here.
            var utils = (MixpanelUtils)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MixpanelUtils));
            string cid = utils.GetCId();

            Assert.True(Guid.TryParse(cid, out _));
            using (var key = Registry.CurrentUser.OpenSubKey(CustExpKey))
            {
                Assert.Equal(cid, key.GetValue("cid"));
            }
            Assert.Equal(cid, utils.GetCId());
        }
    }
}
