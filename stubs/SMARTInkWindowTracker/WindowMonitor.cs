// Stand-in for SMARTInkWindowTracker.WindowMonitor of the maker's window tracker library: follows
// the foreground window of each display through a WinEvent hook and classes it by its process
// (Office programs as EvalMSO, anything else as NotOffice); a full-screen window is a slide show for
// the presentation program, else a full-screen tool window. The hook is set on the thread that
// first asks for the instance, which needs a message loop (the toolbars' UI thread).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SMARTInkWindowTracker.Events;

namespace SMARTInkWindowTracker
{
    public class WindowMonitor
    {
        private const uint EVENT_SYSTEM_FOREGROUND = 0x0003;
        private const uint EVENT_OBJECT_DESTROY = 0x8001;
        private const uint EVENT_OBJECT_LOCATIONCHANGE = 0x800B;
        private const int OBJID_WINDOW = 0;
        private const uint WINEVENT_OUTOFCONTEXT = 0;
        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private static readonly string[] OfficeProcesses = { "excel", "winword", "powerpnt" };

        private delegate void WinEventProc(IntPtr hook, uint eventType, IntPtr hWnd, int idObject, int idChild, uint thread, uint time);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmod, WinEventProc proc, uint idProcess, uint idThread, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hWnd, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX info);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        private static WindowMonitor _instance;
        private readonly WinEventProc _proc;
        private readonly WinEventProc _windowProc;
        private readonly Dictionary<string, IntPtr> _foreground = new Dictionary<string, IntPtr>();

        /// <summary>Every new foreground window.</summary>
        public event ForegroundWindowEventHandler ForegroundWindow;
        /// <summary>New foreground windows that do not belong to this program.</summary>
        public event ForegroundWindowEventHandler NonInkForegroundWindow;
        /// <summary>A window moved or changed size (minimizing included).</summary>
        public event Action<IntPtr> WindowLocationChanged;
        /// <summary>A window was destroyed.</summary>
        public event Action<IntPtr> WindowDestroyed;

        private WindowMonitor()
        {
            _proc = OnForegroundChanged;
            SetWinEventHook(EVENT_SYSTEM_FOREGROUND, EVENT_SYSTEM_FOREGROUND, IntPtr.Zero, _proc, 0, 0, WINEVENT_OUTOFCONTEXT);
            _windowProc = OnWindowEvent;
            SetWinEventHook(EVENT_OBJECT_DESTROY, EVENT_OBJECT_DESTROY, IntPtr.Zero, _windowProc, 0, 0, WINEVENT_OUTOFCONTEXT);
            SetWinEventHook(EVENT_OBJECT_LOCATIONCHANGE, EVENT_OBJECT_LOCATIONCHANGE, IntPtr.Zero, _windowProc, 0, 0, WINEVENT_OUTOFCONTEXT);
        }

        private void OnWindowEvent(IntPtr hook, uint eventType, IntPtr hWnd, int idObject, int idChild, uint thread, uint time)
        {
            if (hWnd == IntPtr.Zero || idObject != OBJID_WINDOW || idChild != 0)
            {
                return;
            }
            Action<IntPtr> handler = eventType == EVENT_OBJECT_DESTROY ? WindowDestroyed : WindowLocationChanged;
            if (handler != null)
            {
                handler(hWnd);
            }
        }

        public static WindowMonitor GetInstance()
        {
            return _instance ?? (_instance = new WindowMonitor());
        }

        /// <summary>The last foreground window seen on the display and its class.</summary>
        public IntPtr GetForegroundWindow(string displayId, out WindowEvaluationClass evaluationClass)
        {
            IntPtr hWnd;
            lock (_foreground)
            {
                _foreground.TryGetValue(displayId ?? "", out hWnd);
            }
            bool isToolbarWindow;
            evaluationClass = hWnd == IntPtr.Zero ? WindowEvaluationClass.EvalNONE : GetToolsetForWindow(hWnd, out isToolbarWindow);
            return hWnd;
        }

        /// <summary>isToolbarWindow is true for this program's own windows.</summary>
        public WindowEvaluationClass GetToolsetForWindow(IntPtr hWnd, out bool isToolbarWindow)
        {
            string processName = ProcessName(hWnd, out isToolbarWindow);
            return Array.IndexOf(OfficeProcesses, processName) >= 0 ? WindowEvaluationClass.EvalMSO : WindowEvaluationClass.NotOffice;
        }

        /// <summary>Makes hWnd the display's foreground window until the next real change.</summary>
        public void SetTemporaryForegroundWindowForDisplay(string displayId, IntPtr hWnd)
        {
            lock (_foreground)
            {
                _foreground[displayId ?? ""] = hWnd;
            }
        }

        private void OnForegroundChanged(IntPtr hook, uint eventType, IntPtr hWnd, int idObject, int idChild, uint thread, uint time)
        {
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            bool isOwnWindow;
            string processName = ProcessName(hWnd, out isOwnWindow);
            MONITORINFOEX info = new MONITORINFOEX { cbSize = Marshal.SizeOf(typeof(MONITORINFOEX)) };
            GetMonitorInfo(MonitorFromWindow(hWnd, MONITOR_DEFAULTTONEAREST), ref info);
            RECT rc;
            GetWindowRect(hWnd, out rc);
            bool fullScreen = rc.Left <= info.rcMonitor.Left && rc.Top <= info.rcMonitor.Top &&
                              rc.Right >= info.rcMonitor.Right && rc.Bottom >= info.rcMonitor.Bottom;

            ForegroundWindowEventArgs e = new ForegroundWindowEventArgs
            {
                DisplayId = info.szDevice,
                ForegroundWindow = hWnd,
                EvaluationClass = Array.IndexOf(OfficeProcesses, processName) >= 0 ? WindowEvaluationClass.EvalMSO : WindowEvaluationClass.NotOffice,
                IsFullScreenToolWindow = fullScreen && processName != "powerpnt",
                IsPPTPresentationModeWindow = fullScreen && processName == "powerpnt"
            };
            SetTemporaryForegroundWindowForDisplay(e.DisplayId, hWnd);

            if (ForegroundWindow != null)
            {
                ForegroundWindow(this, e);
            }
            if (!isOwnWindow && NonInkForegroundWindow != null)
            {
                NonInkForegroundWindow(this, e);
            }
        }

        private static string ProcessName(IntPtr hWnd, out bool isOwnWindow)
        {
            uint processId;
            GetWindowThreadProcessId(hWnd, out processId);
            isOwnWindow = processId == (uint)Process.GetCurrentProcess().Id;
            try
            {
                return Process.GetProcessById((int)processId).ProcessName.ToLowerInvariant();
            }
            catch (ArgumentException)
            {
                return "";
            }
        }
    }
}
