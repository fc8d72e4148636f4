/*
 * Tests the null-overlay exclusion lists with the per-user data folder moved into a fresh
 * temporary directory for each test instance. The constructor points XDG_DATA_HOME at that
 * directory, creates the folder for the per-user config and reloads the lists. Dispose clears the
 * corporate flag, restores or removes the timestamp, deletes any root keys that did not exist
 * beforehand and restores the variable. It then reloads the lists and deletes the directory.
 * Create asks a new NullOverlay for an overlay, so a NullOverlay result means the window is
 * excluded and null means it is not.
 */
using System;
using System.IO;
using DraveZo;
using Microsoft.Win32;
using RalsaTra;
using SMARTInkWindowTracker;
using Xunit;

namespace Tests.RalsaTra
{
    /// <summary>
    /// NullOverlay's exclusion lists: the shared NullOverlayConfig.xml beside the program, the per-user
    /// file under a temporary local application data folder, and a corporate install that keeps user
    /// adds in memory. Registry values the code writes are put back afterwards.
    /// </summary>
    [Collection("Registry")]
    public sealed class NullOverlayTests : IDisposable
    {
        private const string TimestampValue = "NullOverlayOptionsModifiedTimestamp";
        /// <summary>
        /// The GUID suffix gives each test instance its own folder, so per-user files written by
        /// one test never reach another.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "NullOverlayTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor changes it, so Dispose can put the earlier value back; null
        /// means it was unset.
        /// </summary>
        private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// Built in a field initializer, so it records which keys of the root path are missing
        /// before any test creates them.
        /// </summary>
        private readonly RegistryCleanup _cleanup = new RegistryCleanup(Registry.CurrentUser, Constants.VelleVioRootKey);
        /// <summary>
        /// Read before any test writes it; null means the value or its key was absent, and Dispose
        /// then deletes the value instead of restoring it.
        /// </summary>
        private readonly object _oldTimestamp = UserValue(TimestampValue);

        public NullOverlayTests()
        {
            // Under Mono the local application data folder follows XDG_DATA_HOME, so this moves
            // the per-user file into the temporary directory.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            // Mono keeps the backslashes of the per-user path in one file name; the folder the code
            // creates on Windows is made here.
            Directory.CreateDirectory(Path.GetDirectoryName(NullOverlay.GetPersonalConfigPath().Replace('\\', '/')));
            // Reloads so the in-memory lists reflect the empty temporary folder and not what
            // earlier code loaded.
            NullOverlay.Reinitialize();
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.VelleVioRootKey))
            {
                // Removed whether or not the test set it; the false argument makes a missing value
                // no error.
                key.DeleteValue(SettingsHelper.CorporateInstall, false);
                if (_oldTimestamp == null)
                    key.DeleteValue(TimestampValue, false);
                else
                    key.SetValue(TimestampValue, _oldTimestamp);
            }
            // Runs after the values are cleared, so keys this class created are now empty and can
            // be removed.
            _cleanup.Restore();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
            // Reloads after the variable is restored, so later users of NullOverlay see the real
            // lists again.
            NullOverlay.Reinitialize();
            // Recursive, since the per-user file and its folder were created inside.
            Directory.Delete(_dataHome, true);
        }

        private static object UserValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Constants.VelleVioRootKey))
            {
                // A missing key reads as null, the same as a missing value.
                return key == null ? null : key.GetValue(name);
            }
        }

        private static IOverlay Create(string process, string title = "")
        {
            // Only the process name and title are given; the other two arguments are null.
            return new NullOverlay().CreateOverlay(null, new ProcessInfo(process, title), null);
        }

        [Fact]
        public void ListedProcessGetsNullOverlayAndOthersNone()
        {
            // The shared list excludes this process only for the matching title.
            Assert.IsType<NullOverlay>(Create("TeacherTools", "SMART Response"));
            // TeacherTools is listed, yet only its response window is left without ink.
            Assert.Null(Create("TeacherTools", "Teacher Tools"));
            Assert.Null(Create("TeacherTools", null));
            Assert.Null(Create("notepad"));
        }

        [Fact]
        public void UserAddIsWrittenAndReadBack()
        {
            // Each add returns true when it is written to the per-user file.
            Assert.True(NullOverlay.UserAddProcessToNullOverlayList(new ProcessInfo("notepad", "Untitled - Notepad")));
            Assert.True(NullOverlay.UserAddProcessToNullOverlayList(new ProcessInfo("notepad", "Other")));
            // A modern app is kept by its title, as its host process runs every such app.
            Assert.True(NullOverlay.UserAddProcessToNullOverlayList(new ProcessInfo("ApplicationFrameHost", "Calculator")));

            string written = File.ReadAllText(NullOverlay.GetPersonalConfigPath());
            // The second notepad add, with another title, writes no second entry, so the name
            // appears once.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(written, "notepad"));

            // The file has changed but the in-memory lists have not, so before a reload notepad
            // still gets no overlay.
            Assert.Null(Create("notepad"));
            NullOverlay.Reinitialize();
            // After the reload notepad matches whatever its title is, while the host process
            // matches only the title that was added.
            Assert.IsType<NullOverlay>(Create("notepad", "any title"));
            Assert.IsType<NullOverlay>(Create("ApplicationFrameHost", "Calculator"));
            Assert.Null(Create("ApplicationFrameHost", "Mail"));
            // The shared file's entries stay alongside the user's.
            Assert.IsType<NullOverlay>(Create("TeacherTools", "SMART Response"));
        }

        [Fact]
        public void UnreadableUserFileIsLeftAsItIsOnAdd()
        {
            // Writes a file that is not well-formed XML.
            File.WriteAllText(NullOverlay.GetPersonalConfigPath(), "<broken");

            Assert.False(NullOverlay.UserAddProcessToNullOverlayList(new ProcessInfo("notepad")));
            // The failed add leaves the file's content exactly as it was.
            Assert.Equal("<broken", File.ReadAllText(NullOverlay.GetPersonalConfigPath()));
        }

        [Fact]
        public void CorporateInstallKeepsUserAddInMemoryOnly()
        {
            // Writes the corporate flag through Settings; Dispose removes it.
            Settings.SetSetting(null, SettingsHelper.CorporateInstall, 1);

            // With the flag set, the add returns false but still takes effect in memory without a
            // reload.
            Assert.False(NullOverlay.UserAddProcessToNullOverlayList(new ProcessInfo("notepad")));
            Assert.IsType<NullOverlay>(Create("notepad"));
            Assert.False(File.Exists(NullOverlay.GetPersonalConfigPath()));

            // A reload drops the memory-only entry, since nothing reached a file.
            NullOverlay.Reinitialize();
            Assert.Null(Create("notepad"));
        }

        [Fact]
        public void ChangedConfigIsReportedOnce()
        {
            Settings.SetSetting(null, TimestampValue, 1);
            // Counts the events already recorded, so only those from the reloads below are
            // compared.
            int before = UTAPI.Event.Recorded.FindAll(e => e.EventType == UTEnum.Events.ConfigChange).Count;

            NullOverlay.Reinitialize();
            // The second reload must not report the change again.
            NullOverlay.Reinitialize();

            Assert.Equal(before + 1, UTAPI.Event.Recorded.FindAll(e => e.EventType == UTEnum.Events.ConfigChange).Count);
            // The reload replaces the value the test stored.
            Assert.NotEqual(1, UserValue(TimestampValue));
        }
    }
}
