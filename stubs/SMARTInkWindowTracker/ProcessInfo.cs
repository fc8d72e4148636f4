// Stand-in for SMARTInkWindowTracker.ProcessInfo of the maker's window tracker library: a process
// (and, for modern apps, a window title) as read from a window or from a config entry
// <ProcessInfo ProcessName="notepad" WindowName="..." />, and the rule that matches one to the other.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace SMARTInkWindowTracker
{
    public class ProcessInfo : IProcessInfo
    {
        public string ProcessName { get; private set; }
        public string WindowName { get; private set; }
        public int ProcessId { get; private set; }

        public ProcessInfo(string processName, string windowName = null)
        {
            ProcessName = processName;
            WindowName = windowName;
        }

        /// <summary>
        /// The process that owns the window and the window's title.
        /// </summary>
        public ProcessInfo(IntPtr hWnd)
        {
            uint processId;
            GetWindowThreadProcessId(hWnd, out processId);
            ProcessId = (int)processId;
            ProcessName = Process.GetProcessById(ProcessId).ProcessName;
            StringBuilder title = new StringBuilder(512);
            GetWindowText(hWnd, title, title.Capacity);
            WindowName = title.ToString();
        }

        /// <summary>
        /// The name the program's per-application settings use: the process name, no extension.
        /// </summary>
        public string GetProcessRegistryName()
        {
            return ProcessName;
        }

        /// <summary>
        /// True when the window belongs to this process.
        /// </summary>
        public static bool IsCurrentProcess(IntPtr hWnd)
        {
            uint processId;
            GetWindowThreadProcessId(hWnd, out processId);
            return processId == (uint)Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// Modern (store) apps run inside a shared host process, so only the title tells them apart.
        /// </summary>
        public static bool IsModernApp(IProcessInfo pi)
        {
            return pi != null && (string.Equals(pi.ProcessName, "ApplicationFrameHost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(pi.ProcessName, "WWAHost", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Same process name (case ignored, ".exe" optional); when this entry names a window, the
        /// title must be the same too.
        /// </summary>
        public bool Matches(IProcessInfo other)
        {
            if (other == null || ProcessName == null || !string.Equals(BareName(ProcessName), BareName(other.ProcessName), StringComparison.OrdinalIgnoreCase))
                return false;
            return string.IsNullOrEmpty(WindowName) || string.Equals(WindowName, other.WindowName, StringComparison.OrdinalIgnoreCase);
        }

        public static string ToXmlString(ProcessInfo pi)
        {
            return new XElement("ProcessInfo",
                new XAttribute("ProcessName", pi.ProcessName ?? ""),
                string.IsNullOrEmpty(pi.WindowName) ? null : new XAttribute("WindowName", pi.WindowName)).ToString();
        }

        /// <summary>
        /// Null for an entry without a process name.
        /// </summary>
        public static ProcessInfo FromXML(XmlNode node)
        {
            XmlAttribute name = node.Attributes == null ? null : node.Attributes["ProcessName"];
            if (name == null || string.IsNullOrEmpty(name.Value))
                return null;
            XmlAttribute window = node.Attributes["WindowName"];
            return new ProcessInfo(name.Value, window == null ? null : window.Value);
        }

        private static string BareName(string name)
        {
            return name != null && name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);
    }
}
