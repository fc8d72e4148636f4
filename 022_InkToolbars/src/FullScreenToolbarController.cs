/*
 * Keeps one generic full-screen toolbar per display in step with the presentation windows that are
 * full screen on that display. SetFullScreenState and SetFullScreenInfo register or drop
 * presentation windows in a list guarded by _presentationLockObject, and the last entry for a
 * display counts as the front-most window. Foreground-window events move entries to the end of
 * that list. Pen-tray and tool-change events from the SBSDK connector are re-posted to the main
 * thread, where they show, hide or re-tool toolbars through the shared ToolbarMapper. Tool choices
 * made on a toolbar are sent back to each board as XML, and Shutdown detaches the handlers the
 * constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using InkToolbars.View.FullScreenToolbar;
using DraveZo;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using DraleRix;
using DraleRix.Events;
using SMARTInkWindowTracker;
using RalsaTra;
using SMARTInkWindowTracker.Events;

namespace InkToolbars
{
    /// <summary>
    /// Toolbar window work is done on the main thread: the connector handlers re-post themselves
    /// through MainThreadInvoker, and DisplaySettingsChanged schedules its z-order pass there as
    /// well.
    /// </summary>
    public class FullScreenToolbarController
    {
        private IOverlayHelper _helper;
        private ToolbarSize _toolbarSize;
        private DisplayUtils _displayUtils;
        private const double ToolbarPositionFromBottom = 150; // 150 pixels from bottom of available screen
        private const double FULLSCREENTOOLBAR_LEFT_POS = 10; //10 pixels border from left of the screen
        /// <summary>
        /// Holds the last non-ink foreground window reported for each display id. Entries are
        /// overwritten on every report and never removed, and a zero handle is stored as well.
        /// </summary>
        private Dictionary<string, IntPtr> _foregroundWindowsForDisplay = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Guards _currentPresentations. GetPresentationState takes it again while callers already
        /// hold it; Monitor locks are re-entrant, so this nesting does not block.
        /// </summary>
        private object _presentationLockObject = new object();
        /// <summary>
        /// Order matters here: the last entry whose DisplayId matches is treated as the front-most
        /// presentation on that display. AddFullScreenWindowForDisplay keeps at most one entry per
        /// window handle.
        /// </summary>
        private List<FullScreenPresentationState> _currentPresentations = new List<FullScreenPresentationState>();
        private ToolbarMapper _toolbarMapper;
        /// <summary>
        /// Keyed by board id, then by pointer id. It stores the x position recorded the first time
        /// a pen with that pointer id left the tray; later lifts keep the first value.
        /// </summary>
        private Dictionary<Int32, PointerIdXPositionMap> _pointerIdToXPositionMap = new Dictionary<int, PointerIdXPositionMap>();
        /// <summary>
        /// Pointer ids of pens lifted while a presentation was front-most, with the newest at the
        /// end. The tool-change handler uses the last entry to replace an erase tool.
        /// </summary>
        private List<Int32> _liftedPens = new List<Int32>();
        private ToolbarController _toolbarController;

        /// <summary>
        /// The toolbar mapper and the connector must already exist, because the constructor hooks
        /// their events at once. Shutdown removes the tool-change, foreground-window and pen-tray
        /// handlers.
        /// </summary>
        public FullScreenToolbarController(IOverlayHelper helper, ToolbarController toolbarController)
        {
            _helper = helper;
            _displayUtils = new DisplayUtils();
            _toolbarController = toolbarController;
            _toolbarMapper = toolbarController.Mapper;
            _toolbarMapper.ShouldRemoveToolbar += _toolbarMapper_ShouldRemoveToolbar;
            
            // If the setting is absent, _toolbarSize keeps the enum's default value. A boxed value
            // of any type other than the enum or its underlying type makes the cast throw.
            var s = Settings.GetSettingValue(null, "SizeOverride");
            if (s != null)
            {
                _toolbarSize = (ToolbarSize)s;
            }
            

            _displayUtils.Init("InkToolbars", "Toolbar", _toolbarSize);

            // These three subscriptions, including the pen-tray one added by
            // InitializePenTrayHandling, are undone in the same order by Shutdown.
            _helper.GetSBSDKConnector().OnToolChange += connector_OnToolChange;
            WindowMonitor.GetInstance().NonInkForegroundWindow += FullScreenToolbarController_ForegroundWindow;
            this.InitializePenTrayHandling();
        }

        /// <summary>
        /// The tool-selection handler is detached before the window is hidden, so a removed toolbar
        /// stops sending tool changes to the boards. Toolbars of other kinds are ignored.
        /// </summary>
        private void _toolbarMapper_ShouldRemoveToolbar(object sender, Events.ShouldRemoveToolbarEventArgs e)
        {
            FullScreenToolbarWindow fscToolbar = e.Toolbar as FullScreenToolbarWindow;

            if (fscToolbar != null)
            {
                fscToolbar.FSToolbarToolSelectedWithXML -= fstoolbar_ToolbarToolSelectedWithXML;
                fscToolbar.HideToolbar();
            }
        }

        public void Shutdown()
        {
            _helper.GetSBSDKConnector().OnToolChange -= connector_OnToolChange;
            WindowMonitor.GetInstance().NonInkForegroundWindow -= FullScreenToolbarController_ForegroundWindow;
            this.ResetPenTrayHandling();
            
            // After detaching the events, every full-screen toolbar the mapper still holds is shut
            // down. Toolbars the mapper has already dropped are not visited.
            foreach (FullScreenToolbarWindow tb in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {
                tb.Shutdown();
            }

        }



        /// <summary>
        /// Only flags the toolbars. The next ShowFullScreenToolbar for a flagged toolbar recomputes
        /// its position from the display's working area instead of reusing the current one.
        /// </summary>
        public void DisplaySettingsChanging()
        {
            Logger.Log(LogLevel.Debug, "FullScreenToolbarController", "DisplaySettingsChanging - preparing for display change");

            foreach (FullScreenToolbarWindow tb in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {

                tb.MarkForPositionRecalculation();
            }
        }

        //when an external monitor was added, need to check if a presentation is running and if it should go on to 
        //the new external monitor instead of the monitor it was in when the presentation was started.
        public void DisplaySettingsChanged()
        {
            Logger.Log(LogLevel.Debug, "FullScreenToolbarController", "DisplaySettingsChanged - display change completed, updating toolbars");

            // Display ids are refreshed first, so the show loop below works on the displays the
            // presentation windows now cover.
            RefreshPresentationStateDisplayIds();

            lock (_presentationLockObject)
            {
                foreach (var presentation in _currentPresentations)
                {
                    // Entries with a zero handle or no known display are skipped, because they
                    // have no display to show toolbars on.
                    if (presentation.HWND != IntPtr.Zero && !String.IsNullOrEmpty(presentation.DisplayId))
                    {
                        // Show and reposition toolbars for this presentation's final display
                        _toolbarController.ShowAndHideAppropriateToolbarsForDisplay(presentation.DisplayId, true);
                    }
                }
            }


            // The z-order pass runs about half a second later on the main thread. By then the show
            // calls above have returned, so it also reorders the toolbars they just showed.
            Task.Delay(TimeSpan.FromMilliseconds(500)).ContinueWith(_ =>
            {
                MainThreadInvoker.BeginInvoke(new Action(() =>
                {
                    BringToolbarsToTop();
                    Logger.Log(LogLevel.Debug, "FullScreenToolbarController", "DisplaySettingsChanged - toolbar z-order updated");
                }));
            });
        }

		/// <summary>
		/// Recomputes each presentation's display from its window rectangle. When the display
		/// changes, the generic toolbar moves with it. For example, a presentation moving from
		/// display A to display B takes A's toolbar along; any different toolbar already filed
		/// under B is removed and hidden, so B ends up with a single generic toolbar.
		/// </summary>
		private void RefreshPresentationStateDisplayIds()
        {
            lock (_presentationLockObject)
            {
                foreach (var presentation in _currentPresentations)
                {
                    if (presentation.HWND != IntPtr.Zero)
                    {
                        String newDisplayId = DisplayMapper.MapRectToDisplay(NativeInteropHelpers.GetWindowRectEx(presentation.HWND, null));
                        // An empty result, such as a window that covers no display, leaves the
                        // stored display id unchanged.
                        if (!String.IsNullOrEmpty(newDisplayId) && presentation.DisplayId != newDisplayId)
                        {
                            String oldDisplayId = presentation.DisplayId;
                            Logger.Log(LogLevel.Debug, "FullScreenToolbarController", "RefreshPresentationStateDisplayIds - updating presentation hWnd={0} from display {1} to {2}", presentation.HWND, oldDisplayId, newDisplayId);
                            presentation.DisplayId = newDisplayId;

                            // Also move the FSC toolbar. ShowAndHideAppropriateToolbarsForDisplay won't remove it from the
                            var oldFsToolbar = _toolbarMapper.GetToolbar(oldDisplayId, ToolbarType.FSGeneric) as FullScreenToolbarWindow;
                            // If no toolbar exists on the old display, only a log line is written.
                            // The presentation's display id has already been updated above.
                            if (oldFsToolbar != null)
                            {
                                var newFsToolbar = _toolbarMapper.GetToolbar(newDisplayId, ToolbarType.FSGeneric) as FullScreenToolbarWindow;

                                
                                // this is not the default toolbar that will be created because the new display doesn't have a presentation, 
                                // it seems like the WindowMonitor fires a IsFullScreenActive event before HBoardChanged event, so if we don't
                                // remove this toolbar from the dictionary, the HBoardChanged event will find it in the dict instead of
                                //creating a new one, and the toolbar will be later removed because of changing display.
                                if (newFsToolbar != null && newFsToolbar != oldFsToolbar)
                                {
                                    this._toolbarMapper.RemoveToolbar(newFsToolbar);
                                    newFsToolbar.HideToolbar();
                                }

                                // The toolbar is taken out of the mapper before its DisplayId
                                // changes and added back afterwards. It is flagged so its next
                                // show is placed from the new display's working area.
                                this._toolbarMapper.RemoveToolbar(oldFsToolbar);
                                oldFsToolbar.DisplayId = newDisplayId;
                                oldFsToolbar.MarkForPositionRecalculation();
                                this._toolbarMapper.AddToolbar(ToolbarType.FSGeneric, oldFsToolbar);
                            }
                            else
                            {
                                Logger.Log(LogLevel.Debug, "FullScreenToolbarController", "RefreshPresentationStateDisplayIds - no toolbar found on old display {0}", oldDisplayId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toolbars are ordered per display. Where a full-screen tool runs on a toolbar's display,
        /// the toolbar drops its topmost flag and sits directly behind that tool's window;
        /// otherwise it becomes topmost and moves to the top.
        /// </summary>
        public void BringToolbarsToTop()
        {
            foreach(var toolbar in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {
                IntPtr fullscreenHandle = IntPtr.Zero;
                var isFullScreenToolRunning = _helper.IsFullScreenToolRunning(toolbar.DisplayId, out fullscreenHandle);

                if (!isFullScreenToolRunning)
                {
                    toolbar.Topmost = true;
                    NativeInteropHelpers.MoveToTopOfZOrder(toolbar.WindowHandle);
                }
                else 
                {
                    toolbar.Topmost = false;
                    NativeInteropHelpers.MoveBehindWindow(toolbar.WindowHandle, fullscreenHandle);
                }
            }
        }

        /// <summary>
        /// This is an iterator, so each toolbar is hidden only when the caller enumerates it.
        /// Calling the method without enumerating the result hides nothing.
        /// </summary>
        public IEnumerable<IScreenCaptureLaucher> HideToolbarsForCapture()
        {
            foreach (var toolbar in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {
                toolbar.HideForCapture();
                yield return toolbar;
            }
        }

        /// <summary>
        /// Only toolbars the mapper still holds and that appear in the list are restored. A listed
        /// toolbar the mapper has since dropped is not restored here.
        /// </summary>
        public void RestoreToolbarsHiddenForCapture(List<IScreenCaptureLaucher> hiddenToolbars)
        {
            foreach (var toolbar in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {
                if(hiddenToolbars.Contains(toolbar))
                {
                    toolbar.RestoreFromHidingForCapture();
                }
            }
        }

        /// <summary>
        /// Returns false when the board id is -1 or its rectangle maps to no display. Otherwise it
        /// registers or unregisters the window and returns true.
        /// </summary>
        public bool SetFullScreenState(IntPtr hWnd, int boardId, bool isFullScreen)
        {
            Logger.Log(LogLevel.Trace, "FullScreenToolbarController", "SetFullScreenState hWnd={0} boardId={1} isFullScreen={2}", hWnd, boardId, isFullScreen);
            if(boardId == -1)
            {          
                return false;
            }
            else if (isFullScreen)
            {
                return OnFullScreenBegin(boardId, hWnd);
            }
            else
            {
                return OnFullScreenEnd(boardId, hWnd);
            }
        }

        private bool OnFullScreenBegin(int boardId, IntPtr hWnd)
        {
            // The display comes from the board's rectangle, not from the window's own rectangle.
            var displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(boardId));
            if(String.IsNullOrEmpty(displayId))
            {
                return false;
            }

            AddFullScreenWindowForDisplay(displayId, hWnd);

            return true;
        }

        private bool OnFullScreenEnd(int boardId, IntPtr hWnd)
        {
            var displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(boardId));
            if (String.IsNullOrEmpty(displayId))
            {
                return false;
            }

            // Removal goes by window handle, so the same window is dropped even if it was
            // registered under another display.
            RemoveFullScreenWindowForDisplay(displayId, hWnd);

            int nCountOfWindowsForDisplay = CountOfFullScreenWindowsForDisplay(displayId);
            // The generic toolbar is taken down only when the last presentation on the display
            // ends. For example, with two presentations open, ending one leaves the toolbar up.
            if (nCountOfWindowsForDisplay == 0)
            {
                var toolbar = _toolbarMapper.GetToolbar(displayId, ToolbarType.FSGeneric) as FullScreenToolbarWindow;
                if (toolbar != null)
                {
                    _toolbarMapper.RemoveToolbar(toolbar);
                    toolbar.HideToolbar();
                }

                // Passing false lets the other toolbar logic restore the display's non-full-screen
                // toolbars.
                _toolbarController.ShowAndHideAppropriateToolbarsForDisplay(displayId, false);
            }

            return true;
        }

        /// <summary>
        /// Board id -1 is ignored. The page numbers are pushed to every full-screen toolbar on the
        /// board's display, and then stored with the presentation, for example 10 pages with page 3
        /// current.
        /// </summary>
        public void SetFullScreenInfo(IntPtr hWnd, int boardId, int totalPageCount, int currentPageNumber)
        {
            Logger.Log(LogLevel.Trace, "FullScreenToolbarController", "SetFullScreenInfo hWnd={0} boardId={1} totalPageCount={2} currentPageNumber={3}", hWnd, boardId, totalPageCount, currentPageNumber);
            if (boardId != -1)
            {
                var displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(boardId));
               _toolbarController.ShowAndHideAppropriateToolbarsForDisplay(displayId, true);

                foreach (var toolbar in _toolbarMapper.AllToolbarsForDisplay(displayId))
                {
                    FullScreenToolbarWindow fsToolbar = toolbar as FullScreenToolbarWindow;
                    if (fsToolbar != null)
                    {
                        fsToolbar.FullScreenHandle = hWnd;
                        fsToolbar.fullScreenToolbarCtrl.SetFullScreenInfo(totalPageCount, currentPageNumber);
                    }
                }

                // update page state
                var presentationState = this.GetPresentationState(hWnd);
                // Only a window already registered through SetFullScreenState gets stored page
                // state. Marking it integration-enabled is what makes the pen-tray handler count
                // it.
                if (presentationState != null)
                {
                    presentationState.IntegrationEnabled = true;
                    presentationState.SetPageState(totalPageCount, currentPageNumber);
                }
            }
        }

        /// <summary>
        /// The toolbar is shown for the front-most presentation on the display, or with a zero
        /// handle when the display has none. No tool is passed, so the current tool is left as it
        /// is.
        /// </summary>
        internal void ShowToolbar(string displayId, ToolbarType tt, ToolbarSize size)
        {
            IntPtr hWndFrontMost = this.GetFrontMostFullScreenWindowForBoard(displayId);
            this.ShowFullScreenToolbar(displayId, tt, null, hWndFrontMost);

        }

        #region FSToolbar

        /// <summary>
        /// The new window is added to the mapper straight away, so later GetToolbar calls for this
        /// display and type reuse it rather than create another one.
        /// </summary>
        private FullScreenToolbarWindow CreateFullScreenToolbar(IntPtr hWnd, ToolbarType tt, string displayId)
        {
            FullScreenToolbarWindow fullScreenToolbar = new FullScreenToolbarWindow(_helper, hWnd);
            fullScreenToolbar.ToolbarType = tt;
            fullScreenToolbar.DisplayId = displayId;
            fullScreenToolbar.FSToolbarToolSelectedWithXML += fstoolbar_ToolbarToolSelectedWithXML;
            fullScreenToolbar.UpdateComponentSize(_displayUtils, _toolbarSize);
            _toolbarMapper.AddToolbar(tt, fullScreenToolbar);
            return fullScreenToolbar;
        }

        /// <summary>
        /// Reuses or creates the toolbar, applies the tool and page info, works out a position,
        /// nudges it clear of other visible toolbars and shows it if the mode setting allows. It
        /// returns true on every path.
        /// </summary>
        private bool ShowFullScreenToolbar(String displayId, ToolbarType toolbarType, InkTool tool, IntPtr hWndFrontMost)
        {
            var fsToolbar = _toolbarMapper.GetToolbar(displayId, toolbarType) as FullScreenToolbarWindow;
            bool toolbarAlreadyExists = false;
            if(fsToolbar != null)
            {
                fsToolbar.FullScreenHandle = hWndFrontMost;
                toolbarAlreadyExists = true;
            }
            else
            {
                fsToolbar = this.CreateFullScreenToolbar(hWndFrontMost, toolbarType, displayId);
            }

            if (tool != null)
            {
                foreach (int boardId in _toolbarMapper.GetBoardsForDisplay(displayId))
                {
                    // For boards without a pen tray that are not Oregon boards, an unknown tool
                    // becomes a selection tool, and the board itself is switched to the erase
                    // tool.
                    if (!BoardInfo.GetInstance().HasPenTray(boardId) && !BoardInfo.GetInstance().IsBoardOregon(boardId) && tool.ToolType == ToolType.stpeUnknown)
                    {
                        tool = new SelectionTool();
                        _helper.SetSBSDKToolEx(boardId, InputType.None, ToolType.Erase, 0, new Color(), false);
                    }
                }

                fsToolbar.SetCurrentTool(tool, -1);
            }

            var state = this.GetPresentationState(hWndFrontMost);
            if (state != null)
            {
                fsToolbar.fullScreenToolbarCtrl.SetFullScreenInfo(state.PageCount, state.PageNumber);
            }

            Point topLeftFSC;
            // A position is computed on first show or after a recalculation flag. Otherwise the
            // toolbar keeps its place and is kept within the screen. Example: working area left 0
            // and bottom 1040, DPI factor 1.5 on both axes, window height 60: left = 0 + 10*1.5 =
            // 15, top = 1040 - 60 - 150*1.5 = 755.
            if (!toolbarAlreadyExists || fsToolbar.NeedsPositionRecalculation())
            {
                System.Drawing.Rectangle workSysDrawRect = DisplayMapper.GetWorkingAreaForDisplayAsRectangle(displayId);
                Rect workingArea = new Rect(workSysDrawRect.Left, workSysDrawRect.Top, workSysDrawRect.Width, workSysDrawRect.Height);

                double ratioX = 1.0;
                double ratioY = 1.0;

                DPIUtils.GetCurrentDisplayDPIFactor(displayId, out ratioX, out ratioY);
                var fullscreentoolbarLeft = workingArea.Left + (FULLSCREENTOOLBAR_LEFT_POS * ratioX);
                var fullscreentoolbarTop = workingArea.Bottom - fsToolbar.GetWindowHeight() - (ToolbarPositionFromBottom * ratioY);

                topLeftFSC = new Point(fullscreentoolbarLeft, fullscreentoolbarTop);

                // Clear the recalculation flag
                if (fsToolbar.NeedsPositionRecalculation())
                {
                    fsToolbar.ClearPositionRecalculationFlag();
                }
            }
            else
            {

                topLeftFSC = fsToolbar.GetTopLeftPosition();
                fsToolbar.CheckScreenBoundaries();
            }

            // Recalc previous toolbar positioning, if they intersect with this toolbar shift to the right
            foreach (FullScreenToolbarWindow recalcToolbarWindow in _toolbarMapper.GetToolbars<FullScreenToolbarWindow>())
            {
                if (recalcToolbarWindow.DisplayId == displayId && recalcToolbarWindow != fsToolbar &&
                    recalcToolbarWindow.IsVisible)
                {
                    Size windowSizeFSC = new Size(recalcToolbarWindow.ActualWidth, recalcToolbarWindow.ActualHeight);
                    Rect windowRectFSC = new Rect(topLeftFSC, windowSizeFSC);
                    Rect windowRectRecalcToolbar = new Rect(recalcToolbarWindow.GetTopLeftPosition(), windowSizeFSC);
                    if (windowRectFSC.IntersectsWith(windowRectRecalcToolbar))
                    {
                        topLeftFSC = new Point(windowRectRecalcToolbar.Right, topLeftFSC.Y);
                    }
                }
            }

            // The mode defaults to ShowToolbar. A stored value is used only if it is a boxed int,
            // and it is tested as flags. Without the ShowToolbar flag the toolbar is still created
            // and positioned but not shown.
            var op = Settings.FullScreenToolbarMode.ShowToolbar;
            var val = Settings.GetSettingValue(null, "FullScreenToolbarMode");
            if (val != null && val is int)
            {
                op = (Settings.FullScreenToolbarMode)(int)val;
            }
            if (op.HasFlag(Settings.FullScreenToolbarMode.ShowToolbar))
            {
                IntPtr fullscreenHandle;
                // The third argument is true when no full-screen tool runs on the display. The out
                // handle from that same call is passed along.
                fsToolbar.ShowToolbar(topLeftFSC.X, topLeftFSC.Y, !_helper.IsFullScreenToolRunning(displayId, out fullscreenHandle), fullscreenHandle.ToInt32());
            }


            Logger.Log(LogLevel.Trace, "FullScreenToolbarController", "+++ Show FullScreenToolbarWindow for displayId={0}, of type {1}", displayId, toolbarType);

            return true;
        }

        public void SetFullScreenToolbarTool(string displayId, ToolbarType toolbarType, InkTool tool)
        {

            // Does nothing if the display has no toolbar of that type. Pointer id 0 is passed with
            // the tool.
            var fsToolbar = _toolbarMapper.GetToolbar(displayId, toolbarType) as FullScreenToolbarWindow;
            if (fsToolbar != null)
            {
                fsToolbar.SetCurrentTool(tool, 0);
            }

        }

        private void AddFullScreenWindowForDisplay(string displayId, IntPtr hWndToAdd)
        {
            lock (_presentationLockObject)
            {
                // A window that is already registered only has its display updated. This keeps at
                // most one entry per handle and keeps its place in the order.
                foreach (var state in _currentPresentations)
                {
                    if (state.HWND == hWndToAdd)
                    {
                        state.DisplayId = displayId;
                        return;
                    }
                }
			    FullScreenPresentationState fullScreenPresentationState = new FullScreenPresentationState(displayId, hWndToAdd, false);

			    _currentPresentations.Add(fullScreenPresentationState);
            }
        }

        private void RemoveFullScreenWindowForDisplay(string displayId, IntPtr hWndToRemove)
        {
            lock (_presentationLockObject)
            {
                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet. Every entry with the handle is removed.
                for (int i = _currentPresentations.Count - 1; i >= 0; i--)
                {
                    if (_currentPresentations[i].HWND == hWndToRemove)
                    {
                        _currentPresentations.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// True only when the last foreground window stored for the display is a registered
        /// presentation. A display with no stored entry is looked up with a zero handle. The match
        /// is by handle only, not by the presentation's display.
        /// </summary>
        public bool IsFullScreenWindowForegroundOnDisplay(string displayId)
        {
            lock (_presentationLockObject)
            {
                IntPtr hWndForeground = IntPtr.Zero;
                if (this._foregroundWindowsForDisplay.ContainsKey(displayId))
                {
                    hWndForeground = this._foregroundWindowsForDisplay[displayId];
                }

                FullScreenPresentationState state = null;
                if (this._currentPresentations.Count > 0)
                {
                    state = this.GetPresentationState(hWndForeground);
                }
                return state != null;
            }
        }

        /// <summary>
        /// With onlyIntegrationEnabled set, only presentations that SetFullScreenInfo has marked
        /// are counted. The pen-tray handler uses this form.
        /// </summary>
        private int CountOfFullScreenWindowsForDisplay(string displayId, bool onlyIntegrationEnabled = false)
        {
            lock (_presentationLockObject)
            {
                if (onlyIntegrationEnabled)
                {
                    return _currentPresentations.Count(x => x.DisplayId == displayId && x.IntegrationEnabled);
                }

                return _currentPresentations.Count(x => x.DisplayId == displayId);
            }
        }

        /// <summary>
        /// Returns the handle of the last matching entry, which the foreground handler keeps
        /// current by moving entries to the end. Returns IntPtr.Zero when the display has no
        /// presentation.
        /// </summary>
        private IntPtr GetFrontMostFullScreenWindowForBoard(string displayId)
        {
            IntPtr hWndFrontMost = IntPtr.Zero;

            lock(_presentationLockObject)
            {
                if (_currentPresentations != null)
                {
                    var states = _currentPresentations.Where(x => x.DisplayId == displayId);
                    if (states != null && states.Count() > 0)
                    {
                        FullScreenPresentationState state = states.Last();

                        if (state != null)
                        {
                            hWndFrontMost = state.HWND;
                        }
                    }
                }
            }

            return hWndFrontMost;
        }
        #endregion

        #region WindowTracker
        /// <summary>
        /// Runs on the caller's thread. The dictionary write happens outside the presentation lock.
        /// </summary>
        private void FullScreenToolbarController_ForegroundWindow(object sender, ForegroundWindowEventArgs e)
        {
            // store the foreground window for window tracker handle
            this._foregroundWindowsForDisplay[e.DisplayId] = e.ForegroundWindow;

            // A zero foreground handle is only stored; no toolbar work follows.
            if(e.ForegroundWindow != IntPtr.Zero)
            {            
               
                FullScreenPresentationState presentationState = null;

                lock (this._presentationLockObject)
                {
                    if(this._currentPresentations.Count > 0)
                    {
                        //Only applies to SActivInspire powerpoint presentations
                        //If regular powerpoint (full screen), the hWindow is fine, don't switch
                        presentationState = GetPresentationState(e.ForegroundWindow);

                        //Show on top
                        if (presentationState != null)
                        {
                            // Moving the entry to the end makes it the front-most presentation for
                            // GetFrontMostFullScreenWindowForBoard.
                            _currentPresentations.Remove(presentationState);
                            _currentPresentations.Add(presentationState);
                        }
                    }
                }

                if (presentationState != null)
                {
                    // The toolbar update runs after the lock is released, and uses the display the
                    // window now covers.
                    UpdateFullScreenHandleInToolbarWindows(presentationState.HWND);
                }

                // If fscount == 0, for now we'll do nothing here, and let SetFullScreenInfo add the toolbar, remove it, and show it as needed.
                if (!(e.IsFullScreenToolWindow || CountOfFullScreenWindowsForDisplay(e.DisplayId) <= 0))
                {
                    // If this is a full screen window (full screen forground window) AND any fullscreen windows
                    // are present then check if we need to remove the open client toolbar. 
                    _toolbarController.ShowAndHideAppropriateToolbarsForDisplay(e.DisplayId, presentationState != null);
                }
            }
        }

        /// <summary>
        /// Returns the first entry with the handle, or null when none matches. Any exception during
        /// the lookup is swallowed and also gives null.
        /// </summary>
        private FullScreenPresentationState GetPresentationState(IntPtr hWnd)
        {
            FullScreenPresentationState statePresentation = null;
            lock(this._presentationLockObject)
            {
                try
                {
                    var states = _currentPresentations.Where(x => x.HWND == hWnd);

                    if (states != null && states.Count() > 0)
                    {
                        statePresentation = states.First();
                    }
                }
				catch (Exception)
				{
				}
            }
            return statePresentation;
        }

        #endregion

        #region Private API

        /// <summary>
        /// The display is taken from the window's current rectangle, not from the stored DisplayId.
        /// A window covering no display changes nothing.
        /// </summary>
        private void UpdateFullScreenHandleInToolbarWindows(IntPtr hWndFrontMost)
        {
            String displayId = DisplayMapper.MapRectToDisplay(NativeInteropHelpers.GetWindowRectEx(hWndFrontMost, null));
            if (String.IsNullOrEmpty(displayId))
            {
                return;
            }

            // get the presentationState for the foreground window
            var presentationState = this.GetPresentationState(hWndFrontMost);
            foreach (var toolbar in _toolbarMapper.AllToolbarsForDisplay(displayId))
            {
                FullScreenToolbarWindow fsToolbar = toolbar as FullScreenToolbarWindow;
                if (fsToolbar != null)
                {
                    fsToolbar.FullScreenHandle = hWndFrontMost;
                    // Toolbars always get the new handle. Page info is sent only when the window
                    // is a registered presentation.
                    if (presentationState != null)
                    {
                        fsToolbar.fullScreenToolbarCtrl.SetFullScreenInfo(presentationState.PageCount, presentationState.PageNumber);
                    }
                }
            }
        }
        #endregion

        #region SBSDK

        private void InitializePenTrayHandling()
        {
            this._helper.GetSBSDKConnector().OnPenTrayEvent += _connector_OnPenTrayEvent;
        }

        private void ResetPenTrayHandling()
        {
            this._helper.GetSBSDKConnector().OnPenTrayEvent -= this._connector_OnPenTrayEvent;
        }

        /// <summary>
        /// True only when the pointer belongs to the given board and the connector reports that pen
        /// out of its tray.
        /// </summary>
        public bool PenOutOfTray(int boardId, Int32 pointerId)
        {
            if (this._helper.GetBoardIdFromPointerId(pointerId) == boardId && this._helper.GetSBSDKConnector().PenOutOfTray(pointerId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The connector's event is re-posted to the main thread, so the work below runs later
        /// there and not on the connector's thread.
        /// </summary>
        private void _connector_OnPenTrayEvent(object sender, PenTrayEventArgs e)
        {
            MainThreadInvoker.BeginInvoke(new PenTrayEventHandler(_connector_OnPenTrayEventInvk), sender, e);
        }

        private void _connector_OnPenTrayEventInvk(object sender, PenTrayEventArgs e)
        {
            BoardInfo boardInfo = BoardInfo.GetInstance();
            var boardSupportsPenId = boardInfo.SupportsPenId(e.BoardId);
            var isGenericPenUp = boardInfo.IsGenericPenUp(e.BoardId);
            // Events from a board whose rectangle maps to no display are dropped before anything
            // is logged.
            String displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
            if (String.IsNullOrEmpty(displayId))
            {
                return;
            }
            int nCountFsWindows = this.CountOfFullScreenWindowsForDisplay(displayId, true);

            // On pen-id boards the color comes from the pointer's hardware color instead of the
            // event's color.
            Color _associatedColor = e.AssociatedColor;
            if (boardSupportsPenId)
            {
                _associatedColor = _helper.GetPenHWColorFromPointerId(e.PointerId);
            }

            Double _startPositionX = e.XPos;

            Logger.Log(LogLevel.Trace, "FullScreenToolbarController", "_connector_OnPenTrayEventInvk: e.BoardId={0} e.PointerId={1} toolType={2} e.IsOutOfTray={3} xPos={4} color={5} boardSupportsPenId={6} countOfFSWindows = {7}", e.BoardId, e.PointerId, e.ToolType, e.IsOutOfTray, _startPositionX, _associatedColor, boardSupportsPenId, nCountFsWindows);

            // With integration-enabled presentations and touch recognition on, lifting a pen, when
            // that is not a contact tool change, switches the board to the erase tool.
            if (nCountFsWindows > 0 && DraleRix.BoardInfo.GetInstance().IsTouchRecognitionEnabled(e.BoardId))
            {
                if (e.IsOutOfTray && !e.IsContactToolChange)
                {
                    this._helper.GetSBSDKConnector().SetSBSDKToolEx(e.BoardId, InputType.None, ToolType.Erase, 0, new Color(), false);
                }
            }

            // Everything below applies only to boards that support pen id.
            if (boardSupportsPenId)
            {
                if (e.IsOutOfTray)
                {
                    // Apart from Dragon boards, a lift whose color is neither opaque red nor
                    // opaque black is logged and ignored: no position is recorded and no toolbar
                    // is shown.
                    if(!_associatedColor.Equals(System.Windows.Media.Color.FromArgb(255, 255, 0, 0))
                        && !_associatedColor.Equals(System.Windows.Media.Color.FromArgb(255, 0, 0, 0))
                        && !DraleRix.BoardInfo.GetInstance().IsBoardDragon(e.BoardId))
                    {
                        // it's too flakey to rely on the color passed up with pen out of tray down event to be correct.
                        Logger.Log(LogLevel.Trace, "FullScreenToolbarController", "Pen Color error: e.BoardId={0} e.PointerId={1} Color={2}", e.BoardId, e.PointerId, _associatedColor);
                        return;
                    }
                    if (!this._pointerIdToXPositionMap.ContainsKey(e.BoardId))
                    {
                        this._pointerIdToXPositionMap[e.BoardId] = new PointerIdXPositionMap();
                    }
                    if (!this._pointerIdToXPositionMap[e.BoardId].ContainsKey(e.PointerId))
                    {
                        var rectBoardPointer = this._helper.GetSBSDKConnector().GetBoardRectFromPointerId(e.PointerId);
                        // An x beyond the right edge of the pointer's board is replaced by the
                        // board's horizontal middle. For example, with Left 0, Right 1920 and x
                        // 2500, the stored value is 960.
                        if (_startPositionX > rectBoardPointer.Right)
                        {
                            _startPositionX = (rectBoardPointer.Left + rectBoardPointer.Right) / 2;
                        }
                        this._pointerIdToXPositionMap[e.BoardId][e.PointerId] = _startPositionX;
                    }
                }

                if (nCountFsWindows > 0)
                {
                    // The front-most presentation for the display is resolved here. The toolbar is
                    // shown only when that window is registered.
                    IntPtr hWndFrontMost = GetFrontMostFullScreenWindowForBoard(displayId);
                    FullScreenPresentationState state = null;
                    if (this._currentPresentations.Count > 0)
                    {
                        state = this.GetPresentationState(hWndFrontMost);
                    }

                    if (e.IsOutOfTray)
                    {
                        InkTool toolFromRules = this._helper.GetToolForPointerId(e.PointerId);
                        //Always use the generic full screen toolbar window when inserts are enabled for a full screen presentation
                        ToolbarType toolbarType = ToolbarType.FSGeneric;

                        // set the toolbar type on this pointerId in the map for the same displayId on other boards
                        this._toolbarMapper.SetPointerIdForToolbarType(displayId, toolbarType, e.BoardId, e.PointerId);

                        if (state != null)
                        {
                            // A pointer is listed at most once, even if the same pen is lifted
                            // several times.
                            if(!_liftedPens.Contains(e.PointerId))
                            {
                                _liftedPens.Add(e.PointerId);
                            }
                            this.ShowFullScreenToolbar(displayId, toolbarType, toolFromRules, hWndFrontMost);
                        }
                    }
                    else if (e.ToolType == ToolType.Erase)
                    {
                        // Find the toolbar window this pointerId goes with
                        FullScreenToolbarWindow toolbar = this._toolbarMapper.FindToolbarForPointerId(displayId, e.BoardId, e.PointerId, true) as FullScreenToolbarWindow;
                        // If it exists and is FSGeneric type it's an insert tool to hide it
                        if (toolbar != null && !isGenericPenUp)
                        {
                            toolbar.HideToolbar();
                            this.ShowFullScreenToolbar(displayId, ToolbarType.FSGeneric, new SelectionTool(), hWndFrontMost);
                            _liftedPens.Clear();
                        }
                        else if(_liftedPens.Contains(e.PointerId))
                        {
                            _liftedPens.Remove(e.PointerId);
                        }
                        // Displays that also have a non-pen-id board get the generic toolbar back
                        // with the selection tool, as long as a presentation is front-most.
                        if (this._toolbarMapper.HasAttachedNonPenIdBoard(displayId) && state != null)
                        {
                            this.ShowFullScreenToolbar(displayId, ToolbarType.FSGeneric, new SelectionTool(), hWndFrontMost);
                        }
                    }
                }
            }
        }


        private Rect GetWindowRect(Window window)
        {
            // RestoreBounds is the normal-state rectangle, so a maximized or minimized window
            // reports its restored size here.
            Rect windowRectDips = window.RestoreBounds;

            // window.RestoreBounds returns system DIP so convert to pixels for comparison
            Rect windowRect = new Rect(windowRectDips.Left * DPIUtils.DPIX, 
                                              windowRectDips.Top * DPIUtils.DPIY, 
                                              windowRectDips.Width * DPIUtils.DPIX, 
                                              windowRectDips.Height * DPIUtils.DPIY);
            return windowRect;
        }

        private List<int> GetAttachedBoardList(Rect windowRect)
        {
            return BoardInfo.GetInstance().WindowLocation(windowRect);
        }
        #endregion

        #region ToolManagerHelpers
        /// <summary>
        /// Only visible generic toolbars with a non-blank XML forward anything. Each board on the
        /// toolbar's display gets its own copy, with the mode metadata set for that board.
        /// </summary>
        private void fstoolbar_ToolbarToolSelectedWithXML(FullScreenToolbarWindow toolbar, string toolChangeXml)
        {
            if(!toolbar.IsVisible)
            {
                return;
            }

            string toolXml = null;

            if (!String.IsNullOrWhiteSpace(toolChangeXml) && toolbar.ToolbarType == ToolbarType.FSGeneric)
            {
                // Get ALL boards for the current display, but we only have to send tools to boards
                // with touch enabled
                IEnumerable<int> boardsForDisplay = this._toolbarMapper.GetBoardsForDisplay(toolbar.DisplayId);
                if (boardsForDisplay.Count() == 0)
                {
                    // The board is deactivated, just send any style/color info using the 
                    // generic pen as the fake boardId
                    toolXml = toolChangeXml + string.Format("  <meta source=\"SMARTInk\" />");
                    this._helper.SetSBSDKToolFromXML(0, toolXml);
                    return;
                }

                InkTool penIdTool = null;
                // When the XML names a pointer id, that pointer's tool mode decides the routing
                // below. Without one, penIdTool stays null and only the fallback can send
                // anything.
                if (toolChangeXml.Contains("pointer_id"))
                {
                    Int32 nPointerId = ToolManagerHelper.GetPointerIDFromToolchange(toolChangeXml);
                    penIdTool = this._helper.GetToolForPointerId(nPointerId);
                }

                foreach (var boardId in boardsForDisplay)
                {
                    bool bSentTool = false;
                    bool isGreyBoard = BoardInfo.GetInstance().IsBoardSP624Pen(boardId);
                    bool isBlackBoard = BoardInfo.GetInstance().IsBoardSP624Touch(boardId);
                    if (penIdTool != null)
                    {
                        bool isPenEnabledBoard = BoardInfo.GetInstance().HasPenTray(boardId) &&
                                                 BoardInfo.GetInstance().SupportsTouchRecognition(boardId);

                        bool isBlackBoardWithTouchTool = isBlackBoard && penIdTool.Mode == "finger";
                        bool isGreyBoardWithPenTool = isGreyBoard && penIdTool.Mode == "pen";

                        // With a pointer tool, the XML goes to boards with a pen tray and touch
                        // recognition, except black boards unless the tool mode is "finger", and
                        // also to grey boards when the mode is "pen". For example, a "pen" tool on
                        // a black board sends nothing here, and the fallback skips black boards
                        // too.
                        if ((isPenEnabledBoard && (!isBlackBoard || // pen or finger on regular penenabled board
                            isBlackBoardWithTouchTool)) ||  // finger on black board
                            isGreyBoardWithPenTool) // pen on grey board
                        {
                            toolXml = ToolManagerHelper.SetMetadataMode(toolChangeXml, penIdTool.Mode);
                            this._helper.SetSBSDKToolFromXML(boardId, toolXml);
                            bSentTool = true;
                        }
                    }

                    // Regular boards that got nothing above receive a finger copy, then a pen copy
                    // unless the XML starts with "<no_tool".
                    if (!bSentTool && // send default tool change if we haven't sent anything yet
                        !isGreyBoard && !isBlackBoard) // for regular boards (if the tool didn't come in with a pointer id)
                    {
                        toolXml = ToolManagerHelper.SetMetadataMode(toolChangeXml, "finger");
                        this._helper.SetSBSDKToolFromXML(boardId, toolXml);
                        
                        // If this is an insert tool, SetSBSDKToolFromXML sent the tool change to ALL boards.
                        // This swallows the finger tool sent previous line
                        if(!toolChangeXml.StartsWith("<no_tool"))
                        {
                            toolXml = ToolManagerHelper.SetMetadataMode(toolChangeXml, "pen");
                            this._helper.SetSBSDKToolFromXML(boardId, toolXml);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-posted to the main thread, as with the pen-tray event.
        /// </summary>
        private void connector_OnToolChange(object sender, ToolChangedExEventArgs e)
        {
            MainThreadInvoker.BeginInvoke(new ToolChangedExHandler(connector_OnToolChangeInvk), sender, e);
        }
        private void connector_OnToolChangeInvk(object sender, ToolChangedExEventArgs e)
        {
            FullScreenToolbarWindow toolbar = null;
            BoardInfo boardInfo = BoardInfo.GetInstance();
            String displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
            // A negative pointer id falls back to the board id for the out-of-tray check.
            var hasPenTrayAndPenGone = boardInfo.HasPenTray(e.BoardId) && _helper.GetSBSDKConnector().PenOutOfTray(e.PointerId >= 0 ? e.PointerId : e.BoardId);
            toolbar = this._toolbarMapper.GetToolbar(displayId, ToolbarType.FSGeneric) as FullScreenToolbarWindow;

            if (toolbar != null)
            {
                // Finger tools reach the toolbar only from boards that tell pen from finger, are
                // not Oregon boards and have no pen out of the tray, or from non-SB contact
                // boards.
                if (e.Tool.Mode == "finger")
                {
                    if ((DraleRix.BoardInfo.GetInstance().CanBoardDistinguishPenAndFinger(e.BoardId) && 
                         !DraleRix.BoardInfo.GetInstance().IsBoardOregon(e.BoardId) &&
                         !hasPenTrayAndPenGone) ||
                        DraleRix.BoardInfo.GetInstance().IsNonSBContactBoard(e.BoardId))
                    {
                        toolbar.SetCurrentTool(e.Tool, e.PointerId);
                    }
                }
                else
                {
                    InkTool toolFromBoard = e.Tool;
                    Int32 pointerId = e.PointerId;
                    // An erase tool while pens are lifted shows the last lifted pen's tool
                    // instead. For example, if pens 5 and then 7 were lifted, pointer 7's tool is
                    // shown with pointer id 7.
                    if (toolFromBoard.ToolType == ToolType.Erase && _liftedPens.Count() > 0)
                    {
                        int lastPosition = _liftedPens.Count - 1;
                        toolFromBoard = this._helper.GetToolForPointerId(_liftedPens[lastPosition]);
                        pointerId = _liftedPens[lastPosition];
                    }
                    toolbar.SetCurrentTool(toolFromBoard, pointerId);
                }
            }
        }
        #endregion
    }
}
