/*
 * Keeps one overlay per application window and tracks notes, slide shows and the current tool.
 * Window-monitor events drive the flow: a foreground window is recorded per display and may start
 * a slide show. If it is not yet covered, it gets the first overlay a plug-in creates. Moves and
 * destruction update or close that overlay. Tool changes from the connector are stored and pushed
 * to every WindowOverlay; new overlays start with the stored tool. Board queries and input sending
 * are forwarded to the connector and the privileged-access client. Start must run before events
 * arrive, because the handlers use the toolbar controllers it stores.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using BelnoRex;
using DraleRix;
using DraleRix.Events;
using DraveZo;
using DraveZo.BrushPattern;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using InkToolbars;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.Tracker;
using RalsaTra;
using SMARTInkWindowTracker;
using SMARTInkWindowTracker.Events;
using VellaNia;

namespace InkProgram
{
    /// <summary>
    /// The overlay manager every overlay, note and toolbar is handed: board queries and tools go to
    /// the board connector; each application window that comes to the foreground gets the overlay
    /// the first plug-in offers (NullOverlay for excluded programs, else WindowOverlay), which
    /// follows the window until it is destroyed; notes are opened on request.
    /// </summary>
    public class OverlayManager : IOverlayHelper, ITouchMonitor, IToolSource, ISBSDKToolChanger
    {
        /// <summary>
        /// Used only in Start, to handle the window that is already in front.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        private readonly SBSDKConnector _connector;
        private readonly PrivilegedAccessClient _privilegedAccessClient = new PrivilegedAccessClient();
        private readonly BrushPatternMap _brushPatternMap = new BrushPatternMap();
        /// <summary>
        /// Plug-ins are tried in this order, and the first that returns a non-null overlay wins, so
        /// the order decides which overlay a window gets.
        /// </summary>
        private readonly IOverlay[] _plugins = { new NullOverlay(), new WindowOverlay() };
        /// <summary>
        /// Keyed by the application window's handle, not the overlay's own window;
        /// GetOverlayTargetWindow maps the other way.
        /// </summary>
        private readonly Dictionary<IntPtr, IOverlay> _overlays = new Dictionary<IntPtr, IOverlay>();
        /// <summary>
        /// Has the same keys as _overlays; entries are added and removed together so
        /// RemoveOverlaysByRequest can find a process's windows.
        /// </summary>
        private readonly Dictionary<IntPtr, ProcessInfo> _processes = new Dictionary<IntPtr, ProcessInfo>();
        /// <summary>
        /// Keyed by each note's own handle; filled when the note has loaded and emptied when it
        /// closes.
        /// </summary>
        private readonly Dictionary<IntPtr, SMARTNote> _notes = new Dictionary<IntPtr, SMARTNote>();
        /// <summary>
        /// The latest foreground event per display id; a null id is stored under "", and
        /// IsFullScreenToolRunning looks it up the same way.
        /// </summary>
        private readonly Dictionary<string, ForegroundWindowEventArgs> _foreground = new Dictionary<string, ForegroundWindowEventArgs>();
        /// <summary>
        /// Maps each caller's Action to the wrapper given to the toolbars; removal needs the same
        /// wrapper, because a newly built lambda would not match it.
        /// </summary>
        private readonly Dictionary<Action<int, int, IntPtr, Point, ToolbarWindowInfo>, AnyWindowTouched> _listeners = new Dictionary<Action<int, int, IntPtr, Point, ToolbarWindowInfo>, AnyWindowTouched>();
        /// <summary>
        /// Each slide-show window mapped to the board whose full-screen state was turned on for it.
        /// </summary>
        private readonly Dictionary<IntPtr, int> _slideShows = new Dictionary<IntPtr, int>();
        private ToolbarController _toolbars;
        private FullScreenToolbarController _fullScreen;
        /// <summary>
        /// The last known state; the toolbars are told only when it flips.
        /// </summary>
        private bool _officeRunning;
        /// <summary>
        /// The last tool the connector reported, or null before the first change; it is given to
        /// each new WindowOverlay.
        /// </summary>
        private InkTool _currentTool;

        public OverlayManager(SBSDKConnector connector)
        {
            _connector = connector;
        }

        /// <summary>
        /// Starts following windows, from the one in front now; the toolbars take the pointer-down
        /// reports, the full-screen toolbars the slide shows.
        /// </summary>
        public void Start(ToolbarController toolbars, FullScreenToolbarController fullScreen)
        {
            _toolbars = toolbars;
            _fullScreen = fullScreen;
            WindowMonitor monitor = WindowMonitor.GetInstance();
            monitor.NonInkForegroundWindow += Monitor_NonInkForegroundWindow;
            monitor.WindowLocationChanged += Monitor_WindowLocationChanged;
            monitor.WindowDestroyed += Monitor_WindowDestroyed;
            _connector.OnToolChange += Connector_OnToolChange;
            MouseHook.GlobalMouseDown += MouseHook_GlobalMouseDown;
            ScreenCaptureLib.ScreenCapture.ScreenCaptureStateChanged += ScreenCapture_ScreenCaptureStateChanged;
            // The window in front now is handled as if it had just come forward, with its
            // rectangle mapped to a display.
            IntPtr front = GetForegroundWindow();
            if (front != IntPtr.Zero)
                Monitor_NonInkForegroundWindow(monitor, new ForegroundWindowEventArgs { DisplayId = DisplayMapper.MapRectToDisplay(NativeInteropHelpers.GetWindowRectEx(front, null)), ForegroundWindow = front });
        }

        /// <summary>Closes every overlay and note and stops following windows.</summary>
        public void Shutdown()
        {
            WindowMonitor monitor = WindowMonitor.GetInstance();
            monitor.NonInkForegroundWindow -= Monitor_NonInkForegroundWindow;
            monitor.WindowLocationChanged -= Monitor_WindowLocationChanged;
            monitor.WindowDestroyed -= Monitor_WindowDestroyed;
            _connector.OnToolChange -= Connector_OnToolChange;
            MouseHook.GlobalMouseDown -= MouseHook_GlobalMouseDown;
            ScreenCaptureLib.ScreenCapture.ScreenCaptureStateChanged -= ScreenCapture_ScreenCaptureStateChanged;
            foreach (IOverlay overlay in _overlays.Values)
                overlay.Close();
            _overlays.Clear();
            _processes.Clear();
            // Copied to a list because each Close raises the note's Closed handler, which removes
            // it from _notes during the loop.
            foreach (SMARTNote note in _notes.Values.ToList())
                note.Close();
            _notes.Clear();
        }

        #region Windows and overlays

        private void Monitor_NonInkForegroundWindow(object sender, ForegroundWindowEventArgs e)
        {
            // Recorded before any early return, so shell windows and already covered windows still
            // count as the display's foreground.
            _foreground[e.DisplayId ?? ""] = e;
            // Compares the live Office check with the cached flag; on a change it flips the flag
            // and notifies the toolbars once.
            if (_officeRunning != IsAddinEnabledOfficeRunning())
            {
                _officeRunning = !_officeRunning;
                _toolbars.OfficeRunningStateChanged();
            }
            IntPtr hWnd = e.ForegroundWindow;
            // Runs before the covered-window check, so a slide show starts even in a window that
            // already has an overlay, but only once per window.
            if (e.IsPPTPresentationModeWindow && !_slideShows.ContainsKey(hWnd))
                StartSlideShow(hWnd, e.DisplayId);
            if (_overlays.ContainsKey(hWnd) || IsShellWindow(hWnd))
                return;

            // The same ProcessInfo and tracker are offered to each plug-in in turn; a plug-in that
            // returns null declines the window.
            ProcessInfo processInfo = new ProcessInfo(hWnd);
            IWindowTracker tracker = new WindowTracker(hWnd);
            foreach (IOverlay plugin in _plugins)
            {
                IOverlay overlay = plugin.CreateOverlay(this, processInfo, tracker);
                if (overlay != null)
                {
                    _overlays[hWnd] = overlay;
                    _processes[hWnd] = processInfo;
                    (overlay as WindowOverlay)?.SetTool(_currentTool);
                    Logger.Log(LogLevel.Info, "OverlayManager", "{0} for {1} ({2})", overlay.GetOverlayInfo().Identifier, processInfo.ProcessName, hWnd);
                    break;
                }
            }
        }

        /// <summary>
        /// A slide show came to the front: the full-screen toolbar of its display follows it (the
        /// program learns no page numbers) until the window goes.
        /// </summary>
        private void StartSlideShow(IntPtr hWnd, string displayId)
        {
            // Lists the boards within the display's screen bounds; the first one is used.
            List<int> boards = BoardInfo.GetInstance().WindowLocation(DisplayMapper.GetScreenBoundsForDisplay(displayId));
            // With no board, or if the controller refuses, nothing is recorded, so the same window
            // tries again the next time it comes to the front.
            if (boards.Count == 0 || !_fullScreen.SetFullScreenState(hWnd, boards[0], true))
                return;
            _slideShows[hWnd] = boards[0];
            _fullScreen.SetFullScreenInfo(hWnd, boards[0], 0, -1);
        }

        /// <summary>The desktop and the taskbar get no overlay.</summary>
        private static bool IsShellWindow(IntPtr hWnd)
        {
            string className = NativeInteropHelpers.GetClassNameWrapper(hWnd);
            // An exact, case-sensitive match on the four shell class names.
            return className == "Progman" || className == "WorkerW" || className == "Shell_TrayWnd" || className == "Shell_SecondaryTrayWnd";
        }

        private void Monitor_WindowLocationChanged(IntPtr hWnd)
        {
            IOverlay overlay;
            WindowOverlay windowOverlay;
            // Only WindowOverlay follows its window's position; other overlays ignore moves.
            if (_overlays.TryGetValue(hWnd, out overlay) && (windowOverlay = overlay as WindowOverlay) != null)
                windowOverlay.UpdatePosition();
        }

        private void Monitor_WindowDestroyed(IntPtr hWnd)
        {
            int board;
            // Removal succeeds only when the window was a slide show, and the full-screen state is
            // then turned off on the board stored for it.
            if (_slideShows.TryGetValue(hWnd, out board) && _slideShows.Remove(hWnd))
                _fullScreen.SetFullScreenState(hWnd, board, false);
            IOverlay overlay;
            if (_overlays.TryGetValue(hWnd, out overlay))
            {
                // The overlay is closed and both maps drop the handle, so a later window with the
                // same handle gets a new overlay.
                overlay.Close();
                _overlays.Remove(hWnd);
                _processes.Remove(hWnd);
            }
        }

        private void Connector_OnToolChange(object sender, ToolChangedExEventArgs e)
        {
            // The tool is stored and pushed to the overlays later through MainThreadInvoker, not
            // inside the connector's event call.
            MainThreadInvoker.BeginInvoke(new Action(() =>
            {
                _currentTool = e.Tool;
                foreach (WindowOverlay overlay in _overlays.Values.OfType<WindowOverlay>())
                    overlay.SetTool(e.Tool);
            }));
        }

        /// <summary>Every mouse down closes the overlays' open menus and marks a Convert to Text click.</summary>
        private void MouseHook_GlobalMouseDown(object sender, GlobalMouseEventArgs e)
        {
            foreach (WindowOverlay overlay in _overlays.Values.OfType<WindowOverlay>())
                overlay.GlobalMouseDown(e.MousePoint);
        }

        /// <summary>While a capture runs the overlays' menus are hidden.</summary>
        private void ScreenCapture_ScreenCaptureStateChanged(object sender, ScreenCaptureLib.ScreenCaptureStateEventArgs e)
        {
            foreach (WindowOverlay overlay in _overlays.Values.OfType<WindowOverlay>())
                overlay.CaptureStateChanged(e.CaptureState == ScreenCaptureLib.ScreenCaptureState.CAPTURE_STARTING);
        }

        public IOverlay GetOverlayForWindow(IntPtr hWnd)
        {
            IOverlay overlay;
            // Looks first by application window, then by the overlay's own window; a zero handle
            // never matches by the second route.
            if (_overlays.TryGetValue(hWnd, out overlay))
                return overlay;
            return _overlays.Values.FirstOrDefault(o => o.GetWindowHandle() == hWnd && hWnd != IntPtr.Zero);
        }

        /// <summary>The application window under an overlay window; any other window is its own target.</summary>
        public IntPtr GetOverlayTargetWindow(IntPtr hWnd)
        {
            // A reverse lookup: if hWnd is some overlay's window, the covered application window
            // is returned; otherwise hWnd comes back unchanged.
            foreach (KeyValuePair<IntPtr, IOverlay> entry in _overlays)
            {
                if (entry.Value.GetWindowHandle() == hWnd && hWnd != IntPtr.Zero)
                    return entry.Key;
            }
            return hWnd;
        }

        public void SetAllOverlayModes(OverlayMode mode)
        {
            foreach (IOverlay overlay in _overlays.Values)
                overlay.SetOverlayMode(mode);
            // Notes take the mode as well as window overlays.
            foreach (SMARTNote note in _notes.Values)
                note.SetOverlayMode(mode);
        }

        /// <summary>
        /// Drops the overlays of the process (after it was added to or removed from the excluded
        /// programs); the next time one of its windows comes to the front it gets the overlay the
        /// exclusion list gives.
        /// </summary>
        public void RemoveOverlaysByRequest(IProcessInfo process)
        {
            // The window name goes into the match only for modern apps; for other programs it is
            // null and only the process name is set.
            ProcessInfo match = new ProcessInfo(process.ProcessName, ProcessInfo.IsModernApp(process) ? process.WindowName : null);
            // The matching handles are copied to a list first, because the loop removes them from
            // _processes.
            foreach (IntPtr hWnd in _processes.Where(p => match.Matches(p.Value)).Select(p => p.Key).ToList())
            {
                _overlays[hWnd].Close();
                _overlays.Remove(hWnd);
                _processes.Remove(hWnd);
            }
        }

        public void OverlayInkStateChanged(IntPtr hWnd, bool bHasInk)
        {
            Logger.Log(LogLevel.Info, "OverlayManager", "Window {0} {1} ink", hWnd, bHasInk ? "has" : "has no");
        }

        #endregion

        #region Notes

        /// <summary>Opens a note of the default size centred on the screen point (pixels).</summary>
        public SMARTNote OpenNote(int pointerId, Point ptScreen)
        {
            // The screen point is divided by the DPI scale, so the frame is in WPF units. For a
            // 300 by 200 note at (500, 400), the frame starts at (350, 300).
            Point pt = DPIUtils.DivideByDPI(ptScreen);
            Rect frame = new Rect(pt.X - NoteConstants.NoteDefaultWidth / 2, pt.Y - NoteConstants.NoteDefaultHeight / 2,
                NoteConstants.NoteDefaultWidth, NoteConstants.NoteDefaultHeight);
            SMARTNote note = new SMARTNote(this, frame);
            note.PointID = pointerId;
            // The note's handle exists only once it has loaded, so registration waits for Loaded;
            // Closed removes the note by that handle.
            note.Loaded += (s, e) => NewNoteWindowCreated(pointerId, note.HWND);
            note.Closed += (s, e) => _notes.Remove(note.HWND);
            note.Show();
            return note;
        }

        public void NewNoteWindowCreated(int pointerId, IntPtr hWnd)
        {
            // The note is found among the application's open windows by handle; if none matches,
            // nothing is registered but the log line is still written.
            SMARTNote note = Application.Current.Windows.OfType<SMARTNote>().FirstOrDefault(n => n.HWND == hWnd);
            if (note != null)
                _notes[hWnd] = note;
            Logger.Log(LogLevel.Info, "OverlayManager", "Note {0} for pointer {1}", hWnd, pointerId);
        }

        #endregion

        #region Board

        public SBSDKConnector GetSBSDKConnector()
        {
            return _connector;
        }

        public PrivilegedAccessClient GetPrivilegedAccessClient()
        {
            return _privilegedAccessClient;
        }

        public InkTool GetToolForPointerId(int pointerId)
        {
            return _connector.GetToolForPointerId(pointerId);
        }

        public InkTool GetPenToolForPointerId(int pointerId)
        {
            return _connector.GetPenToolForPointerId(pointerId);
        }

        public int GetBoardIdFromPointerId(int pointerId)
        {
            return _connector.GetBoardIdFromPointerId(pointerId);
        }

        public bool SupportsTouchRecognition(int boardNum)
        {
            return _connector.SupportsTouchRecognition(boardNum);
        }

        public bool SupportsTouchInput(int boardNum)
        {
            return _connector.SupportsTouchInput(boardNum);
        }

        public bool SupportsPenId(int boardNum)
        {
            return _connector.SupportsPenId(boardNum);
        }

        public event ToolChangedExHandler OnToolChange
        {
            add { _connector.OnToolChange += value; }
            remove { _connector.OnToolChange -= value; }
        }

        public event BoardNumberChangeHandler BoardNumberChanged
        {
            add { _connector.BoardNumberChanged += value; }
            remove { _connector.BoardNumberChanged -= value; }
        }

        public event CalligraphicInkChangeHandler CalligraphicInkChanged
        {
            add { _connector.CalligraphicInkChanged += value; }
            remove { _connector.CalligraphicInkChanged -= value; }
        }

        public void SetSBSDKTool(InputType inputType, ToolType tool, int width = 0, Color color = new Color(), bool isHighlighter = false)
        {
            _connector.SetSBSDKTool(inputType, tool, width, color, isHighlighter);
        }

        public void SetSBSDKToolEx(int boardId, InputType inputType, ToolType tool, int width = 0, Color color = new Color(), bool isHighlighter = false)
        {
            _connector.SetSBSDKToolEx(boardId, inputType, tool, width, color, isHighlighter);
        }

        public void SetSBSDKToolFromXML(int boardNum, string xmlTool)
        {
            _connector.SetSBSDKToolFromXML(boardNum, xmlTool);
        }

        /// <summary>
        /// Gives the rest of the pointer's contact its own tool (pointer_id in the tool XML), e.g. the
        /// select tool that lets a contact on an overlay through to the window below.
        /// </summary>
        public void SetToolForInputStream(int pointerId, ToolType tool, int width = 0, Color color = new Color(), bool isHighlighter = false)
        {
            // Builds the tool's XML, marks SMART Ink as its source, adds the pointer id, and sends
            // it to the board that the pointer belongs to.
            _connector.SetSBSDKToolFromXML(_connector.GetBoardIdFromPointerId(pointerId), ToolManagerHelper.SetPointerId(
                ToolManagerHelper.SetSourceAsSMARTInk(InkTool.FromProperties(tool, width, color, false).ToXML()), pointerId));
        }

        public bool GetBoardDriversCalligraphicInkSetting()
        {
            return _connector.GetBoardDriversCalligraphicInkSetting();
        }

        public Color GetPenHWColorFromPointerId(int pointerId)
        {
            return _connector.GetPenHWColorFromPointerId(pointerId);
        }

        public BrushPatternMap GetBrushPatternMap(int pointerId)
        {
            // Every pointer id gets the same single map.
            return _brushPatternMap;
        }

        public BrushPatternMap GetPatternMap(int pointerId)
        {
            return GetBrushPatternMap(pointerId);
        }

        /// <summary>A HID or mouse pointer went down in a window of this program (a note): its toolbars follow.</summary>
        public void HIDOrMouseContactDown(int boardId, int pointerId, IntPtr hWnd, Point pt)
        {
            _toolbars.HandleOnPointerDownDispatch(boardId, pointerId, hWnd, pt);
        }

        public void SendTextInput(string s)
        {
            _privilegedAccessClient.SendTextInput(s);
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, System.Drawing.Point ptScreen)
        {
            _privilegedAccessClient.SendMouseInput(flags, ptScreen);
        }

        public void SendMouseInput(SendInputUtils.MouseEventFlags flags, Point ptScreen)
        {
            _privilegedAccessClient.SendMouseInput(flags, ptScreen);
        }

        #endregion

        #region Pointer downs (ITouchMonitor)

        public void AddPointerDownListener(Action<int, int, IntPtr, Point, ToolbarWindowInfo> listener)
        {
            // Wraps the Action in the delegate type the toolbars take.
            AnyWindowTouched handler = (boardId, pointerId, hWnd, pt, info) => listener(boardId, pointerId, hWnd, pt, info);
            // Stored only if the toolbars accept it, so a later removal affects only registered
            // listeners.
            if (_toolbars.AddPointerDownListener(handler))
                _listeners[listener] = handler;
        }

        public void RemovePointerdownListener(Action<int, int, IntPtr, Point, ToolbarWindowInfo> listener)
        {
            AnyWindowTouched handler;
            if (_listeners.TryGetValue(listener, out handler))
            {
                _toolbars.RemovePointerDownListener(handler);
                _listeners.Remove(listener);
            }
        }

        #endregion

        #region Programs and add-ins

        /// <summary>The foreground window of the display covers the whole display (a slide show, say).</summary>
        public bool IsFullScreenToolRunning(string displayId, out IntPtr hWnd)
        {
            ForegroundWindowEventArgs e;
            // An unknown display, or a foreground window that is not full screen, gives false with
            // a zero handle.
            if (_foreground.TryGetValue(displayId ?? "", out e) && e.IsFullScreenToolWindow)
            {
                hWnd = e.ForegroundWindow;
                return true;
            }
            hWnd = IntPtr.Zero;
            return false;
        }

        public bool IsNotebookRunning()
        {
            return IsProcessRunning("Notebook");
        }

        public bool IsAddinEnabledOfficeRunning()
        {
            return ToolSet.IsOfficeRunning();
        }

        private static bool IsProcessRunning(string name)
        {
            Process[] processes = Process.GetProcessesByName(name);
            foreach (Process process in processes)
            {
                // Each Process object is disposed at once; the array length still gives the count
                // afterwards.
                process.Dispose();
            }
            return processes.Length > 0;
        }

        /// <summary>The maker's other programs are not part of this code base; they are never running here.</summary>
        public bool IsOrientRunning()
        {
            return false;
        }

        public bool IsMPRunning()
        {
            return false;
        }

        /// <summary>The Office add-ins take no messages from this program here; the message is logged.</summary>
        public void SendAddinMessage(IntPtr m_hWndAttached, Dictionary<string, string> messageData, bool hWndIsFullScreenWnd)
        {
            Logger.Log(LogLevel.Info, "OverlayManager", "Add-in message to {0}: {1}", m_hWndAttached,
                string.Join(";", messageData.Select(kv => kv.Key + "=" + kv.Value)));
        }

        public void AskAddinToShowPenToolRibbon(int boardId)
        {
            Logger.Log(LogLevel.Info, "OverlayManager", "Add-in asked to show the pen tools of board {0}", boardId);
        }

        public void RequestShutdownSMARTInk()
        {
            // Queued on the dispatcher, so shutdown starts after the current call returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => Application.Current.Shutdown()));
        }

        #endregion
    }
}
