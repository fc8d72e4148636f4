using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;

using Microsoft.Win32;

using DraveZo;
using SMARTInkWindowTracker;
using DraleRix;
using DraleRix.Events;

using UTAPI;
using UTEnum;

namespace RalsaTra
{
    /// <summary>
    /// Overlay that draws nothing, hosted on windows of processes listed in the exclusion config.
    /// CreateOverlay returns a new instance for a matching window and null otherwise, so other
    /// overlays can take the window.
    /// </summary>
    public class NullOverlay : IOverlay
    {
        // static variables
        private const string identifier = "NullOverlay";
        private const double version = 1.0d;

        //Keep a global of all the processes that should host a NullOverlay;
        private static List<ProcessInfo> _candidateProcesses = new List<ProcessInfo>();
        /// <summary>
        /// Filled only from IncludedWindows sections of version 1.1 files, with duplicates by
        /// process and window name skipped. Reinitialize never clears it, so entries collect across
        /// reloads.
        /// </summary>
        private static List<ProcessInfo> _whitelistedProcesses = new List<ProcessInfo>();
        public static List<ProcessInfo> WhitelistedProcessInfo
        {
            get { return _whitelistedProcesses; }
        }

        // static constants
        public const string xmlHeader = @"<?xml version=""1.0"" encoding=""UTF-8""?>";
        public const string rootHeader = "<SMARTInkOverlays>";
        public const string rootFooter = "</SMARTInkOverlays>";
        public const string rootHeader_1_1 = @"<SMARTInkOverlays version=""1.1"">";
        public const string excludeHeader_1_1 = "<ExcludedWindows>";
        public const string excludeFooter_1_1 = "</ExcludedWindows>";
        public const string includeHeader_1_1 = "<IncludedWindows>";
        public const string includeFooter_1_1 = "</IncludedWindows>";

        /// <summary>
        /// Not referenced in this file.
        /// </summary>
        private const string SMART_INK_KEY = @"Software\SMART Technologies\SMART Ink";
        private const string NULL_OVERLAY_CONFIG = "NullOverlayOptionsModifiedTimestamp";

        public NullOverlay() {
        }

        /// <summary>
        /// Loads both config files once, before the first use of any static member.
        /// </summary>
        static NullOverlay() {
            Reinitialize();
        }

        /// <summary>
        /// Per-user config under the local application data folder. AddProcessToNullOverlayList
        /// creates the folder if it is missing.
        /// </summary>
        public static string GetPersonalConfigPath() {
            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(dirPath, @"SMART Technologies\SMART Ink\NullOverlayConfig.xml");
        }

        /// <summary>
        /// Grabs changes from the config files and loads them into the Ignore list
        /// </summary>
        /// 
        public static void Reinitialize()
        {
            // The shared config next to the executable is read first, and the per-user entries are
            // appended after it. Duplicates between the two files are kept.
            string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NullOverlayConfig.xml");
            // Replaces the candidate list, so anything added only in memory, as on a corporate
            // install, is lost on reload.
            _candidateProcesses = ReadCurrentConfig(exePath);

            string personalConfigPath = GetPersonalConfigPath();
            List<ProcessInfo> personalConfig = ReadCurrentConfig(personalConfigPath);

            if (personalConfig.Count > 0) {
                foreach (ProcessInfo pi in personalConfig) {
                    _candidateProcesses.Add(pi);
                }
            }

        }

        /// <summary>
        /// Modern apps are keyed by process and window title, because the process name alone does
        /// not identify the app. Any failure is logged and reported as false.
        /// </summary>
        public static bool UserAddProcessToNullOverlayList(IProcessInfo pi)
        {
            ProcessInfo processInfo = new ProcessInfo(pi.ProcessName);
            if (ProcessInfo.IsModernApp(pi))
            {
                // This is a modern app, so get the title of the modern app.
                processInfo = new ProcessInfo(pi.ProcessName, pi.WindowName);
            }

            try
            {
                return AddProcessToNullOverlayList(processInfo, true);
            }
            catch (Exception ex)
            {
                Logger.LogException("NullOverlay: Failed to add to NullOverlayList", ex);
            }

            return false;
        }

