using System;
using System.Diagnostics;
using System.IO;

namespace DraveZo
{
    /// <summary>
    /// Starts the program and reports on companion programs. Companion programs are not part of
    /// this code base: they count as not installed and not running, and the capture tool counts as
    /// installed because the capture library ships with the toolbars.
    /// </summary>
    public static class SMARTAppLauncher
    {
        /// <summary>Starts another instance of the running program with these arguments.</summary>
        public static bool StartSMARTInk(string args)
        {
            try
            {
                Process.Start(Process.GetCurrentProcess().MainModule.FileName, args ?? "");
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException("SMARTAppLauncher:StartSMARTInk", e);
                return false;
            }
        }

        /// <summary>The settings program is not part of this code base; callers fall back to their own start.</summary>
        public static bool StartSMARTInkSettings(string args)
        {
            return false;
        }

        public static bool IsSMARTTeamWorksRunning()
        {
            return false;
        }

        public static bool IsMeetingProInstalled()
        {
            return false;
        }

        public static bool IsMeetingProPEInstalled()
        {
            return false;
        }

        public static bool IsSnapshotInstalled(bool viaMeetingPro)
        {
            return true;
        }

        /// <summary>
        /// The help page for a topic: the HelpURL setting when given (the topic is appended as a
        /// query), else Help\&lt;topic&gt;.html beside the program (index.html without a topic).
        /// </summary>
        public static string GetHelpURL(string topic)
        {
            string baseUrl = Settings.GetSettingValue(null, "HelpURL") as string;
            if (!string.IsNullOrEmpty(baseUrl))
            {
                return string.IsNullOrEmpty(topic) ? baseUrl : baseUrl + "?topic=" + Uri.EscapeDataString(topic);
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", (string.IsNullOrEmpty(topic) ? "index" : topic) + ".html");
        }
    }
}