        public static bool AddProcessToNullOverlayList(ProcessInfo pi, bool isFromUser = false) {
            string exePath = "";
            if (isFromUser) {
                // A corporate install never writes the per-user file. The entry lasts only until
                // the next Reinitialize, and false tells the caller nothing was saved.
                if (SettingsHelper.IsCorporateInstall(null))
                {
                    _candidateProcesses.Add(pi);
                    return false;
                }
                else
                {
                    exePath = GetPersonalConfigPath();
                }
            } else {
                exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NullOverlayConfig.xml");
            }
            
            // Read before File.Create truncates the file, so the existing entries can be written
            // back. A missing file gives an empty list, and the new file then holds only this
            // entry. An unreadable file throws, and the file is left as it is.
            List<ProcessInfo> processConfig = ReadCurrentConfig(exePath, true);

            // File.Create fails if the folder does not exist, for example on the first per-user
            // save.
            if (!File.Exists(exePath) && !Directory.Exists(Path.GetDirectoryName(exePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(exePath));
            }

            using (var sw = new StreamWriter(File.Create(exePath), Encoding.UTF8)) 
            {
                sw.WriteLine(xmlHeader);
                sw.WriteLine(rootHeader_1_1);
                sw.WriteLine(excludeHeader_1_1);
                
                bool isAlreadyIn = false;
                // Every existing entry is written back even after a match. A match only stops the
                // new entry from being added a second time.
                foreach (ProcessInfo i in processConfig) {
                    if (i.ProcessName == pi.ProcessName && i.WindowName == pi.WindowName)
                    {
                        isAlreadyIn = true;
                    }
                    sw.WriteLine(ProcessInfo.ToXmlString(i));
                }

                // Did not find in the CanidateProcesses
                // Need to add the process
                if (!isAlreadyIn)
                {
                    sw.WriteLine(ProcessInfo.ToXmlString(pi));
                }

                sw.WriteLine(excludeFooter_1_1);

                // Only the shared file writes IncludedWindows, and it writes the whole in-memory
                // list. A per-user save leaves that section out.
                if (!isFromUser)
                {
                    sw.WriteLine(includeHeader_1_1);
                    foreach (ProcessInfo i in _whitelistedProcesses)
                    {
                        sw.WriteLine(ProcessInfo.ToXmlString(i));
                    }
                    sw.WriteLine(includeFooter_1_1);
                }
               
                sw.Write(rootFooter);
            }
            // True means the file was written. The in-memory candidate list is not updated until
            // Reinitialize runs.
            return true;
        }

        private static List<ProcessInfo> ReadCurrentConfig(string configFile)
        {
            return ReadCurrentConfig(configFile, false);
        }

        private static List<ProcessInfo> ReadCurrentConfig(string configFile, bool rethrow)
        {
            List<ProcessInfo> processInfoConfig = new List<ProcessInfo>();

            XmlDocument doc = new XmlDocument();
            // Stops the loader from fetching external DTDs or entities while it reads the config.
            doc.XmlResolver = null;
            if (File.Exists(configFile))
            {
                try {
                    LogFileHasChanged(configFile);
                    doc.Load(configFile);

                    XmlNode root = doc.DocumentElement;

                    string version = root.Attributes["version"] != null ? root.Attributes["version"].Value : null;
                    // Files with no version attribute, or any value other than "1.1", are read as
                    // 1.0, which takes every ProcessInfo at any depth.
                    if (version != null && version == "1.1") {
                        ReadVersion1_1Config(doc, ref processInfoConfig);
                    } else {
                        ReadVersion1_0Config(doc, ref processInfoConfig);
                    }
                } catch (Exception) { if (rethrow) throw; }
            }
            return processInfoConfig;
        }

        /// <summary>
        /// Stores the hash of the file's last write time, not the time itself. One setting is
        /// shared by the shared and per-user files, so reading both in turn can log a change each
        /// time. A stored value that is not an int is never replaced.
        /// </summary>
        private static void LogFileHasChanged(string configFile)
        {
            object lastWriteTimeStamp = Settings.GetSettingValue( null, NULL_OVERLAY_CONFIG, null);
            int lastWriteTimeHash = File.GetLastWriteTime(configFile).GetHashCode();

            if (lastWriteTimeStamp == null)
            {
                Settings.SetSetting(null, NULL_OVERLAY_CONFIG, lastWriteTimeHash, false, null);
            }
            else
            {
                if (lastWriteTimeStamp is int) {
                    int tmp = (int)lastWriteTimeStamp;
                    if (tmp != lastWriteTimeHash)
                    {
                        var ev = new Event(Events.ConfigChange, Methods.NullOverlay);
                        ev.log();

                        Settings.SetSetting(null, NULL_OVERLAY_CONFIG, lastWriteTimeHash, false, null);
                    }
                }
            }
        }

        private static void ReadVersion1_0Config(XmlDocument doc, ref List<ProcessInfo> processInfoConfig)
        {
            XmlNodeList processList = doc.SelectNodes("//ProcessInfo");
            foreach (XmlNode node in processList)
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);
                if (pi != null)
                {
                    processInfoConfig.Add(pi);
                }
            }
        }

        private static void ReadVersion1_1Config(XmlDocument doc, ref List<ProcessInfo> processInfoConfig)
        {
            XmlNodeList excludeProcessList = doc.SelectNodes("/SMARTInkOverlays/ExcludedWindows/ProcessInfo");
            foreach (XmlNode node in excludeProcessList)
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);
                if (pi != null)
                {
                    processInfoConfig.Add(pi);
                }
            }

            XmlNodeList includeProcessList = doc.SelectNodes("/SMARTInkOverlays/IncludedWindows/ProcessInfo");
            foreach (XmlNode node in includeProcessList)
            {
                ProcessInfo pi = ProcessInfo.FromXML(node);
                // Keyed on process and window name, so loading the same file again adds nothing
                // here.
                if (pi != null && !_whitelistedProcesses.Exists(w => w.ProcessName == pi.ProcessName && w.WindowName == pi.WindowName))
                {
                    _whitelistedProcesses.Add(pi);
                }
            }
        }

        public bool IsClosed
        {
            get { return false; }
        }

        public OverlayInfo GetOverlayInfo()
        {
            return new OverlayInfo(identifier, version);
        }

        public IOverlay CreateOverlay(IOverlayHelper helper, IProcessInfo processInfo, IWindowTracker windowTracker)
        {
            // Go Through the list of candidates, find if it's in the list of candidates
            foreach (ProcessInfo pi in _candidateProcesses) {
                if (pi.Matches(processInfo)) {
                    // A TeacherTools window gets a NullOverlay only when its title contains "SMART
                    // Response". The null checks run first, so a window with no title is declined.
                    if (((processInfo.ProcessName == null) || (!processInfo.ProcessName.Equals("TeacherTools"))) || (processInfo.WindowName != null && processInfo.WindowName.Contains("SMART Response"))) {
                        // Only Use NullOverlay if the TT window is the tear buddy.  
                        // If it's not, there is something else needing to be worked on. For now, use Tablet Overlay
                        return new NullOverlay();
                    }
                }
            }
            // Null means this overlay declines the window.
            return null;

        }

        public void Close()
        {
        }

        /// <summary>
        /// we don't actually have a window, we can just ignore the messages that originate from the overlay watching for the
        /// wm_kill focus messages with AHK.  this is to help with brownout.
        /// </summary>
        /// <param name="bIsForeground"></param>
        public void SetWndAttachedForeground(bool bIsForeground)
        {
            // this is here because we don't actually have a window, so we need to ignore this message.
        }

        public void Show()
        {
            // not even needed for null overlay
        }

        public void Hide()
        {
            // not even needed for null overlay
        }

        public void SetOverlayMode(OverlayMode mode)
        {
        }

        public void ClearInk()
        {
        }

        /// <summary>
        /// for null overlays, there is no ink
        /// </summary>
        /// <returns></returns>
        public bool HasVisibleInk()
        {
            return false;
        } 

        public bool IsContextMenuShown()
        {
            return false;
        }

        public void OnNBTransparentModeChanged()
        {
        }

        public void SettingUpdated(string settingSubtype, object newValue)
        {
        }

        public void Configure(SMARTInkSDK.OverlayOptions opts)
        {
        }

        public void SetViewport(System.Windows.Rect viewport)
        {
        }

        public IntPtr GetWindowHandle()
        {
            // No window is created, so there is no handle to return.
            return IntPtr.Zero;
        }
    }
}
