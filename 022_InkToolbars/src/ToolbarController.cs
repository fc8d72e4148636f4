/*
 * Decides which ink toolbar windows each display should show, and keeps them placed, sized,
 * stacked and supplied with the right tool as boards, pens, displays, foreground windows and
 * screen captures change. Connector, tracker and monitor callbacks are posted to the UI thread
 * through MainThreadInvoker before they touch any window. Windows are created on demand by
 * CreateOrFindExtendedToolbarWindow and are held only in the shared ToolbarMapper. A board-mapping
 * or display change hides every toolbar at once, and a delayed pass of
 * ShowAppropriateToolbarsForAllDisplays shows them again; _waitingToCompleteDisplayChange links
 * the two steps, so a burst of changes gives one hide-and-show cycle. Every show goes through
 * ConfigureAndShowToolbar and ShouldBeTopMost, which combine saved positions, board-derived sizes,
 * the full-screen controller and tracked foreground handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using InkToolbars.Events;
using InkToolbars.PositionStorage;
using InkToolbars.Tracker;
using InkToolbars.View;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.Dialogs;
using InkToolbars.View.FullScreenToolbar;
using InkToolbars.View.InkToolbar;
using InkToolbars.View.Splash;
using ScreenCaptureLib;
using DraveZo;
using DraveZo.Tracker;
using DraleRix;
using DraleRix.Events;
using SMARTInkWindowTracker;
using RalsaTra;
using SMARTInkWindowTracker.Events;

namespace InkToolbars
{
    public partial class ToolbarController : ToolbarWindowInfo
    {
        /// <summary>
        /// Win32 lookup by window class and title, used once in the constructor to find the
        /// desktop's Program Manager window; Win32 returns IntPtr.Zero when no window matches.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string sClassName, string sWindowName);

        /// <summary>
        /// Raised by UpdateBoardMappingWithNotification after every remap, whether or not the
        /// mapper reported a change.
        /// </summary>
        public event EventHandler ToolbarMappingUpdated;
        /// <summary>Raised after each pass that shows each display the toolbars it should have.</summary>
        public event EventHandler ToolbarsShown;

        /// <summary>
        /// Overlay helper received by the constructor. It supplies the SDK connector and the
        /// pointer-to-board and pointer-to-tool lookups, and it is handed to every
        /// ExtendedToolbarWindow this class creates.
        /// </summary>
        private IOverlayHelper _helper;
        /// <summary>
        /// Holds default(ToolbarSize) unless the SizeOverride setting exists. It drives the display
        /// resources, the splash screen and the dialogs, while the per-display toolbar sizes come
        /// from GetMaxScaledToolbarSize instead.
        /// </summary>
        private ToolbarSize _toolbarSize;

        /// <summary>
        /// Dispatcher of the thread that ran the constructor; ResetToolbarPositions checks it to
        /// decide whether it can work directly or must re-post itself.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// One idle timer shared by every toolbar window created here, with its timeout read from
        /// the doubleTimeToIdleMs resource.
        /// </summary>
        private IdleManager _idleManager;
        private DisplayUtils _displayUtils;
        /// <summary>
        /// Stays null until SetFullScreenController is called. ShowHideFingerToolbar,
        /// ShowHideGenericToolbar and the full-screen branch of UpdateAndShowToolbarOnDisplay call
        /// it without a null check, so the controller must be set before those paths run.
        /// </summary>
        private FullScreenToolbarController _fsController;
        /// <summary>
        /// Source of pointer-down notifications, routed to HandleOnPointerDownDispatch. It is also
        /// passed to each new toolbar window, and outside listeners attach to it through
        /// AddPointerDownListener.
        /// </summary>
        private PointerDownWindowTracker _pointerDownWindowTracker;

        /// <summary>
        /// The single record of which toolbar windows exist, keyed by display and ToolbarType.
        /// Windows are added in CreateOrFindExtendedToolbarWindow and removed in toolbar_Closed.
        /// </summary>
        private ToolbarMapper _toolbarMapper;
        private const double FULLSCREENTOOLBAR_LEFT_POS = 10.0;
        /// <summary>
        /// Stores toolbar positions as fractions of a display's working area. It is read by
        /// GetSavedPosition, cleared by ResetToolbarPositions and handed to each toolbar in
        /// ConfigureAndShowToolbar.
        /// </summary>
        private IPositionStorage _positionStorage;

        /// <summary>
        /// Handle of the desktop's Program Manager window found at construction; stays IntPtr.Zero
        /// when FindWindow finds nothing.
        /// </summary>
        private IntPtr _programManagerWindow;

        /// <summary>
        /// Construction order matters. The display utilities are initialised before any resource is
        /// read from them, and the pen-tray handlers are subscribed before the first board-mapping
        /// pass. The connector's board-number handler runs synchronously at the end, which builds
        /// the initial mapping and starts the first hide-then-show cycle.
        /// </summary>
        public ToolbarController(IOverlayHelper helper)
        {
            _helper = helper;
            _displayUtils = new DisplayUtils();
            _toolbarMapper = new ToolbarMapper();
            _toolbarMapper.ShouldRemoveToolbar += _toolbarMapper_ShouldRemoveToolbar;

            // The stored value is cast straight to ToolbarSize; when the setting is missing,
            // _toolbarSize keeps its default value.
            object oSize = Settings.GetSettingValue(null, @"SizeOverride");
            if (oSize != null)
            {
                _toolbarSize = (ToolbarSize)oSize;
            }
            // Must run before GetResource below, which reads from the resource set that Init
            // selects for _toolbarSize.
            _displayUtils.Init(@"InkToolbars", @"Toolbar", _toolbarSize);

            AlwaysShowToolbars = Settings.GetSettingsBool(null, @"AlwaysShowToolbars", null, false);

            // Any value that is not already a boxed double gives an idle time of 0.0. For example,
            // a missing resource or a boxed integer 5000 both become 0.0.
            object oIdleTimer = _displayUtils.GetResource(_toolbarSize, @"doubleTimeToIdleMs");
            double dblIdleTimer = (oIdleTimer is double) ? (double)oIdleTimer : 0.0;
            _idleManager = new IdleManager(dblIdleTimer);

            // Captured here so that later calls from worker threads can be marshalled back to the
            // constructing thread.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Subscribes pen-tray, pen-tool and tool-change events. These must be attached before
            // connector_BoardNumberChanged runs below, so that no event raised during the first
            // mapping pass is missed.
            InitializePenTrayHandling();

            // The tracker receives this controller, and pointer-down changes come back through
            // HandleOnPointerDownDispatch, which posts to the UI thread.
            _pointerDownWindowTracker = new PointerDownWindowTracker(helper, this);
            _pointerDownWindowTracker.OnTouchWindowChanged += HandleOnPointerDownDispatch;

            // Foreground-window changes drive ToolbarController_ForegroundWindow, which
            // re-evaluates the toolset and the z-order handles for each toolbar on the affected
            // display.
            WindowMonitor.GetInstance().ForegroundWindow += ToolbarController_ForegroundWindow;

            // Choice of position storage. With a registry override, IsEducation selects the
            // registry store and anything else selects memory. Without an override, corporate
            // installs use memory and all others use the registry. In-memory positions are lost
            // when the process ends.
            if (PositionStorageFlag.hasRegistryOverride())
            {
                if (PositionStorageFlag.isEducation())
                {
                    _positionStorage = new PositionStorageRegistry();
                }
                else
                {
                    _positionStorage = new PositionStorageInMemory();
                }
            }
            else
            {
                //Corp installed will not save position
                if (SettingsHelper.IsCorporateInstall(null))
                {
                    // In-memory storage, so toolbar positions are not persisted for this install
                    // type.
                    _positionStorage = new PositionStorageInMemory();
                }
                else
                {
                    _positionStorage = new PositionStorageRegistry();
                }
            }

            // Subscribes first and then calls the handler directly, so the initial mapping is
            // built and the initial hide/show cycle starts during construction, even before any
            // change is reported.
            SBSDKConnector connector = _helper.GetSBSDKConnector();
            connector.BoardNumberChanged += connector_BoardNumberChanged;

            connector_BoardNumberChanged(this, EventArgs.Empty);

            // Stored for later use; returns IntPtr.Zero if the desktop shell window is not
            // present.
            _programManagerWindow = FindWindow(@"Progman", @"Program Manager");

            connector.BoardStatusChanged += connector_BoardStatusChanged;
            // Static event. Capture start and stop drive the _bCaptureStarting flag and the list
            // of toolbars hidden for the capture.
            ScreenCapture.ScreenCaptureStateChanged += tbController_ScreenCaptureStateChanged;

            // Starts cleared, meaning no delete-profile confirmation is open.
            IsConfirmDialogShowing = false;
        }

        private void MouseHook_GlobalMouseUp(object sender, GlobalMouseEventArgs e)
        {

        }


        /// <summary>
        /// Gives other parts of the class and assembly the same mapper instance, so every caller
        /// sees the same set of toolbar windows.
        /// </summary>
        internal ToolbarMapper Mapper
        {
            get
            {
                return _toolbarMapper;
            }
        }

        /// <summary>
        /// Handler for Board Connection/Disconnection
        /// </summary>
        private void connector_BoardStatusChanged(object sender, EventArgs e)
        {
            // Re-applies the current FingerProperty.ShowingFinger value on the UI thread.
            // userAction is false, so a connect or disconnect never shows NoFingerDialog and never
            // falls back to the generic toolbar.
            MainThreadInvoker.BeginInvoke(new Action<bool, bool>(ShowHideFingerToolbar), FingerProperty.ShowingFinger, false);
        }


        /// <summary>
        /// Handler for board mapping change, recreate the mapping and tell GateHandlers to update relevent settings
        /// </summary>
        private void connector_BoardNumberChanged(object sender, EventArgs e)
        {
            // Invoke is synchronous, so the remap finishes on the UI thread before this
            // worker-side code reads its boxed bool result.
            bool mappingChanged = (bool)MainThreadInvoker.Invoke(new Func<bool>(() =>
            {
                return UpdateBoardMappingWithNotification();
            }));

            // An unchanged mapping resets the first-register flag and the permanent-hide flag. A
            // changed mapping calls SetSendToolChangesForAllBoards only on the first change after
            // such a reset, because the flag is set immediately afterwards.
            if (!mappingChanged)
            {
                BoardInfo.GetInstance().SetFirstRegister(false);
                CommandLineProperty.HidePenToolbarPerm = false;
            }
            else
            {
                if (!BoardInfo.GetInstance().GetFirstRegister())
                {
                    BoardInfo.GetInstance().SetSendToolChangesForAllBoards();
                    BoardInfo.GetInstance().SetFirstRegister(true);
                }
            }

            // Coalesces bursts of changes. Only the first change while no cycle is pending hides
            // the toolbars and starts the delayed show; later changes in the same window only
            // refresh the mapping above.
            if (!_waitingToCompleteDisplayChange)
            {
                _waitingToCompleteDisplayChange = true;
                // Hide toolbars right now
                MainThreadInvoker.BeginInvoke(new Action(HideAllToolbarsForDisplayChange));
                if (mappingChanged)
                {
                    // Queued after the hide, and only when the mapping actually changed. It polls
                    // until the splash is allowed to show.
                    MainThreadInvoker.BeginInvoke(new Action(CheckForSplashWhenAllowed));
                }
                // Wait a while then show them
                Task.Run(async () =>
                {
                    // Arbitrary additional wait time, 1 second.
                    await Task.Delay(TimeSpan.FromSeconds(1.0));
                    // Re-checked after the delay. If ShowAppropriateToolbarsForAllDisplays already
                    // ran and cleared the flag, this pass is skipped and toolbars are not shown
                    // twice.
                    if (_waitingToCompleteDisplayChange)
                    {
                        MainThreadInvoker.BeginInvoke(new Action(ShowAppropriateToolbarsForAllDisplays));
                    }
                });
            }
        }

        /// <summary>
        /// Returns the mapper's own changed/unchanged answer. Listeners are notified either way, so
        /// they must not assume something changed.
        /// </summary>
        private bool UpdateBoardMappingWithNotification()
        {
            bool retVal = _toolbarMapper.UpdateBoardToDisplayMapping();
            // Null-checked so that the raise is a no-op when nobody has subscribed.
            if (ToolbarMappingUpdated != null)
            {
                ToolbarMappingUpdated(this, EventArgs.Empty);
            }
            return retVal;
        }

        // Called centrally to properly position toolbars in the event that the 
        // SMART registry entry has been deleted.
        public void ResetToolbarPositions()
        {
            // Re-posts itself to the captured dispatcher when it is called from another thread, so
            // the storage reset and every window change happen on the UI thread.
            if (_dispatcher.CheckAccess())
            {
                // Cleared first so that GetSavedPosition returns (0,0) for every toolbar.
                // ConfigureAndShowToolbar then falls back to the default bottom-centre placement.
                _positionStorage.ResetAllPositions();
                foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
                {

                    ExtendedToolbarWindow extToolbar = win as ExtendedToolbarWindow;
                    if (extToolbar != null)
                    {
                        // Docked counts as the hidden state here. The value is taken before
                        // UndockToolbar changes it, so that the toolbar's visibility can be
                        // restored afterwards.
                        bool shouldDisplayVisible = extToolbar.InteractionState != InteractionState.Docked;

                        // Undocks, closes the pen-selection popout, and then shows the toolbar at
                        // its default place with xPos -1 (horizontally centred) and a forced
                        // position update.
                        extToolbar.UndockToolbar();
                        extToolbar.HidePenSelectionPanelPopout();

                        // Handle tool switches.
                        // Creates toolbar if none exists.
                        // Registry key has been set at this point
                        // but toolbar is still using the cached values.
                        ConfigureAndShowToolbar(extToolbar, -1, extToolbar.CurrentTool, false, true);

                        // A toolbar that was docked before the reset is hidden again after being
                        // repositioned, so a reset never reveals hidden toolbars.
                        if (!shouldDisplayVisible)
                        {
                            Logger.Log(LogLevel.Debug, "HT ToolbarController", "ResetToolbarPositions");
                            extToolbar.HideToolbar();
                        }

                        // Idle toolbars reuse their own drag-completed handler to settle. Other
                        // toolbars are moved out of any overlap, and their position-changed
                        // handler is raised by hand with null arguments.
                        if (extToolbar.InteractionState == InteractionState.Idle)
                        {
                            extToolbar._idleToolbarWindow_DragCompleted(null, null);
                        }
                        else
                        {
                            // GetVisibleAvoidanceArea is passed as the target, so the returned
                            // top-left can shift away from other toolbars on the same display,
                            // which may be moved instead.
                            Point adjustedLocation = AdjustToolbarToAvoidOverlapping(extToolbar.GetVisibleAvoidanceArea(), extToolbar);
                            extToolbar.SetWindowPosition(extToolbar.GetLocationFromWheelTopLeft(adjustedLocation));
                            extToolbar.WindowPositionChangedEventHandler(null, null);
                        }
                    }
                }
            }
            else
            {
                // Asynchronous post; the caller returns before the reset has happened.
                _dispatcher.BeginInvoke(new Action(ResetToolbarPositions));
            }
        }

        /// <summary>
        /// async void, so nothing awaits it and exceptions aren't returned to a caller. It loops
        /// until CheckForSplash reports that it ran, and each failed attempt waits one second.
        /// </summary>
        private async void CheckForSplashWhenAllowed()
        {
            bool splashIsAllowed = false;
            // The loop has no limit; it runs for as long as the activationwizard process keeps
            // appearing.
            while (!splashIsAllowed)
            {
                splashIsAllowed = await CheckForSplash();
            }
        }

        private async Task<bool> CheckForSplash()
        {
            // GetProcessesByName returns an empty array when no process matches. The null test is
            // only an extra guard.
            Process[] pList = Process.GetProcessesByName("activationwizard");
            if (pList == null || pList.Length == 0)
            {
                // Passes false as the last argument, whereas the help button path in
                // toolbar_ToolbarHelp passes true.
                await SplashWindow.CheckToShowSplash(_helper, _displayUtils, _toolbarSize, false);
                return true;
            }

            // One-second back-off before the caller retries.
            await Task.Delay(TimeSpan.FromSeconds(1.0));
            return false;
        }

        /// <summary>
        /// Set by DisplaySettingsChanging and connector_BoardNumberChanged, and cleared only at the
        /// start of ShowAppropriateToolbarsForAllDisplays. While it is true, further hide requests
        /// are ignored and the pending delayed show remains valid.
        /// </summary>
        private bool _waitingToCompleteDisplayChange = false;
        /// <summary>
        /// Runs only the hide half of the cycle; it relies on DisplaySettingsChanged being called
        /// afterwards to show the toolbars again.
        /// </summary>
        public void DisplaySettingsChanging()
        {
            if (!_waitingToCompleteDisplayChange)
            {
                _waitingToCompleteDisplayChange = true;
                // Hide toolbars right now
                MainThreadInvoker.BeginInvoke(new Action(HideAllToolbarsForDisplayChange));
            }
        }

        /// <summary>
        /// Does nothing unless a hide is still pending. Without an earlier DisplaySettingsChanging
        /// or board change, the flag is false and the toolbars are neither remapped nor re-shown
        /// here.
        /// </summary>
        public void DisplaySettingsChanged()
        {
            // Wait a while then show them
            Task.Run(async () =>
            {
                // Arbitrary additional wait time, 1 second.
                await Task.Delay(TimeSpan.FromSeconds(1.0));
                if (_waitingToCompleteDisplayChange)
                {
                    // The remap is done synchronously and its result ignored;
                    // ToolbarMappingUpdated still fires. The show is queued after it, so it sees
                    // the new mapping.
                    MainThreadInvoker.Invoke(new Func<bool>(() =>
                    {
                        return UpdateBoardMappingWithNotification();
                    }));
                    MainThreadInvoker.BeginInvoke(new Action(ShowAppropriateToolbarsForAllDisplays));
                }
            });

        }

        /// <summary>
        /// Hide the toolbars so that they are not seen as being in the wrong place during a display change
        /// </summary>
        private void HideAllToolbarsForDisplayChange()
        {
            // Extended toolbars first receive DisplaySettingsChanged and are then hidden.
            // Full-screen toolbars are only hidden. Any other type is logged as a warning and
            // still hidden, so no toolbar type is skipped.
            foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
            {
                if (win is ExtendedToolbarWindow)
                {
                    ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                    tb.DisplaySettingsChanged();
                    Logger.Log(LogLevel.Debug, "HT - ToolbarController", "HideAllToolbarsForDisplayChange - hiding ExtendedToolbarWindow for display {0}", tb.DisplayId);
                    tb.HideToolbar();
                }
                else if (win is FullScreenToolbarWindow)
                {
                    FullScreenToolbarWindow tb = win as FullScreenToolbarWindow;
                    Logger.Log(LogLevel.Debug, "HT - ToolbarController", "HideAllToolbarsForDisplayChange - hiding FullScreenToolbar for display {0}", tb.DisplayId);
                    tb.HideToolbar();
                }
                else
                {
                    Logger.Log(LogLevel.Warning, "HT - ToolbarController", "HideAllToolbarsForDisplayChange - hiding unknown toolbar type: {0}", win.GetType().Name);
                    win.HideToolbar();
                }
            }
            // The full-screen controller is told only when it has been set. Its matching
            // DisplaySettingsChanged call comes from ShowAppropriateToolbarsForAllDisplays.
            if (_fsController != null)
            {
                _fsController.DisplaySettingsChanging();
            }
        }

        /// <summary>
        /// iterate through the boards and show/hide the appropriate toolbars
        /// </summary>
        internal void ShowAppropriateToolbarsForAllDisplays()
        {
            // Reads the pending flag and then clears it. Only the pass that completes a display
            // change resizes toolbars and notifies the full-screen controller, and any delayed
            // task that checks the flag later is skipped.
            bool resizeToolbars = _waitingToCompleteDisplayChange;
            _waitingToCompleteDisplayChange = false;

            // Leaving here still counts as completing the display change, because the flag is
            // already cleared, but Ready is not set and ToolbarsShown is not raised.
            if (BoardInfo.GetInstance() == null)
                return;

            // Each display in DisplayMapper is handled on its own. Sizing and layout run before
            // the visibility decision, so newly shown toolbars already have their new item sizes.
            foreach (var display in DisplayMapper.Displays)
            {
                if (resizeToolbars)
                {
                    UpdateToolbarSizingAndLayout(display);
                }
                ShowAppropriateToolbarsForDisplay(display);
            }

            if (resizeToolbars && _fsController != null)
            {
                _fsController.DisplaySettingsChanged();
            }

            // Marks the connector ready after each completed pass, and then listeners are told
            // that toolbars were shown.
            _helper.GetSBSDKConnector().Ready = true;
            if (ToolbarsShown != null)
            {
                ToolbarsShown(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-creates the toolbar items and pushes an item-size update to every extended toolbar
        /// registered for the display.
        /// </summary>
        private void UpdateToolbarSizingAndLayout(string displayId)
        {
            foreach (var extToolbar in _toolbarMapper.GetToolbarsForDisplay<ExtendedToolbarWindow>(displayId))
            {
                extToolbar.SetToolbarItems();
                extToolbar.UpdateToolbarItemSizeChanged(true, false, true);
            }
        }

        /// <summary>
        /// Hides the family that does not match the mode before re-evaluating. With a full-screen
        /// presentation the normal toolbars are hidden; otherwise the full-screen toolbars are
        /// hidden.
        /// </summary>
        internal void ShowAndHideAppropriateToolbarsForDisplay(string displayId, bool hasFullScreenPPT = false)
        {
            // Only the hide step depends on the mode here; ShowAppropriateToolbarsForDisplay
            // chooses between FSGeneric and the normal types by the same flag.
            if (hasFullScreenPPT)
            {
                foreach (var extToolbar in _toolbarMapper.GetToolbarsForDisplay<ExtendedToolbarWindow>(displayId))
                {
                    extToolbar.HideToolbar();
                }
            }
            else
            {
                foreach (var fsToolbar in _toolbarMapper.GetToolbarsForDisplay<FullScreenToolbarWindow>(displayId))
                {
                    fsToolbar.HideToolbar();
                }
            }
            ShowAppropriateToolbarsForDisplay(displayId, hasFullScreenPPT);
        }

        /// <summary>
        /// Builds two flags over every attached board inside the display's bounds: whether a pen
        /// toolbar is wanted and whether a Finger toolbar is wanted. It then shows each wanted
        /// toolbar at the largest scaled size the boards allow. It returns early when board info or
        /// the board list is missing.
        /// </summary>
        internal void ShowAppropriateToolbarsForDisplay(string displayId, bool hasFullScreenPPT = false)
        {
            var boards = BoardInfo.GetInstance();
            if (boards == null)
                return;

            // Get a list of boards on our display
            Rect display = DisplayMapper.GetScreenBoundsForDisplay(displayId);
            // Boards are chosen by the display's full screen bounds, not its working area.
            List<int> boardsOnDisplay = boards.WindowLocation(display);

            // This logic pertains to the Finger toolbar and toolbars created for boards which support touch recognition
            bool isInvalidTouchCombination = false;
            // The same setting is written by OnSetToolbarVisibility for the generic toolbar. Here
            // it decides visibility for boards without a pen tray, and it defaults to true.
            bool bDisplayFingerToolbar = Settings.GetSettingsBool(null, "ShowToolbarAtLaunch", null, true);

            // This logic pertains to the toolbars created for Generic PenTray boards
            bool penToolbarVisible = false;

            // Return early if no boards present
            if (boardsOnDisplay == null || boardsOnDisplay.Count() == 0)
            {
                return;
            }

            // Boards that are detached are skipped. The two flags only ever change from false to
            // true inside the loop, so a single qualifying board is enough. For example, with
            // board 1 pen-up on a pen tray and board 2 detached, penToolbarVisible ends up true.
            foreach (int currentBoardId in boardsOnDisplay)
            {
                if (!boards.IsBoardAttached(currentBoardId))
                {
                    continue;
                }

                bool boardHasPenTray = boards.HasPenTray(currentBoardId);
                // A pen-tray board is shown regardless of the pen state when AlwaysShowToolbars is
                // set, but never in full-screen presentation mode.
                bool shouldDisplayPenToolbarsAux = boardHasPenTray && AlwaysShowToolbars && !hasFullScreenPPT;

                // Touch rec boards
                if (boards.SupportsTouchRecognition(currentBoardId))
                {
                    // Once FingerProperty.ShowingFinger is set, any touch-recognition board sets
                    // isInvalidTouchCombination, which is the flag that later shows the Finger
                    // toolbar.
                    if (FingerProperty.ShowingFinger)
                    {
                        isInvalidTouchCombination = true;
                    }
                }

                // PenTray boards
                if (hasFullScreenPPT)
                {
                    // In full-screen mode the pen toolbar is always wanted, and it is shown as
                    // FSGeneric below.
                    penToolbarVisible = true;
                }
                else
                {
                    //Boards with PenTray are visible when they are absent and boards without PenTray display when toolbars are unhidden - regardless of boardhasfingertoolbar
                    penToolbarVisible |= (boardHasPenTray && boards.IsGenericPenUp(currentBoardId) || (!boardHasPenTray && bDisplayFingerToolbar)) || shouldDisplayPenToolbarsAux;
                }

                //EDU toolbar is now created when adding Sympodium Pad and Notes boards.
                //It may get hidden during DisplaySettings changes.  So here needs to call CreateOrFindExtendedToolbarWindow
                if (!penToolbarVisible && boards.IsSympodiumRelatedBoards(currentBoardId))
                {
                    // Applies only while no earlier board has asked for the pen toolbar. The
                    // window is created if missing, but a newly created window does not count as
                    // visible; an existing one counts only with a creation tool selected or the
                    // always-show rule.
                    bool wasCreated = false;
                    ExtendedToolbarWindow toolbarWindow = CreateOrFindExtendedToolbarWindow(displayId, ToolbarType.Generic, out wasCreated);
                    if (toolbarWindow != null && !wasCreated)
                    {
                        penToolbarVisible |= ((toolbarWindow.CurrentTool != null && toolbarWindow.CurrentTool.IsCreationTool())
                                                || shouldDisplayPenToolbarsAux);
                    }
                }
                // Covers boards with touch recognition enabled as well as supported, again only
                // while ShowingFinger is set.
                isInvalidTouchCombination |= boards.IsTouchRecognitionEnabled(currentBoardId) && FingerProperty.ShowingFinger;
            }

            // Find max size - only updates if a properly-sized toolbar is found
            ToolbarSize toolbarSize = _helper.GetSBSDKConnector().GetMaxScaledToolbarSize(boardsOnDisplay);

            // In full-screen mode both requests map to FSGeneric, so the same full-screen toolbar
            // may be asked for twice in one pass.
            if (penToolbarVisible)
            {
                UpdateAndShowToolbarOnDisplay(displayId, boardsOnDisplay, (hasFullScreenPPT ? ToolbarType.FSGeneric : ToolbarType.Generic), toolbarSize);
            }
            if (isInvalidTouchCombination)
            {
                UpdateAndShowToolbarOnDisplay(displayId, boardsOnDisplay, (hasFullScreenPPT ? ToolbarType.FSGeneric : ToolbarType.Finger), toolbarSize);
            }
        }

        /// <summary>
        /// Full-screen types show the full-screen toolbar and then make sure the matching ink
        /// toolbar exists, so its tool and pointer associations can be copied over. Other types
        /// create or find the extended window, resize it, pick its tool and show it at the default
        /// horizontal centre.
        /// </summary>
        private void UpdateAndShowToolbarOnDisplay(string displayId, List<int> boardIds, ToolbarType tt, ToolbarSize size)
        {
            bool wasCreated = false;

            // Depends on _fsController having been set through SetFullScreenController.
            if (ToolbarTypeHelper.IsFullScreenToolbar(tt))
            {
                _fsController.ShowToolbar(displayId, tt, size);
                // Maps FSGeneric to Generic, FSBlack to Black and FSRed to Red. Any type that maps
                // to None gets no ink toolbar, because CreateOrFindExtendedToolbarWindow never
                // creates None.
                ToolbarType inkTT = GetInkToolbarType(tt);
                ExtendedToolbarWindow inkToolbar = CreateOrFindExtendedToolbarWindow(displayId, inkTT, out wasCreated);
                if (inkToolbar != null && inkToolbar.CurrentTool != null && !string.IsNullOrEmpty(inkToolbar.CurrentTool.CreationXML))
                {
                    // The tool is copied only when it carries non-empty CreationXML; otherwise the
                    // full-screen toolbar keeps its own tool.
                    _fsController.SetFullScreenToolbarTool(displayId, tt, inkToolbar.CurrentTool);
                }

                if (inkToolbar != null)
                {
                    // Each pen-to-pointer pair known for the ink toolbar is registered again under
                    // the full-screen toolbar type for the same display.
                    foreach (Tuple<int, int> penIdPointerId in _toolbarMapper.GetPointerIdsForPenIdToolbar(inkToolbar))
                    {
                        _toolbarMapper.SetPointerIdForToolbarType(displayId, tt, penIdPointerId.Item1, penIdPointerId.Item2);
                    }
                }
            }
            else
            {
                // If creation fails this returns null and nothing is shown.
                ExtendedToolbarWindow toolbarWindow = CreateOrFindExtendedToolbarWindow(displayId, tt, out wasCreated);
                if (toolbarWindow != null)
                {
                    toolbarWindow.DisplaySettingsChanged();
                    toolbarWindow.UpdateComponentSize(_displayUtils, size);
                    InkTool inkTool = toolbarWindow.CurrentTool;
                    // Generic toolbars take their tool from the boards on the display. Other types
                    // keep the tool the window already has, which may be null;
                    // ConfigureAndShowToolbar then starts with a SelectionTool.
                    if (tt == ToolbarType.Generic)
                    {
                        inkTool = GetCurrentToolOnBoardForGenericToolbar(toolbarWindow, boardIds);
                    }
                    ConfigureAndShowToolbar(toolbarWindow, -1, inkTool);
                }
            }
        }

        /// <summary>
        /// When displaying a generic toolbar show which tool should be displayed
        /// If there are multiple boards then take the highest value one.
        /// </summary>
        /// <param name="toolbar"></param>
        /// <param name="boardIds"></param>
        private InkTool GetCurrentToolOnBoardForGenericToolbar(ExtendedToolbarWindow toolbar, List<int> boardIds)
        {
            // Returns null unless the toolbar is Generic and at least one board is given. Board
            // IDs are passed to GetPenToolForPointerId as they are.
            if (toolbar != null && toolbar.ToolbarType == ToolbarType.Generic && boardIds != null && boardIds.Count > 0)
            {
                // For a list [3, 4] where IsBoardSP624Touch(3) is true, the tool comes from 4.
                // Otherwise the first ID is used, whatever the others hold.
                if (boardIds.Count > 1 && BoardInfo.GetInstance().IsBoardSP624Touch(boardIds[0]))
                {
                    return _helper.GetPenToolForPointerId(boardIds[1]);
                }
                return _helper.GetPenToolForPointerId(boardIds[0]);
            }
            return null;
        }

        /// <summary>
        /// Maps a full-screen or plain type to the plain ink toolbar type. For example, FSRed gives
        /// Red and Finger stays Finger. Every other value, including the full-screen types of
        /// Finger, gives None.
        /// </summary>
        private ToolbarType GetInkToolbarType(ToolbarType tt)
        {
            switch (tt)
            {
                case ToolbarType.Generic:
                case ToolbarType.FSGeneric:
                    return ToolbarType.Generic;
                case ToolbarType.Finger:
                    return ToolbarType.Finger;
                case ToolbarType.Black:
                case ToolbarType.FSBlack:
                    return ToolbarType.Black;
                case ToolbarType.Red:
                case ToolbarType.FSRed:
                    return ToolbarType.Red;
                default:
                    return ToolbarType.None;
            }
        }

        /// <summary>
        /// Must be called before any path that shows or toggles toolbars, since several of them
        /// call _fsController without checking for null.
        /// </summary>
        public void SetFullScreenController(FullScreenToolbarController controller)
        {
            _fsController = controller;
        }


        /// <summary>
        /// Re-applies to each extended toolbar the toolset that matches the foreground window
        /// classification of its own display.
        /// </summary>
        private void DispRemoveOfficeToolbars()
        {
            foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
            {
                ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                if (tb != null)
                {
                    WindowEvaluationClass fgClass;
                    // The foreground handle itself is discarded; only the evaluation class written
                    // to fgClass is used.
                    WindowMonitor.GetInstance().GetForegroundWindow(tb.DisplayId, out fgClass);
                    tb.SetCurrentToolset(fgClass);
                }
            }
        }

        /// <summary>
        /// UI-thread half of OfficeRunningStateChanged. It does nothing when no WindowMonitor
        /// instance exists, and otherwise re-evaluates each extended toolbar's toolset from its
        /// display's foreground class.
        /// </summary>
        private void OfficeRunningStateChangedImpl()
        {
            WindowMonitor monitor = WindowMonitor.GetInstance();
            if (monitor != null)
            {
                foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
                {
                    ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                    if (tb != null)
                    {
                        WindowEvaluationClass fgClass;
                        monitor.GetForegroundWindow(tb.DisplayId, out fgClass);
                        tb.SetCurrentToolset(fgClass);
                    }
                }
            }
        }

        /// <summary>
        /// Only posts the work, so it can be called from any thread and returns before the toolsets
        /// change.
        /// </summary>
        public void OfficeRunningStateChanged()
        {
            MainThreadInvoker.BeginInvoke(new Action(OfficeRunningStateChangedImpl));
        }

        /// <summary>
        /// Detaches the board-number handler and the pen-tray handler, closes the splash screen,
        /// and shuts down every extended toolbar. Full-screen toolbars are not touched here.
        /// </summary>
        public void Shutdown()
        {
            _helper.GetSBSDKConnector().BoardNumberChanged -= connector_BoardNumberChanged;
            SplashWindow.Shutdown();

            ResetPenTrayHandling();

            foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
            {
                ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                if (tb != null)
                {
                    tb.Shutdown();
                }
            }
        }

        /// <summary>
        /// Always reports the contact as not handled.
        /// </summary>
        public bool OverlayContactDownHandler(int hWnd, int contactId, Point pt)
        {
            return false;
        }

        #region Toolbar window changes for messaging

        /// <summary>
        /// Foreground handle belonging to either process named by SMARTTEAMWORKS_EXE_NAME or
        /// SMARTTEAMWORKS_WB_EXE_NAME. While it is non-zero, ShouldBeTopMost returns false and uses
        /// this handle as the window to sit behind.
        /// </summary>
        private IntPtr _smartTeamWorksHwnd = IntPtr.Zero;
        private const string EXPLORER_EXE_NAME = @"explorer";
        private const string TASK_SWITCHING_CLASS_NAME = @"MultitaskingViewFrame";
        private const string TASK_SWITCHING_CLASS_NAME_2 = @"XamlExplorerHostIslandWindow";
        /// <summary>
        /// Foreground task-switcher window, owned by the process named in EXPLORER_EXE_NAME and
        /// matching one of the two class names. While it is non-zero, toolbars are not made
        /// topmost.
        /// </summary>
        private IntPtr _taskSwitcherHwnd = IntPtr.Zero;
        private const string SMARTTEAMWORKS_EXE_NAME = @"SMARTTeamWorks";
        private const string SMARTTEAMWORKS_WB_EXE_NAME = @"Whiteboard";

        /// <summary>
        /// For each extended toolbar on the event's display, this updates the tracked handles and
        /// z-order, and then applies the new toolset and the finger-tool reset. Clearing the
        /// handles is deferred until after the loop, so every toolbar in one pass sees the same
        /// handle values.
        /// </summary>
        private void ToolbarController_ForegroundWindow(object sender, ForegroundWindowEventArgs e)
        {
            bool clearSMARTTeamWorks = false;
            bool clearTaskSwitcher = false;
            foreach (IToolbarWindow win in _toolbarMapper.AllToolbarsForDisplay(e.DisplayId))
            {
                ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                if (tb != null)
                {
                    // When the named processes are not running, both handles are cleared. This
                    // covers those processes ending without any foreground change being seen for
                    // them.
                    if (SMARTAppLauncher.IsSMARTTeamWorksRunning())
                    {
                        uint dwProcessId;
                        NativeInteropHelpers.GetWindowThreadProcessId(e.ForegroundWindow, out dwProcessId);
                        // The process name is compared without its extension, which is how
                        // Process.ProcessName reports it.
                        string fgProcessName = Process.GetProcessById((int)dwProcessId).ProcessName;
                        string fgWindowClassName = NativeInteropHelpers.GetClassNameWrapper(e.ForegroundWindow);

                        //Need to check if foreground window is a task switcher window IN ADDITION to SMARTTeamWorks.exe process
                        if (EXPLORER_EXE_NAME.Equals(fgProcessName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A task switcher records its handle and jumps past the handle logic
                            // for the named processes. Its toolset is still updated, and neither
                            // handle is cleared.
                            if (TASK_SWITCHING_CLASS_NAME.Equals(fgWindowClassName, StringComparison.InvariantCultureIgnoreCase) ||
                                TASK_SWITCHING_CLASS_NAME_2.Equals(fgWindowClassName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                _taskSwitcherHwnd = e.ForegroundWindow;
                                // Jumps to the shared toolset code at the label bottom below.
                                goto bottom;
                            }
                        }

                        // Both process names are compared case-insensitively. A match records the
                        // handle and pushes the toolbar to the bottom of the z-order.
                        if (SMARTTEAMWORKS_EXE_NAME.Equals(fgProcessName, StringComparison.InvariantCultureIgnoreCase) ||
                            SMARTTEAMWORKS_WB_EXE_NAME.Equals(fgProcessName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _smartTeamWorksHwnd = e.ForegroundWindow;
                            //Make the toolbar window move to bottom.
                            NativeInteropHelpers.MoveWindowToBottom(tb.WindowHandle);
                        }
                        else
                        {
                            //In this scenario, we have to means to restore the toolbar to be topmost 
                            tb.CountRemainingUntilForeground = (_smartTeamWorksHwnd != IntPtr.Zero) ? 0 : -1;
                            // For any other foreground window, CountRemainingUntilForeground
                            // becomes 0 if a handle was being tracked and -1 if not.
                            // BringToolbarsToTop treats 0 as forcing the toolbar to the foreground
                            // on its next topmost pass, and -1 as leaving it alone.
                            clearSMARTTeamWorks = true;
                            clearTaskSwitcher = true;
                        }
                    }
                    else
                    {
                        //Need to clear it when SMARTTeamWorks is not running - possiblity due to unexpected shutdown
                        clearTaskSwitcher = true;
                        // Both handles are cleared after the loop. They must not be cleared here,
                        // because later toolbars in the same loop read _smartTeamWorksHwnd.
                        clearSMARTTeamWorks = true;
                    }

                    // Every extended toolbar on the display gets the new toolset, whichever branch
                    // was taken above.
                    bottom:
                    tb.SetCurrentToolset(e.EvaluationClass, e.IsPPTPresentationModeWindow);

                    // Finger toolbars store the current tool and switch to selection when the
                    // event asks for that, and restore the stored tool when it stops asking.
                    // IsStoringTool stops a second store or an unmatched restore.
                    if (tb.ToolbarType == ToolbarType.Finger)
                    {
                        // Storing happens only when nothing is stored yet, so repeated reset
                        // requests keep the first tool that was stored.
                        if (e.ShouldResetFingerToSelection && !tb.IsStoringTool)
                        {
                            tb.StoreCurrentToolAndResetToSelection();
                        }
                        else if (!e.ShouldResetFingerToSelection && tb.IsStoringTool)
                        {
                            tb.RestoreStoredTool();
                        }
                    }
                }
            }
            // Deferred clears; see the notes above on why they happen after the loop.
            if (clearSMARTTeamWorks)
            {
                _smartTeamWorksHwnd = IntPtr.Zero;
            }
            if (clearTaskSwitcher)
            {
                _taskSwitcherHwnd = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Resolves pointer to board, then board to toolbar type and board rectangle to display,
        /// and then looks in the mapper. Returns null if no toolbar exists or it is not an extended
        /// one.
        /// </summary>
        private ExtendedToolbarWindow GetToolbarFromPointerId(int pointerId)
        {
            int boardId = _helper.GetBoardIdFromPointerId(pointerId);
            ToolbarType tt = GetToolbarTypeForPointerId(boardId, pointerId);
            // The display is the one that DisplayMapper assigns to the board's rectangle.
            string displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(boardId));
            return _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
        }

        /// <summary>
        /// Asks the connector whether the board supports pen IDs.
        /// </summary>
        private bool BoardSupportsPenId(int boardId)
        {
            return _helper.GetSBSDKConnector().SupportsPenId(boardId);
        }

        /// <summary>
        /// All three connector handlers only post their arguments to the UI thread; the matching
        /// Invk methods do the work.
        /// </summary>
        private void InitializePenTrayHandling()
        {
            SBSDKConnector conn = _helper.GetSBSDKConnector();
            conn.OnPenTrayEvent += _connector_OnPenTrayEvent;
            conn.OnPenToolChange += connector_OnPenToolChange;
            conn.OnToolChange += connector_OnToolChange;
        }

        /// <summary>
        /// Only the pen-tray subscription is removed here.
        /// </summary>
        private void ResetPenTrayHandling()
        {
            _helper.GetSBSDKConnector().OnPenTrayEvent -= _connector_OnPenTrayEvent;
        }

        /// <summary>
        /// Generic stores the choice in ShowToolbarAtLaunch, written as 1 or 0, and shows or hides
        /// generic toolbars on every display. Finger updates FingerProperty.ShowingFinger first, so
        /// that later board-status passes keep the choice. Any other type is ignored.
        /// </summary>
        public void OnSetToolbarVisibility(ToolbarType tt, bool show, bool userAction)
        {
            if (tt == ToolbarType.Generic)
            {
                // ShowAppropriateToolbarsForDisplay reads this setting back to decide visibility
                // for boards without a pen tray.
                Settings.SetSetting(null, @"ShowToolbarAtLaunch", show ? 1 : 0);
                ShowHideGenericToolbars(show, userAction);
            }
            else if (tt == ToolbarType.Finger)
            {
                // Set before the show/hide call so that ShowAppropriateToolbarsForDisplay and
                // later passes use the new value.
                FingerProperty.ShowingFinger = show;
                ShowHideFingerToolbar(show, userAction);
            }
        }

        /// <summary>
        /// Shows or hides the Finger toolbar on each display that has a touch-recognition board.
        /// For a user request with no such board anywhere, it falls back to the generic toolbar or
        /// shows NoFingerDialog. Corporate installs return before anything is touched.
        /// </summary>
        private void ShowHideFingerToolbar(bool show, bool userAction)
        {
            bool hasFingerToolbar = false;
            bool hasNonPenTrayBoards = false;
            string displayWithBoards = null;

            bool shouldDisplayFinger = show;
            // This check comes before the loop, so on corporate installs existing Finger toolbars
            // are neither shown nor hidden by this method.
            if (SettingsHelper.IsCorporateInstall(null))
            {
                return;
            }

            // displayWithBoards ends as the last display in DisplayList that has an attached
            // board, and hasNonPenTrayBoards is true if any display has one.
            foreach (string display in _toolbarMapper.DisplayList)
            {
                bool hasTouchRecBoard = _toolbarMapper.HasAttachedTouchRecognitionBoard(display);
                if (_toolbarMapper.HasAttachedBoard(display))
                {
                    displayWithBoards = display;
                }
                if (_toolbarMapper.HasAttachedNonPenTrayBoard(display))
                {
                    hasNonPenTrayBoards = true;
                }

                // shouldDisplayFinger carries over between loop iterations. Once a display with a
                // foreground full-screen window is met, every later display in DisplayList also
                // takes the hide path.
                if (shouldDisplayFinger)
                {
                    // Calls _fsController without a null check; SetFullScreenController must have
                    // run.
                    shouldDisplayFinger &= !_fsController.IsFullScreenWindowForegroundOnDisplay(display);
                }
                hasFingerToolbar |= hasTouchRecBoard;
                ExtendedToolbarWindow fingerToolbar = null;
                // A Finger toolbar is created only when one will actually be shown. In the hide
                // case the lookup below finds an existing one, or nothing.
                if (hasTouchRecBoard && shouldDisplayFinger)
                {
                    bool wasCreated;
                    fingerToolbar = CreateOrFindExtendedToolbarWindow(display, ToolbarType.Finger, out wasCreated);
                }

                // Fallback lookup so that an existing Finger toolbar can still be hidden when none
                // was created or found above.
                if (fingerToolbar == null)
                {
                    fingerToolbar = _toolbarMapper.GetToolbar(display, ToolbarType.Finger) as ExtendedToolbarWindow;
                }
                if (fingerToolbar != null)
                {
                    // Shown at xPos -1 with a null tool, so ConfigureAndShowToolbar centres it
                    // horizontally and starts with a SelectionTool unless a saved position exists.
                    if ((shouldDisplayFinger) && hasTouchRecBoard)
                    {
                        #region consolidated from _OnPenTrayEvent
                        ConfigureAndShowToolbar(fingerToolbar, -1, null);
                        
                        #endregion
                    }
                    else
                    {
                        //Board is plugged - so not hidden
                        Logger.Log(LogLevel.Debug, "HT - ToolbarController", @"ShowHideFingerToolbar");
                        fingerToolbar.HideToolbar();
                    }
                }
            }

            // This fallback runs only for user actions when no display has a touch-recognition
            // board. With non-pen-tray boards present, the request is redirected to the generic
            // toolbar, which also updates ShowToolbarAtLaunch.
            if (userAction && !hasFingerToolbar)
            {
                if (hasNonPenTrayBoards)
                {
                    OnSetToolbarVisibility(ToolbarType.Generic, show, userAction);
                }
                else if (show && !NoBoardConnectedDialog.IsNoBoardConnectedDialogShowing())
                {
                    // The dialog is placed on the last display with boards, or on the primary
                    // display, and the last argument says whether any board was found.
                    NoFingerDialog.ShowNoFingerDialog(displayWithBoards != null ? displayWithBoards : DisplayMapper.Primary,
                                                      _displayUtils,
                                                      _toolbarSize,
                                                      displayWithBoards != null);
                }
            }
        }

        /// <summary>
        /// Only Generic can be toggled; every other type is ignored.
        /// </summary>
        public void OnToggleToolbarVisibility(ToolbarType tt)
        {
            if (tt == ToolbarType.Generic)
            {
                ToggleGenericToolbar();
            }
        }

        /// <summary>
        /// Toggles the generic toolbar on the display of the board given by
        /// CommandLineProperty.BoardNumber. Hiding this way also sets the permanent-hide flag.
        /// </summary>
        private void ToggleGenericToolbar()
        {
            //get board where shortcut key is pressed.
            int boardId = CommandLineProperty.BoardNumber;

            // A board number of -1 or lower means no board was given, and nothing happens.
            if (boardId > -1)
            {
                string display = GetDisplayForBoard(boardId);
                if (!string.IsNullOrEmpty(display))
                {
                    ExtendedToolbarWindow toolbarWin = _toolbarMapper.GetToolbar(display, ToolbarType.Generic) as ExtendedToolbarWindow;

                    // Visible means the toolbar exists and is not Docked; a missing toolbar counts
                    // as hidden, so the toggle shows it.
                    bool isVisible = toolbarWin != null && toolbarWin.InteractionState != InteractionState.Docked;
                    // Hiding through the toggle sets HidePenToolbarPerm, which ShowToolbarInternal
                    // honours for tool changes flagged by IsBoardSP624. Showing clears it.
                    CommandLineProperty.HidePenToolbarPerm = isVisible;

                    // overrideAlwaysShowToolbars is true here, so a hide requested from the
                    // keyboard goes through HideToolbarWithCheck with the override.
                    ShowHideGenericToolbar(!isVisible, true, display, true);
                }
            }
        }

        /// <summary>
        /// Shows the no-board dialog on the primary display and clears the permanent-hide flag when
        /// no board is attached; otherwise closes the dialog.
        /// </summary>
        public void CheckNoBoardsAttached()
        {
            // Calls BoardInfo.GetInstance() without a null check, unlike
            // ShowAppropriateToolbarsForAllDisplays.
            if (!BoardInfo.GetInstance().HasAttachedBoard())
            {
                NoBoardConnectedDialog.ShowNoBoardConnectedDialog(DisplayMapper.Primary, _displayUtils, _toolbarSize);
                CommandLineProperty.HidePenToolbarPerm = false;
            }
            else
            {
                NoBoardConnectedDialog.HideNoBoardConnectedDialog();
            }
        }

        public void HideNoBoardsConnectedDialog()
        {
            NoBoardConnectedDialog.HideNoBoardConnectedDialog();
        }

        /// <summary>
        /// Applies the same show or hide to the generic toolbar on each display in DisplayList.
        /// </summary>
        private void ShowHideGenericToolbars(bool show, bool userAction)
        {
            foreach (string display in _toolbarMapper.DisplayList)
            {
                ShowHideGenericToolbar(show, userAction, display);
            }
        }


        /// <summary>
        /// Creates the generic toolbar only when it will be shown. Hiding uses any existing one,
        /// and does nothing when none exists. A foreground full-screen window on the display turns
        /// a show into a hide.
        /// </summary>
        private void ShowHideGenericToolbar(bool show, bool userAction, string display, bool overrideAlwaysShowToolbars = false)
        {
            bool shouldDisplayGeneric = show;
            System.Drawing.Rectangle workingArea = DisplayMapper.GetWorkingAreaForDisplayAsRectangle(display);
            // Default centre X used only when no saved position exists. For example, a
            // working-area right of 1920 with DPIX 1.25 gives 1920/1.25 - 300 = 1236.
            double toolbarLeftPos = ((double)workingArea.Right / DPIUtils.DPIX) - UX_TOOLBAR_OFFSET;
            ExtendedToolbarWindow toolbarWin = null;

            // Calls _fsController without a null check; SetFullScreenController must have run.
            if (shouldDisplayGeneric)
            {
                shouldDisplayGeneric &= !_fsController.IsFullScreenWindowForegroundOnDisplay(display);
            }

            if (shouldDisplayGeneric)
            {
                bool wasCreated = false;
                toolbarWin = CreateOrFindExtendedToolbarWindow(display, ToolbarType.Generic, out wasCreated);
            }

            // Fallback lookup so that a hide request can reach an existing window.
            if (toolbarWin == null)
            {
                toolbarWin = _toolbarMapper.GetToolbar(display, ToolbarType.Generic) as ExtendedToolbarWindow;
            }

            if (toolbarWin != null)
            {
                if (shouldDisplayGeneric)
                {
                    ConfigureAndShowToolbar(toolbarWin, toolbarLeftPos, toolbarWin.CurrentTool);
                }
                else
                {
                    Logger.Log(LogLevel.Debug, "HT - ToolbarController", @"ShowHideGenericToolbars");
                    // The override flag is passed through, so only ToggleGenericToolbar's hide,
                    // which passes true, uses the override path.
                    toolbarWin.HideToolbarWithCheck(overrideAlwaysShowToolbars);
                }
            }
        }

        /// <summary>
        /// Returns whatever DisplayMapper gives for the board's rectangle; callers treat null or
        /// empty as no display.
        /// </summary>
        private string GetDisplayForBoard(int boardId)
        {
            return DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(boardId));
        }

        /// <summary>
        /// Makes every extended toolbar on a display the same size. With toolbarToMatch, the others
        /// take its size; without it, they take the maximum scaled size of the display's boards.
        /// Windows already at that size, and the model window itself, are skipped.
        /// </summary>
        private void UpdateToolbarSizes(string displayId, ExtendedToolbarWindow toolbarToMatch = null)
        {
            if (!string.IsNullOrEmpty(displayId))
            {
                // toolbarToMatch is the window that was just shown, as in ConfigureAndShowToolbar;
                // it decides the size so that its siblings follow it.
                ToolbarSize newSize = (toolbarToMatch != null) ? toolbarToMatch.InkToolbarSize : _helper.GetSBSDKConnector().GetMaxScaledToolbarSize(_toolbarMapper.GetBoardsForDisplay(displayId));
                foreach (var window in _toolbarMapper.AllToolbarsForDisplay(displayId))
                {
                    ExtendedToolbarWindow extWindow = window as ExtendedToolbarWindow;
                    if (extWindow != null)
                    {
                        if (extWindow != toolbarToMatch && extWindow.InkToolbarSize != newSize)
                        {
                            extWindow.UpdateComponentSize(_displayUtils, newSize);
                        }
                    }
                }
            }
        }

        #endregion // #region Toolbar window changes for messaging

        /// <summary>
        /// Shows an existing toolbar only; it never creates one. The type comes from the pen's
        /// hardware colour and the board's pen-ID support, and None shows nothing.
        /// </summary>
        private void ShowToolbar(int boardId, int pointerId)
        {
            string displayId = GetDisplayForBoard(boardId);
            // Here the pen-ID flag is passed from BoardInfo, whereas GetToolbarTypeForPointerId
            // always passes false.
            ToolbarType tt = ToolbarTypeHelper.GetToolbarTypeFromHWColor(_helper.GetPenHWColorFromPointerId(pointerId), BoardInfo.GetInstance().SupportsPenId(boardId));
            if (tt != ToolbarType.None)
            {
                var toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
                if (toolbarWin != null)
                {
                    IntPtr hwndBehind;
                    toolbarWin.ShowToolbar(ShouldBeTopMost(toolbarWin, out hwndBehind), hwndBehind.ToInt32());
                    // After showing, the other toolbars on the display are resized to the boards'
                    // maximum scaled size.
                    UpdateToolbarSizes(displayId);
                }
            }
        }

        /// <summary>
        /// Reports whether the mapper holds a toolbar of that type for the display; the window's
        /// own visibility is not checked, and a null or empty display gives false.
        /// </summary>
        public bool IsToolbarVisible(string displayId, ToolbarType tt)
        {
            if(String.IsNullOrEmpty(displayId))
            {
                return false;
            }
            // Any registered toolbar counts, extended or full-screen.
            return (_toolbarMapper.GetToolbar(displayId, tt) != null);
        }

        /// <summary>
        /// Shows an existing extended toolbar again unless the user dismissed it by hand; null or
        /// empty display IDs are ignored.
        /// </summary>
        public void ShowExistingToolbar(string displayId, ToolbarType tt)
        {            
            if(!String.IsNullOrEmpty(displayId))
            {
                ExtendedToolbarWindow toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;                                        
                // ManuallyDismissed blocks this path. Pen-tray pen-down handling clears the flag.
                if (toolbarWin != null && !toolbarWin.ManuallyDismissed) 
                {          
                    IntPtr hwndBehind;
                    toolbarWin.ShowToolbar(ShouldBeTopMost(toolbarWin, out hwndBehind), hwndBehind.ToInt32());
                }
            }
        }

        /// <summary>
        /// Help button handler. It passes true, unlike the automatic check in CheckForSplash, and
        /// as async void it has no caller to report errors to.
        /// </summary>
        private async void toolbar_ToolbarHelp(object sender, EventArgs e)
        {
            await SplashWindow.CheckToShowSplash(_helper, _displayUtils, _toolbarSize, true);
        }

        /// <summary>
        /// Returns the existing extended toolbar for the display and type, or creates and registers
        /// one. wasCreated is true only when this call built the window. Event handlers are
        /// re-attached on every call, so each one stays subscribed exactly once.
        /// </summary>
        private ExtendedToolbarWindow CreateOrFindExtendedToolbarWindow(string displayId, ToolbarType tt, out bool wasCreated)
        {
            wasCreated = false;
            ExtendedToolbarWindow win = null;
            // Create new toolbar only if its necessary.
            lock (toolbarCreationSyncObject)
            {
                // The lookup and the creation share one lock, so two callers cannot both create a
                // window for the same display and type.
                win = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
                // ToolbarType.None is never created; the call just returns whatever the mapper
                // holds for it, normally null.
                if (win == null && tt != ToolbarType.None)
                {
                    try
                    {
                        // If this constructor throws ArgumentException, the error is logged, win
                        // stays null and wasCreated stays false, so callers see null.
                        win = new ExtendedToolbarWindow(displayId, tt, this, _helper, _idleManager, _pointerDownWindowTracker, _toolbarMapper);
                        wasCreated = true;
                        win.DisplayId = displayId;
                        // Starts at Regular; callers such as ConfigureAndShowToolbar and
                        // UpdateAndShowToolbarOnDisplay then set the size for the display's
                        // boards.
                        win.UpdateComponentSize(_displayUtils, ToolbarSize.Regular);
                        win.ToolbarType = tt;
                        // ToolbarHelp is attached only at creation, unlike the three handlers
                        // below.
                        win.ToolbarHelp += toolbar_ToolbarHelp;
                        _toolbarMapper.AddToolbar(tt, win);
                    }
                    catch (ArgumentException ex)
                    {
                        Logger.Log(LogLevel.Error, "CreateOrFindExtendedToolbarWindow", "Failed to create a toolbar of type {0} on display {1}", tt, displayId);
                        Logger.LogException("CreateOrFindExtendedToolbarWindow", ex);
                    }
                }
                if (win != null)
                {
                    // Removing a handler before adding it makes these subscriptions idempotent.
                    // Calling this method many times on the same window still leaves exactly one
                    // handler of each kind.
                    win.ToolbarToolSelectedWithXML -= toolbar_ToolbarToolSelectedWithXML;
                    win.ToolbarToolSelectedWithXML += toolbar_ToolbarToolSelectedWithXML;
                    win.Closed -= toolbar_Closed;
                    win.Closed += toolbar_Closed;
                    win.ToolbarContactDown -= toolbar_ToolbarContactDown;
                    win.ToolbarContactDown += toolbar_ToolbarContactDown;
                }
            }
            return win;
        }

        /// <summary>
        /// A pen contact on a toolbar by a different pointer than the toolbar's current one
        /// switches the toolbar to that pen's tool. Finger contacts and repeat contacts by the same
        /// pointer change nothing.
        /// </summary>
        private void toolbar_ToolbarContactDown(Window w, int contactId, Point pt, Size size)
        {
            ExtendedToolbarWindow ew = w as ExtendedToolbarWindow;
            // Contacts by the same pointer or by non-pen pointers return without a tool lookup.
            if (ew != null && ew.CurrentPointerId != contactId && Utilities.CheckPointerIDRepresentPen(_helper, contactId))
            {
                InkTool newTool = _helper.GetToolForPointerId(contactId);
                if (newTool != null)
                {
                    bool fromSoftware = ToolManager.FromSoftware(newTool);
                    bool fromSMARTInk = ToolManager.FromSMARTInk(newTool);
                    ew.SetCurrentTool(newTool, contactId, fromSoftware, fromSMARTInk);
                }
            }
        }

        /// <summary>
        /// Detaches the tool-selection and close handlers from a toolbar the mapper is about to
        /// drop, so the window no longer calls back into this controller.
        /// </summary>
        private void _toolbarMapper_ShouldRemoveToolbar(object sender, ShouldRemoveToolbarEventArgs e)
        {
            ExtendedToolbarWindow tb = e.Toolbar as ExtendedToolbarWindow;
            if (tb != null)
            {
                tb.ToolbarToolSelectedWithXML -= toolbar_ToolbarToolSelectedWithXML;
                tb.Closed -= toolbar_Closed;
            }
        }

        /// <summary>
        /// Converts fractions into a point inside the working area. For example, (0.25, 0.5) in a
        /// working area of (0,0) with size 1920x1040 gives (480, 520).
        /// </summary>
        private Point GeneratePositionForDisplay(string displayId, Point ptPercent)
        {
            Rect workingArea = DisplayMapper.GetWorkingAreaForDisplay(displayId);

            return new Point(workingArea.Left + (ptPercent.X * workingArea.Width), workingArea.Top + (ptPercent.Y * workingArea.Height));
        }

        /// <summary>
        /// Turns the stored fractional position into a working-area point. (0,0) is the no-position
        /// value that ConfigureAndShowToolbar checks, and it is returned when nothing is stored or
        /// either fraction lies outside 0..1.
        /// </summary>
        public Point GetSavedPosition(ExtendedToolbarWindow tb)
        {
            Point ptToolbarPosition = new Point(0, 0);
            // Looked up by display and toolbar type, so each display keeps its own position for
            // each type.
            Point? ptPercent = _positionStorage.GetPosition(tb.DisplayId, tb.ToolbarType);
            if (ptPercent.HasValue)
            {
                // Values outside the unit square are ignored, and the caller falls back to its
                // default placement.
                if (ptPercent.Value.X >= 0 && ptPercent.Value.X <= 1 &&
                    ptPercent.Value.Y >= 0 && ptPercent.Value.Y <= 1)
                {
                    // An X fraction of exactly 0 or 1 belongs to an edge. It is kept only for
                    // docked toolbars; others move to the centre, so a stored (1.0, 0.8) on an
                    // undocked toolbar becomes (0.5, 0.8).
                    Point adjusted =
                        new Point((ptPercent.Value.X == 1.0 || ptPercent.Value.X == 0) && !tb.IsDocked ? 0.5 : ptPercent.Value.X,
                            ptPercent.Value.Y);
                    ptToolbarPosition = GeneratePositionForDisplay(tb.DisplayId, adjusted);
                }
            }
            // A stored (0,0) on a docked toolbar in a working area at the origin also gives (0,0),
            // and is then treated as no saved position.
            return ptToolbarPosition;
        }

        /// <summary>
        /// Common show path. It restores state, sizes the window for the display's boards, picks
        /// the saved or default position and sets the tool. It hides the toolbar when the display
        /// has no boards, or when it is a Finger toolbar on a corporate install, and finally shows
        /// it unless a full-screen window holds the display.
        /// </summary>
        private void ConfigureAndShowToolbar(ExtendedToolbarWindow tb, double xPos, InkTool tool, bool isContactToolChange = false, bool bForcePositionUpdate = false, bool toolChangeFromSP624 = false)
        {
            if (tb != null && !string.IsNullOrEmpty(tb.DisplayId))
            {
                SBSDKConnector connector = _helper.GetSBSDKConnector();
                Rect rcWorking = RectHelpers.RectFromRectangle(DisplayMapper.GetWorkingAreaForDisplayAsRectangle(tb.DisplayId));
                ToolbarSize toolbarSize = connector.GetMaxScaledToolbarSize(_toolbarMapper.GetBoardsForDisplay(tb.DisplayId));
                // The resource is unboxed directly, so it must be stored as a double for the size
                // in use.
                double toolbarPosFromBottom = (double)_displayUtils.GetResource(toolbarSize, @"ToolbarPositionFromBottom");

                // Storage is assigned before GetSavedPosition and before showing, so later
                // position changes by the window are written to the same store.
                tb.RestoreState();
                tb.UpdateComponentSize(_displayUtils, toolbarSize);
                tb.PositionStorage = _positionStorage;

                // Default placement applies when no position is saved. For example, with xPos -1
                // and a working area from 0 to 1920 and bottom 1040, with 100 from the bottom, the
                // centre is (960, 940).
                Point ptCenter = GetSavedPosition(tb);

                // xPos below 0 means no X was supplied. A caller-supplied X, such as the pen-tray
                // XPos, is used as given.
                if (ptCenter.X == 0 && ptCenter.Y == 0)
                {
                    if (xPos < 0)
                    {
                        xPos = (rcWorking.Left + rcWorking.Right) / 2;
                    }
                    ptCenter = new Point(xPos, rcWorking.Bottom - toolbarPosFromBottom);
                }

                // A null tool falls back to a new SelectionTool, so the window always has a
                // current tool.
                if (tool == null)
                {
                    tool = new SelectionTool();    // Start with cursor tool
                }
                // Set with pointer 0 and both source flags false, whatever the caller's tool came
                // from.
                tb.SetCurrentTool(tool, 0, false, false);
                
                var boards = _toolbarMapper.GetBoardsForDisplay(tb.DisplayId);
                // A display with no boards gets its toolbar hidden, even after the tool and size
                // were set above.
                if (boards == null || boards.Count() == 0)
                {

                    tb.HideToolbar();
                    return;
                }
                // Only the first board is passed to SetInitialToolSet, which resets the toolset to
                // NotOffice for any board.
                int boardId = boards.First();
                SetInitialToolSet(boardId, tb);
                // Finger toolbars are always hidden on corporate installs, which matches the early
                // return in ShowHideFingerToolbar.
                if (tb.ToolbarType == ToolbarType.Finger && SettingsHelper.IsCorporateInstall(null))
                {
                    tb.HideToolbar();
                    return;
                }

                // If the user touched this toolbar's X to hide it, and it was the finger
                // toolbar, don't show it.
                if (!isContactToolChange || !tb.ManuallyDismissed)
                {
                    // Nothing is shown until _fsController has been set, or while a full-screen
                    // window is in the foreground on the display.
                    if (_fsController != null && !_fsController.IsFullScreenWindowForegroundOnDisplay(tb.DisplayId))
                    {
                        ShowToolbarInternal(ptCenter, tb, bForcePositionUpdate, toolChangeFromSP624);
                        // tb is passed as the model, so its siblings on the display adopt the size
                        // just given to it.
                        UpdateToolbarSizes(tb.DisplayId, tb);
                    }
                }
            }
        }

        /// <summary>
        /// True between CAPTURE_STARTING and CAPTURE_STOPPING. Toolbars shown during that time are
        /// hidden straight away.
        /// </summary>
        bool _bCaptureStarting = false;
        /// <summary>
        /// Every window hidden for a capture, whether by HideToolbarsForCapture or by a show during
        /// a capture. RestoreToolbarsHiddenForCapture restores them in order and empties the list.
        /// </summary>
        List<IScreenCaptureLaucher> _toolbarsHiddenForCapture = new List<IScreenCaptureLaucher>();

        /// <summary>
        /// Shows the toolbar with the z-order from ShouldBeTopMost. It does nothing for tool
        /// changes flagged by IsBoardSP624 while HidePenToolbarPerm is set.
        /// </summary>
        private void ShowToolbarInternal(Point ptCenter, ExtendedToolbarWindow tb, bool forcePositionUpdate, bool toolChangeFromSP624)
        {
            // Only the flagged tool-change path is blocked, so explicit show requests still work
            // while the permanent-hide flag is set.
            if (CommandLineProperty.HidePenToolbarPerm && toolChangeFromSP624)
                return;

            IntPtr hwndBehind;
            // During a capture the toolbar is still shown, so that its position and state are
            // applied, then hidden for the capture and queued so the restore brings it back.
            if (_bCaptureStarting)
            {
                tb.ShowToolbar(ptCenter.X, ptCenter.Y, ShouldBeTopMost(tb, out hwndBehind), hwndBehind.ToInt32(), forcePositionUpdate);
                tb.HideForCapture();
                _toolbarsHiddenForCapture.Add(tb as IScreenCaptureLaucher);
            }
            else
            {
                tb.ShowToolbar(ptCenter.X, ptCenter.Y, ShouldBeTopMost(tb, out hwndBehind), hwndBehind.ToInt32(), forcePositionUpdate);
            }
        }

        /// <summary>
        /// Returns true only when no full-screen tool runs on the display, the splash screen is not
        /// visible on it, and neither tracked foreground handle is set. hwndBehind tells the caller
        /// which window to sit behind when the result is false.
        /// </summary>
        private bool ShouldBeTopMost(ExtendedToolbarWindow toolbar, out IntPtr hwndBehind)
        {
            // The helper gives the full-screen tool state and also writes the first candidate for
            // hwndBehind.
            bool isFSToolRunning = _helper.IsFullScreenToolRunning(toolbar.DisplayId, out hwndBehind);
            bool isSplashVisible = (toolbar.DisplayId != null) && toolbar.DisplayId.Equals(SplashWindow.DisplayId) && SplashWindow.SplashIsVisible;
            // With no handle from the helper, the display's monitor window from VellaNia.InkLayer
            // is used instead. A null DisplayId keeps zero.
            if (hwndBehind.ToInt32() == 0 && toolbar.DisplayId != null)
            {
                hwndBehind = VellaNia.InkLayer.GetMonitorWindowHandleForDisplay(toolbar.DisplayId);
            }

            // A tracked handle from the named processes always replaces the earlier candidate.
            if (_smartTeamWorksHwnd != IntPtr.Zero)
            {
                hwndBehind = _smartTeamWorksHwnd;
            }

            //Ideally, handling below scenario should be part of isFSToolRunning
            //But it is left as is. So added a check if there is no SMARTTeamWork.
            //Check SettingsWindow.OnClosed & ToolbarController.cs - SetZOrder
            //isFSToolRunning will be false here when the the focus changed to other windows.
            return !isFSToolRunning && !isSplashVisible && _smartTeamWorksHwnd == IntPtr.Zero && _taskSwitcherHwnd == IntPtr.Zero;
        }

        // Called via OnPenTrayEvent callback
        private void _connector_OnPenTrayEvent(object sender, PenTrayEventArgs e)
        {
            // The pen-tray handler only posts to the UI thread; _connector_OnPenTrayEventInvk does
            // the work.
            MainThreadInvoker.BeginInvoke(new PenTrayEventHandler(_connector_OnPenTrayEventInvk), sender, e);
        }

        /// <summary>
        /// Pointer IDs seen lifted or taken out of the tray. When a later ToolStart arrives with
        /// the generic pen up, the list is searched newest first for a toolbar to receive the
        /// lifted tool.
        /// </summary>
        private List<int> _penUpList = new List<int>();

        /// <summary>
        /// Pen lifts whose toolbar show is held back until a real contact arrives, keyed by pointer
        /// ID. HandleOnPointerDown consumes entries, and CleanUpPenDriftState removes expired ones.
        /// </summary>
        private Dictionary<int, PenDriftLiftEventState> _penDriftLiftState = new Dictionary<int, PenDriftLiftEventState>();

        /// <summary>
        /// Board of the most recent pen-tray or pen tool change. Tool XML without a positive
        /// pointer ID is routed to this board.
        /// </summary>
        private int _currentBoardId;

        /// <summary>
        /// Used instead of the per-pointer lookup when the ToolStart loop hands a tool to a toolbar
        /// for boards where IsBoardDragon is true.
        /// </summary>
        private InkTool _dragonPenLiftTool;

        /// <summary>
        /// Lift branch: records the pointer, creates or finds the toolbar and shows it at the
        /// event's X, or holds the show back for drift. ToolStart branch: hides the toolbar when
        /// the generic pen is down, or hands a lifted pen's tool to a toolbar when it is up.
        /// </summary>
        private void _connector_OnPenTrayEventInvk(object sender, PenTrayEventArgs e)
        {
            Logger.Log(LogLevel.Verbose, "ToolbarController",
                "_connector_OnPenTrayEventInvk: boardId={0} pointerId={1} toolType={2} isOutOfTray={3} xPos={4} color={5}",
                e.BoardId, e.PointerId, e.ToolType, e.IsOutOfTray, e.XPos, e.AssociatedColor);

            Logger.Log(LogLevel.Debug, "ToolbarController",
                "_connector_OnPenTrayEventInvk: boardId={0} pointerId={1} toolType={2} isOutOfTray={3} xPos={4} color={5}",
                e.BoardId, e.PointerId, e.ToolType, e.IsOutOfTray, e.XPos, e.AssociatedColor);

            //Dragon penEvents will be handled by toolchanged only
            if (BoardInfo.GetInstance().IsBoardDragon(e.BoardId) && e.IsContactToolChange)
                return;

            ExtendedToolbarWindow toolbarWin = null;
            _helper.GetSBSDKConnector();
            
            // Recorded before any early return, so routing of tool XML follows this board even
            // when no display is found.
            _currentBoardId = e.BoardId;
            // find out which display this event belongs to
            string displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
            // Boards whose rectangle maps to no display are ignored completely.
            if (String.IsNullOrEmpty(displayId))
            {
                return;
            }

            // The type comes from the pen colour or tool mode of this pointer, so lifting
            // different pens can target different toolbars on one display.
            ToolbarType tt = GetToolbarTypeForPointerId(e.BoardId, e.PointerId);

            // Out-of-tray and pen-up commands share this branch. The pointer is added to
            // _penUpList once, with no duplicates.
            if (e.IsOutOfTray || (e.Command == PenTrayEventArgs.TBCommand.COMMAND_PEN_UP))
            {
                //Keep track of pens that are removed from tray for Dragon PenPush
                if (!_penUpList.Contains(e.PointerId))
                    _penUpList.Add(e.PointerId);

                //When the Pen isTaken out, create or find the associated toolbar, and give that tool to the toolbar.
                //when the pen isTakenOut but gives generic tool, do not create the generic toolbar until we get the 
                //Dragon HID events giving the pointerID for the same.
                //For other boards the HID event will be the first one, hence not affected by this change.
                InkTool returnedTool = _helper.GetPenToolForPointerId(e.PointerId);
                // Falls back to a lookup keyed by the board ID when the pointer gives no tool.
                if (returnedTool == null)
                {
                    returnedTool = _helper.GetPenToolForPointerId(e.BoardId);
                }
                // Only the first lifted tool is kept for Dragon, until the next Dragon pen-down
                // clears it with the list.
                if (BoardInfo.GetInstance().IsBoardDragon(e.BoardId) && _dragonPenLiftTool == null)
                {
                    _dragonPenLiftTool = returnedTool;
                }
                bool wasCreated = false;
                
                // Returns null when creation fails or when the type is None; the event is then
                // logged and dropped.
                toolbarWin = CreateOrFindExtendedToolbarWindow(displayId, tt, out wasCreated) as ExtendedToolbarWindow;
                if (toolbarWin == null)
                {
                    Logger.Log(LogLevel.Debug, @"ToolbarController", string.Format(@"Cannot create a toolbar of type {0}, for pointerId {1} on board {2}", tt, e.PointerId, e.BoardId));
                    return;
                }
                if (wasCreated)
                {
                    Logger.Log(LogLevel.Verbose, "ToolbarController", ">>> Create ExtendedToolbarWindow for boardId={0} pointerId={1} toolbarSize={2}",
                        e.BoardId, e.PointerId, _toolbarSize);

                    Logger.Log(LogLevel.Debug, "ToolbarController", ">>> Create ExtendedToolbarWindow for boardId={0} pointerId={1} toolbarSize={2}",
                        e.BoardId, e.PointerId, _toolbarSize);
                }
                else
                {
                    // An existing toolbar that is not Docked is treated as already showing, and
                    // the event ends here without even a tool update.
                    if (toolbarWin.InteractionState != InteractionState.Docked)
                    {
                        return;
                    }
                }

                // Skip showing if we got a toolset change
                if (e.IsContactToolChange && toolbarWin.InteractionState == InteractionState.Docked)
                {
                    toolbarWin.SetCurrentTool(returnedTool);
                    Logger.Log(LogLevel.Debug, @"ToolbarController:PenDriftDetect", @"Pen drift detected, delaying toolbar [{0}] until contact",
                        tt);
                    // Keyed by pointer ID. A later pointer-down by the same pointer in
                    // HandleOnPointerDown shows the toolbar, passing the contact flag so manual
                    // dismissal is still honoured.
                    _penDriftLiftState[e.PointerId] = new PenDriftLiftEventState(e, toolbarWin);
                    return;
                }

                // Fetched again from the mapper, which returns null when the window is no longer
                // registered; ConfigureAndShowToolbar ignores a null window.
                toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
                bool isSP624 = BoardInfo.GetInstance().IsBoardSP624(e.BoardId);
                // e.XPos becomes the default centre X when no position is saved, and isSP624 lets
                // a permanent hide suppress the show.
                ConfigureAndShowToolbar(toolbarWin, e.XPos, returnedTool, e.IsContactToolChange, false, isSP624);

                if (toolbarWin != null)
                {
                    Logger.Log(LogLevel.Verbose, "ToolbarController", ">>> Show ExtendedToolbarWindow for boardId={0} pointerId={1} ToolbarType={2}",
                        e.BoardId, e.PointerId, toolbarWin.ToolbarType);

                    Logger.Log(LogLevel.Debug, "ToolbarController", ">>> Show ExtendedToolbarWindow for boardId={0} pointerId={1} ToolbarType={2}",
                        e.BoardId, e.PointerId, toolbarWin.ToolbarType);
                }
            }
            else if (e.ToolType == ToolType.ToolStart)
            {
                // Pointer-specific toolbar first, then the toolbar of the pointer's type on the
                // display.
                InkTool returnedTool = _helper.GetPenToolForPointerId(e.PointerId);

                toolbarWin = _toolbarMapper.FindToolbarForPointerId(displayId, e.BoardId, e.PointerId) as ExtendedToolbarWindow;
                if (toolbarWin == null)
                {
                    toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
                }

                if (toolbarWin != null)
                {
                    // A pen-down command, or any ToolStart from a board with a pen tray, is
                    // handled; other events on trayless boards are ignored.
                    if ((e.Command == PenTrayEventArgs.TBCommand.COMMAND_PEN_DOWN)
                        || BoardInfo.GetInstance().HasPenTray(e.BoardId))
                    {
                        // Generic pen down hides the toolbar and clears ManuallyDismissed, so the
                        // next lift can show it again.
                        if (!BoardInfo.GetInstance().IsGenericPenUp(e.BoardId))
                        {
                            toolbarWin.HideToolbarWithCheck();
                            // Cleared here, so a toolbar the user dismissed can reappear after its
                            // pen goes back down.
                            toolbarWin.ManuallyDismissed = false;
                            //Dragon PenDown events will always come to hidePen, even if its a errant event
                            //So clearing the penup list to handle/ignore penup events that has come prior to showing generic
                            if(BoardInfo.GetInstance().IsBoardDragon(e.BoardId))
                            {
                                // Boards for which IsBoardDragon is true also empty the lift list
                                // and the stored lift tool, so lift events seen before this
                                // pen-down are not acted on later.
                                _penUpList.Clear();
                                _dragonPenLiftTool = null;
                            }

                            Logger.Log(LogLevel.Debug, "ToolbarController", @">>> Hide ExtendedToolbarWindow for boardId={0} pointerId={1} ToolbarType={2}",
                                e.BoardId, e.PointerId, toolbarWin.ToolbarType);
                            Logger.Log(LogLevel.Verbose, "ToolbarController", @">>> Hide ExtendedToolbarWindow for boardId={0} pointerId={1} ToolbarType={2}",
                                e.BoardId, e.PointerId, toolbarWin.ToolbarType);
                        }
                        else
                        {
                            // Only pointers recorded as lifted are handled. For other boards the
                            // pointer is removed first; boards for which IsBoardDragon is true
                            // keep it.
                            if (_penUpList.Contains(e.PointerId))
                            {
                                //Dragon PenDown Events will always show the toolbar, so no need to remove from the pentraylist.This is done to handle/ignore any pentray up events that come later
                                if(!BoardInfo.GetInstance().IsBoardDragon(e.BoardId))
                                    _penUpList.Remove(e.PointerId);

                                // Walks the list newest first and stops at the first toolbar that
                                // gets a non-null tool. For example, with list [5, 7] and event
                                // pointer 5 on another board, the list becomes [7] and pointer 7
                                // is tried.
                                for (int pointerIndex = _penUpList.Count - 1; pointerIndex >= 0; pointerIndex--)
                                {
                                    int pointerId = _penUpList[pointerIndex];
                                    toolbarWin = _toolbarMapper.FindToolbarForPointerId(displayId, e.BoardId, pointerId) as ExtendedToolbarWindow;
                                    if (toolbarWin != null)
                                    {
                                        if (BoardInfo.GetInstance().IsBoardDragon(e.BoardId))
                                        {
                                            // Uses the first lift tool kept for the board rather
                                            // than a per-pointer lookup.
                                            returnedTool = _dragonPenLiftTool;
                                        }
                                        else
                                        {
                                            returnedTool = _helper.GetPenToolForPointerId(pointerId);
                                        }
                                        // A null tool moves the search on to the next older
                                        // pointer.
                                        if (returnedTool != null)
                                        {
                                            toolbarWin.SetCurrentTool(returnedTool, pointerId, false, false);
                                            //exit for loop for now.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the closed window from the mapper; _toolbarMapper_ShouldRemoveToolbar detaches
        /// this controller's handlers from a toolbar the mapper is dropping.
        /// </summary>
        private void toolbar_Closed(object sender, EventArgs e)
        {
            _toolbarMapper.RemoveToolbar(sender as IToolbarWindow);
        }

        /// <summary>
        /// IntPtr.Zero is never a toolbar. Only extended toolbars are compared, so full-screen
        /// toolbar handles give false.
        /// </summary>
        public bool IsWindowToolbarWindow(IntPtr window)
        {
            if (window == IntPtr.Zero)
            {
                return false;
            }
            // A linear search over every registered toolbar.
            foreach (IToolbarWindow tool in _toolbarMapper.AllToolbars)
            {
                ExtendedToolbarWindow extTool = tool as ExtendedToolbarWindow;
                if (extTool != null && extTool.WindowHandle == window)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any type other than Finger, including None, counts as a pen.
        /// </summary>
        public bool IsPointerIdAPen(int pointerId)
        {
            return (GetToolbarTypeForPointerId(_helper.GetBoardIdFromPointerId(pointerId), pointerId) == ToolbarType.Finger) ? false : true;
        }

        /// <summary>
        /// get the list of all visible idle toolbars, used for toucherbridge detection code
        /// </summary>
        /// <param name="displayId"></param>
        /// <returns></returns>
        public List<IdleToolbarWindow> GetIdleToolbarsForDisplay(string displayId)
        {
            // One idle window per extended toolbar on the display, whatever its state; null or
            // empty display IDs give an empty list.
            List<IdleToolbarWindow> retVal = new List<IdleToolbarWindow>();
            if (!string.IsNullOrEmpty(displayId))
            {
                foreach (IToolbarWindow win in _toolbarMapper.AllToolbarsForDisplay(displayId))
                {
                    ExtendedToolbarWindow tool = win as ExtendedToolbarWindow;
                    if (tool != null)
                    {
                        // Only extended toolbars are included.
                        retVal.Add(tool.GetIdleToolbar());
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Subtracted from the DPI-scaled right edge of the working area in ShowHideGenericToolbar
        /// to get the default centre X of the generic toolbar.
        /// </summary>
        private static readonly int UX_TOOLBAR_OFFSET = 300;

        /// <summary>
        /// True when the two wheels are closer horizontally than half the width. For example, a
        /// toolbar at Left 100 and a point at X 150, both with wheel offset 20, differ by 50, which
        /// is less than 200/2, so the result is true.
        /// </summary>
        private static bool SameDockSide(Point ptToolbar, ExtendedToolbarWindow tb, ExtendedToolbarWindow toolbar, double width)
        {
            return (Math.Abs((toolbar.Left + toolbar.WheelLeftOffset) - (ptToolbar.X + tb.WheelLeftOffset)) < width / 2);
        }

        /// <summary>
        /// Resolves overlaps between the target area and the other toolbars on the display. Each
        /// colliding toolbar is pushed away by the overlap, and if the pushed toolbar would leave
        /// the working area or hit a third toolbar, the target moves instead. Returns the target's
        /// possibly shifted top-left.
        /// </summary>
        public Point AdjustToolbarToAvoidOverlapping(Rect targetRect, ExtendedToolbarWindow tb)
        {
            // First find potential collisions
            List<ExtendedToolbarWindow> toolbars = new List<ExtendedToolbarWindow>(_toolbarMapper.GetToolbarsForDisplay<ExtendedToolbarWindow>(tb.DisplayId));
            // The collision list is built once, before any toolbar moves. A toolbar pushed into a
            // new overlap by a later step is not checked again.
            List<ExtendedToolbarWindow> collisions = new List<ExtendedToolbarWindow>(
                toolbars.Where(x => x.GetVisibleAvoidanceArea().IntersectsWith(targetRect) && x != tb));
            // Working-area limits used both to turn the push at the top and bottom edges and to
            // reject pushes that leave the area.
            Rect rcWork = DisplayMapper.GetWorkingAreaForDisplay(tb.DisplayId);

            // Centre of the target, recomputed whenever the target itself moves.
            Point ptTarget = new Point(targetRect.Left + (targetRect.Width / 2), targetRect.Top + (targetRect.Height / 2));
            foreach (var toolbar in collisions)
            {
                // No need to do this with both docked, as this only happens after undocking a toolbar.
                if (toolbar.IsDocked && tb.IsDocked) continue;
                // Pairs where both toolbars are docked are skipped, so docked toolbars never push
                // each other.
                Rect rcToolbar = toolbar.GetVisibleAvoidanceArea();
                Point ptToolbar = new Point(rcToolbar.Left + (rcToolbar.Width / 2), rcToolbar.Top + (rcToolbar.Height / 2));
                // The direction runs from the colliding toolbar to the target; only the signs of
                // its X and Y are used below.
                Vector vecCenters = new Vector(ptTarget.X - ptToolbar.X, ptTarget.Y - ptToolbar.Y);
                // The overlap size is the distance moved on each axis, so a push moves both
                // horizontally and vertically.
                Rect rcIntersect = Rect.Intersect(rcToolbar, targetRect);
                // Near the bottom edge Y is forced to -1, which pushes the other toolbar down and,
                // in the fallback, moves the target up. The top check comes second, so it wins
                // when both apply.
                if (targetRect.Bottom + rcIntersect.Height >= rcWork.Bottom)
                {
                    vecCenters.Y = -1;
                }
                // Near the top edge Y becomes +1, which pushes the other toolbar up and, in the
                // fallback, moves the target down.
                if (targetRect.Top - rcIntersect.Height <= rcWork.Top)
                {
                    vecCenters.Y = +1;
                }
                // Worked example: target (100,100) with size 200x50 and toolbar (250,100) with the
                // same size overlap by 50x50. The centres give X -150 and Y 0, so the toolbar
                // moves by (+50, -50) to (300,50).
                rcToolbar.Offset((vecCenters.X < 0) ? rcIntersect.Width : -rcIntersect.Width,
                                 (vecCenters.Y < 0) ? rcIntersect.Height : -rcIntersect.Height);

                // Rejects the push if the moved toolbar would leave the working area or overlap
                // any toolbar other than itself and the target.
                if ((rcToolbar.Left < rcWork.Left) ||
                    (rcToolbar.Top < rcWork.Top) ||
                    (rcToolbar.Right > rcWork.Right) ||
                    (rcToolbar.Bottom > rcWork.Bottom) ||
                    (toolbars.Where(x => x != tb && x != toolbar && x.GetVisibleAvoidanceArea().IntersectsWith(rcToolbar)).Count() > 0))
                {
                    // Fallback: the target moves by the overlap on each axis, toward its own side
                    // of the centre line, and its centre is updated for the next collision.
                    targetRect.Offset((vecCenters.X > 0) ? rcIntersect.Width : -rcIntersect.Width,
                                      (vecCenters.Y > 0) ? rcIntersect.Height : -rcIntersect.Height);
                    ptTarget = new Point(targetRect.Left + (targetRect.Width / 2), targetRect.Top + (targetRect.Height / 2));
                }
                else
                {
                    // Accepted push: the other toolbar's panels are hidden and it is repositioned
                    // by its wheel centre, the centre of the shifted rectangle.
                    Point ptNew = new Point((rcToolbar.Left + rcToolbar.Right) / 2, (rcToolbar.Top + rcToolbar.Bottom) / 2);
                    toolbar.HidePanels(false);
                    toolbar.SetPositionFromWheelCenter(ptNew, false, true);
                }
            }

            // Only the target's top-left is returned; other toolbars may already have moved as a
            // side effect.
            return targetRect.TopLeft;
        }

        /// <summary>
        /// The same for a toolbar window whose top-left is to be windowTopLeft: returns the top-left
        /// it should take instead.
        /// </summary>
        internal Point AdjustToolbarToAvoidOverlapping(Point windowTopLeft, InkToolbarWindow window)
        {
            // Anything other than an ExtendedToolbarWindow is returned unchanged.
            ExtendedToolbarWindow tb = window as ExtendedToolbarWindow;
            if (tb == null)
            {
                return windowTopLeft;
            }
            // The avoidance area is moved to where it would be with the window's top-left at
            // windowTopLeft. The offset between the window and its area stays the same.
            Rect area = tb.GetVisibleAvoidanceArea();
            area.Offset(windowTopLeft.X - tb.Left, windowTopLeft.Y - tb.Top);
            Point adjusted = AdjustToolbarToAvoidOverlapping(area, tb);
            // Maps the area's shift back to window coordinates. For example, with Left 100, area
            // Left 120 and target X 500, the area goes to 520; if it is adjusted to 480, the
            // result is 500 + 480 - 520 = 460.
            return new Point(windowTopLeft.X + adjusted.X - area.Left, windowTopLeft.Y + adjusted.Y - area.Top);
        }

        /// <summary>
        /// A docked idle toolbar stays on its edge and only moves up or down out of overlaps.
        /// </summary>
        internal void AdjustIdleDockedToolbarToAvoidToolbars(Point windowTopLeft, InkToolbarWindow window)
        {
            // Only the vertical result is applied, so the window keeps its edge and moves only up
            // or down.
            window.Top = AdjustToolbarToAvoidOverlapping(windowTopLeft, window).Y;
        }

        /// <summary>
        /// Applies the z-order decision from ShouldBeTopMost to every extended toolbar. Toolbars
        /// not allowed on top are pushed behind or to the bottom and get a retry count of 3.
        /// Toolbars allowed on top are raised, count their retries down, and are forced to the
        /// foreground when the count reaches 0.
        /// </summary>
        public void BringToolbarsToTop()
        {
            foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
            {
                ExtendedToolbarWindow tb = win as ExtendedToolbarWindow;
                if(tb != null)
                {
                    IntPtr hwndBehind = IntPtr.Zero;

                    // hwndBehind starts at zero and is filled in by ShouldBeTopMost.
                    if (!ShouldBeTopMost(tb, out hwndBehind))
                    {
                        tb.SetTopMost(false);
                        //Making toolbar to non topmost with retrycount as 3
                        tb.CountRemainingUntilForeground = 3;
                        // Compared with the tracked handle of the named processes. Non-docked
                        // toolbars are set to Idle right away and moved to the bottom rather than
                        // behind that window.
                        if (hwndBehind == _smartTeamWorksHwnd)
                        {
                            //force it to make it the window to desired state instead of waiting for the WindowMonitor to notice.
                            if (tb.InteractionState != InteractionState.Docked)
                            {
                                // Docked toolbars keep their state; only non-docked ones switch to
                                // Idle.
                                tb.InteractionState = InteractionState.Idle;
                            }

                            //This is used to Move the window to the bottom instead of behind STW.exe.
                            //Toolbar trapped behind SMARTLearningModule.exe in multidisplay mode
                            NativeInteropHelpers.MoveWindowToBottom(tb.WindowHandle);
                        }
                        else
                        {
                            //After closing polypad in Mon2 immersive mode the toolbar overlaps onto the desktop
                            NativeInteropHelpers.MoveBehindWindow(tb.WindowHandle, hwndBehind);
                        }
                    }
                    else 
                    {
                        // Worked example: after a count of 3, three later topmost passes bring it
                        // to 2, 1 and 0, and the third pass forces the foreground and sets -1, so
                        // the next pass does nothing.
                        tb.SetTopMost(true);
                        //Using the full power of SBDSKConnector here, this is used over MoveBeneathWindow
                        //Toolbar trapped behind SMARTLearningModule.exe in multidisplay mode
                        NativeInteropHelpers.MoveToTopOfZOrder(tb.WindowHandle);

                        //Decerement the count here and check if we are out of retries...
                        if (tb.CountRemainingUntilForeground > 0)
                        {
                            // Values of 0 or -1 are not decremented; -1 means there is nothing
                            // left to retry.
                            tb.CountRemainingUntilForeground--;
                        }

                        //Here we are done retrying - we should stop the retries after handling here.
                        //We are first setting the toolbar window to topmost or lagging behind and 
                        //then trying to see at a later point if that finally becomes the foreground window.
                        //If not, we will force it to be in foreground.
                        //We are counting retries in the count, so the overhead of calling setforegroundwindow etc is reduced.
                        if (tb.CountRemainingUntilForeground == 0)
                        {
                            //Set the count to -1 so that you are not doing this at next pass.
                            tb.CountRemainingUntilForeground = -1;
                            NativeInteropHelpers.ForceWindowIntoForeground(tb.WindowHandle);
                        }
                    }
                }
            }
        }

        #region ExtendedToolbar_EventHandlers

        /// <summary>
        /// Sends different toolchanges for Generic and Finger (Pen Tray) toolbars
        /// The PointerId is necessary to determine which board the toolchange should be sent to
        /// </summary>
        private void toolbar_ToolbarToolSelectedWithXML(ExtendedToolbarWindow toolbar, string toolChangeXml)
        {
            // Hidden toolbars send nothing, so selecting a tool on an invisible window has no
            // effect on any board.
            if (!toolbar.IsVisible)
            {
                return;
            }

            string xmlAfterModifications = null;
            var boardInfo = BoardInfo.GetInstance();

            // Blank or whitespace XML is ignored. Toolbar types other than Finger and Generic send
            // nothing either.
            if (!string.IsNullOrWhiteSpace(toolChangeXml))
            {
                // Finger path: the XML gets the attribution tag, finger mode, no pointer ID and
                // the source marker, and then goes to each board on the display.
                if (toolbar.ToolbarType == ToolbarType.Finger)
                {
                    string mouseMode = "finger";
                    xmlAfterModifications = ToolManagerHelper.SetAttributionTag(toolChangeXml, toolbar.attributionPanel.SelectedAttributionName);
                    xmlAfterModifications = ToolManagerHelper.SetMetadataMode(xmlAfterModifications, mouseMode);
                    xmlAfterModifications = ToolManagerHelper.RemovePointerId(xmlAfterModifications);
                    xmlAfterModifications = ToolManagerHelper.SetSourceAsSMARTInk(xmlAfterModifications);

                    // With no boards on the display, the XML is sent once to board 0.
                    IEnumerable<int> boardsForDisplay = _toolbarMapper.GetBoardsForDisplay(toolbar.DisplayId);
                    if (boardsForDisplay.Count() == 0)
                    {
                        _helper.SetSBSDKToolFromXML(0, xmlAfterModifications);
                        return;
                    }
                    foreach (int boardId in boardsForDisplay)
                    {
                        #region IOS Duet SR20 HackTeam Workaround
                        if (!boardInfo.SupportsTouchRecognition(boardId) && boardInfo.IsHIDModeOnly(boardId) && mouseMode == "pen")
                        {
                            string xmlMouseFix = ToolManagerHelper.SetAttributionTag(toolChangeXml, toolbar.attributionPanel.SelectedAttributionName);

                            xmlMouseFix = ToolManagerHelper.SetMetadataMode(xmlMouseFix, "finger");
                            xmlMouseFix = ToolManagerHelper.SetSourceAsSMARTInk(xmlMouseFix);
                            _helper.SetSBSDKToolFromXML(boardId, xmlMouseFix);
                        }
                        #endregion

                        _helper.SetSBSDKToolFromXML(boardId, xmlAfterModifications);
                    }
                }
                else if (toolbar.ToolbarType == ToolbarType.Generic)
                {
                    // Generic path: the target board comes from the pointer ID when it is
                    // positive, otherwise from the last board seen in pen-tray or pen tool change
                    // events.
                    int pointerId = ToolManagerHelper.GetPointerIDFromToolchange(toolChangeXml);

                    int boardId = 0;
                    // A pointer ID of 0 or below, including -1, uses _currentBoardId.
                    if (pointerId > 0)
                    {
                        boardId = _helper.GetBoardIdFromPointerId(pointerId);
                    }
                    else
                    {
                        boardId = _currentBoardId;
                    }

                    // temporary adjustment to workaround an issue with SP624 sending a touch event after pen toolchange.
                    if (boardInfo.IsBoardSP624Touch(boardId))
                    {
                        // When the chosen board is flagged by IsBoardSP624Touch, the change is
                        // sent to the first board on the same display flagged by IsBoardSP624Pen;
                        // with no such board the original board is kept.
                        foreach (int bId in _toolbarMapper.GetBoardsForDisplay(toolbar.DisplayId))
                        {
                            if (boardInfo.IsBoardSP624Pen(bId))
                            {
                                boardId = bId;
                                break;
                            }
                        }
                    }

                    // Order matters: SetCorrectToolXML removes the source attribute in some cases,
                    // so the source marker must be applied after it.
                    xmlAfterModifications = ToolManagerHelper.SetAttributionTag(toolChangeXml, toolbar.attributionPanel.SelectedAttributionName);
                    // Resolves the board again from the XML's own pointer ID, so the mode is based
                    // on the same board as the routing above.
                    xmlAfterModifications = SetCorrectToolXML(xmlAfterModifications);
                    xmlAfterModifications = ToolManagerHelper.SetSourceAsSMARTInk(xmlAfterModifications);

                    _helper.SetSBSDKToolFromXML(boardId, xmlAfterModifications);
                }
            }
        }

        /// <summary>
        /// Sets the metadata mode in the tool XML. Pen pointers get pen mode. Other pointers get
        /// pen mode, with pointer_id and source removed, when the pen is out of the tray, the board
        /// has no touch input, or the board is in one of two flagged families; otherwise they get
        /// finger mode.
        /// </summary>
        private string SetCorrectToolXML(string toolXML)
        {
            string retVal = toolXML;

            // The pointer ID is read from the XML itself, so pen detection and board choice follow
            // the XML rather than the toolbar.
            int pointerId = ToolManagerHelper.GetPointerIDFromToolchange(retVal);

            int boardId = 0;
            if (pointerId > 0)
            {
                boardId = _helper.GetBoardIdFromPointerId(pointerId);
            }
            else
            {
                boardId = _currentBoardId;
            }

            // Decides pen versus non-pen only from the pointer ID.
            bool isPenEvent = Utilities.CheckPointerIDRepresentPen(_helper, pointerId);
            bool hasPenTray = Utilities.IsPenIdBoard(boardId);
            bool isTouchSupported = _helper.SupportsTouchInput(boardId);
            bool isPointerIdNeg1 = false;

            // A pointer ID of -1 on a pen-ID board marks the change as not tied to a pointer,
            // which later stops the next-pen-contact flag from being set.
            if (pointerId == -1 & hasPenTray)
            {
                isPointerIdNeg1 = true;
            }


            // Pen pointers only get the mode set; pointer_id and source stay as they are.
            if (isPenEvent)
            {
                retVal = ToolManagerHelper.SetMetadataMode(retVal, "pen");
            }
            else
            {
                // Any one condition is enough for pen mode. Only boards that report touch support,
                // with the pen in the tray and neither family flag, fall through to finger mode.
                if (Utilities.CheckPenOutOfTray(boardId) || !isTouchSupported || BoardInfo.GetInstance().IsBoardPenTrayAbsentButReportedPresent(boardId) || BoardInfo.GetInstance().IsBoardRoute56Family(boardId))
                {

                    // Both attributes are removed before the mode is set; the caller then adds the
                    // source marker again.
                    retVal = ToolManagerHelper.RemoveToolMetaDataAttribute(retVal, "pointer_id");
                    retVal = ToolManagerHelper.RemoveToolMetaDataAttribute(retVal, "source");

                    // Next-pen-contact is requested only for pen-ID boards when the pointer ID is
                    // not -1.
                    if (hasPenTray && !isPointerIdNeg1)
                    {
                        retVal = ToolManagerHelper.SetNextPenContact(retVal, true);
                    }
                    retVal = ToolManagerHelper.SetMetadataMode(retVal, "pen");
                }
                else
                {
                    // Finger mode leaves pointer_id and source untouched.
                    retVal = ToolManagerHelper.SetMetadataMode(retVal, "finger");
                }
            }

            return retVal;
        }


        /// <summary>
        /// Type comes from the pen's hardware colour, with pen-ID support always passed as false.
        /// The result is Finger when the mode is "finger" in any letter case, or when there is no
        /// mode and the colour gives None. An explicit mode argument takes priority over the tool's
        /// own mode.
        /// </summary>
        private ToolbarType GetToolbarTypeForPointerId(int boardId, int pointerId, string mode = null)
        {
            Color penColor = _helper.GetPenHWColorFromPointerId(pointerId);
            InkTool tool = _helper.GetToolForPointerId(pointerId);
            // The tool's mode is used only when the caller passed null; an empty string passed in
            // is kept and counts as no mode below.
            if (mode == null && tool != null)
            {
                mode = tool.Mode;
            }

            // For example, mode "Finger" gives Finger whatever the colour. A null mode, no tool
            // and an unknown colour give None, which then becomes Finger. A non-finger mode with
            // an unknown colour stays None.
            ToolbarType tt = ToolbarTypeHelper.GetToolbarTypeFromHWColor(penColor, false);
            if (!String.IsNullOrEmpty(mode) && mode.ToLowerInvariant().Equals("finger") ||
                (String.IsNullOrEmpty(mode) && tt == ToolbarType.None))
            {
                tt = ToolbarType.Finger;
            }
            return tt;
        }

        /// <summary>
        /// Only posts the event to the UI thread; connector_OnPenToolChangeInvk does the work.
        /// </summary>
        private void connector_OnPenToolChange(object sender, ToolChangedExEventArgs e)
        {
            MainThreadInvoker.BeginInvoke(new ToolChangedExHandler(connector_OnPenToolChangeInvk), sender, e);
        }

        /// <summary>
        /// Records which pointer drives the toolbar type, shows a hidden Generic toolbar for a real
        /// tool on suitable displays, and passes the tool to the toolbar unless the change came
        /// from a contact.
        /// </summary>
        private void connector_OnPenToolChangeInvk(object sender, ToolChangedExEventArgs e)
        {
            // Updated even if the event ends below, so later XML without a pointer ID goes to this
            // board.
            _currentBoardId = e.BoardId;
            ToolbarType tt = GetToolbarTypeForPointerId(e.BoardId, e.PointerId, ((e.Tool != null) ? e.Tool.Mode : null));


            // find out which display this event belongs to
            string displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
            // Finger-type pointers and boards with no display are ignored here; finger tools are
            // handled in connector_OnToolChangeInvk.
            if (tt == ToolbarType.Finger || string.IsNullOrEmpty(displayId))
            {
                return;
            }

            // The pointer association is registered before any window lookup, and it is recorded
            // even when no toolbar exists yet.
            _toolbarMapper.SetPointerIdForToolbarType(displayId, tt, e.BoardId, e.PointerId);
            ExtendedToolbarWindow toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;

            // Only Generic gets this create-and-show step, and only for real tools, not ToolStart.
            if ((e.Tool != null) && (e.Tool.ToolType != ToolType.ToolStart) && (tt == ToolbarType.Generic))
            {
                // Shown when the display has a board without a pen tray, or has no
                // touch-recognition board at all.
                if (_toolbarMapper.HasAttachedNonPenTrayBoard(displayId) || !_toolbarMapper.HasAttachedTouchRecognitionBoard(displayId))
                {
                    bool wasCreated = false;
                    toolbarWin = CreateOrFindExtendedToolbarWindow(displayId, tt, out wasCreated) as ExtendedToolbarWindow;
                    if (toolbarWin != null)
                    {
                        // Only a Docked, hidden toolbar is configured and shown; a visible one
                        // keeps its place and gets the tool just below.
                        if (toolbarWin.InteractionState == InteractionState.Docked)
                        {
                            ConfigureAndShowToolbar(toolbarWin, -1, e.Tool);
                        }
                    }
                }
            }
            // Contact tool changes do not reach the toolbar here; the pen-tray path handles them.
            if (toolbarWin != null)
            {
                // On pen-ID boards, a ToolStart while the pen is out of the tray is skipped, so a
                // stored tool does not replace the lifted pen's tool.
                if (!e.IsContactToolChange)
                {
                    //Should not set the eraser from stored pen object for a penout event.
                    if ((e.Tool.ToolType == ToolType.ToolStart && _helper.SupportsPenId(e.BoardId)) && _helper.GetSBSDKConnector().PenOutOfTray(e.PointerId))
                        return;
                    // The source flags from the event are passed on, so the window can tell
                    // software and overlay changes from board changes.
                    toolbarWin.SetCurrentTool(e.Tool, e.PointerId, e.FromSoftware, e.FromSMARTInk);
                }
            }
        }

        /// <summary>
        /// Only posts the event to the UI thread; connector_OnToolChangeInvk does the work.
        /// </summary>
        private void connector_OnToolChange(object sender, ToolChangedExEventArgs e)
        {
            MainThreadInvoker.BeginInvoke(new ToolChangedExHandler(connector_OnToolChangeInvk), sender, e);
        }

        /// <summary>
        /// Finger-mode tools go to the Finger toolbar, which is shown or created when the board
        /// supports touch recognition and the tool is a creation tool. ToolXml tools also refresh
        /// the Generic toolbar on boards without touch recognition that are not flagged by
        /// IsBoardSP624.
        /// </summary>
        private void connector_OnToolChangeInvk(object sender, ToolChangedExEventArgs e)
        {
            // ignore toolset IDs
            if (e.Tool.Mode == "finger")
            {
                // For boards flagged by IsNonSBContactBoard, the same event is also queued for the
                // pen-tool path, which runs later on the UI thread.
                if (BoardInfo.GetInstance().IsNonSBContactBoard(e.BoardId))
                {
                    // connector_OnPenToolChange posts again, so that path runs after this method
                    // returns.
                    connector_OnPenToolChange(sender, e);
                }

                // The mode passed is "finger", so this always gives Finger here and the check
                // below always holds.
                ToolbarType tt = GetToolbarTypeForPointerId(e.BoardId, e.PointerId, ((e.Tool != null) ? e.Tool.Mode : null));
                if (tt == ToolbarType.Finger)
                {
                    string displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
                    ExtendedToolbarWindow toolbarWin = _toolbarMapper.GetToolbar(displayId, tt) as ExtendedToolbarWindow;
                    if (toolbarWin != null)
                    {
                        toolbarWin.SetCurrentTool(e.Tool, e.PointerId, e.FromSoftware, e.FromSMARTInk);
                        // An existing toolbar always gets the tool. It is also shown, and
                        // ShowingFinger is set, only when it is Docked and the board supports
                        // touch recognition with a creation tool selected.
                        if (BoardInfo.GetInstance().SupportsTouchRecognition(e.BoardId) && e.Tool != null && e.Tool.IsCreationTool() && toolbarWin.InteractionState == InteractionState.Docked)
                        {
                            ConfigureAndShowToolbar(toolbarWin, -1, e.Tool);
                            FingerProperty.ShowingFinger = true;
                        }
                    }
                    //If Feed back engine is enabled on touch board and no previous touch event has arrived then toolbar will be null 
                    //so, code will enter the first if block, side currentTool will not be set for the toolbar, and hence 
                    //white rectangele will be shown around the whiteboard if FEwM has already enabled.
                    else
                    {
                        // Without a toolbar, one is created only for a creation tool on a
                        // touch-recognition board; other finger tools are dropped until a toolbar
                        // exists.
                        if (BoardInfo.GetInstance().SupportsTouchRecognition(e.BoardId) && e.Tool != null && e.Tool.IsCreationTool())
                        {
                            //Current finger event also should be shown, moreover the toolbar needs to 
                            //be created, otherwise this selection event will be ignored.
                            bool wasCreated;
                            toolbarWin = CreateOrFindExtendedToolbarWindow(displayId, tt, out wasCreated);
                            if (toolbarWin != null)
                            {
                                ConfigureAndShowToolbar(toolbarWin, -1, e.Tool);
                                FingerProperty.ShowingFinger = true;
                            }
                        }
                    }
                }
            }
            // Runs for every ToolXml tool, finger or not, after the finger handling above.
            if (e.Tool != null && e.Tool.ToolType == ToolType.ToolXml)
            {
                // Change the pen drawing attributes in the Acetate layer for boards not support touch
                // board, or SP624, to synchronize the current color.
                string displayId = DisplayMapper.MapRectangleToDisplay(BoardInfo.GetInstance().GetBoardRect(e.BoardId));
                // Only boards without touch recognition and not flagged by IsBoardSP624 sync the
                // Generic toolbar; an existing toolbar is needed and none is created.
                if(!BoardInfo.GetInstance().SupportsTouchRecognition(e.BoardId) && !BoardInfo.GetInstance().IsBoardSP624(e.BoardId))
                {
                    ExtendedToolbarWindow penToolbarWindow = _toolbarMapper.GetToolbar(displayId, ToolbarType.Generic) as ExtendedToolbarWindow;
                    if (penToolbarWindow != null)
                    {
                        penToolbarWindow.SetCurrentTool(e.Tool, e.PointerId, e.FromSoftware, e.FromSMARTInk);
                    }
                }
            }
        }
        #endregion // #region ExtendedToolbar_EventHandlers

        /// <summary>
        /// Scales the window's restore bounds by DPIX and DPIY. For example, a width of 400 at DPIX
        /// 1.5 gives 600.
        /// </summary>
        private Rect GetWindowRect(Window window)
        {
            Rect rcWindow = window.RestoreBounds;

            return new Rect(rcWindow.Left * DPIUtils.DPIX, rcWindow.Top * DPIUtils.DPIY, rcWindow.Width * DPIUtils.DPIX, rcWindow.Height * DPIUtils.DPIY);
        }

        /// <summary>
        /// Returns the BoardInfo boards that lie inside the given rectangle.
        /// </summary>
        private List<int> GetAttachedBoardList(Rect windowRect)
        {
            return BoardInfo.GetInstance().WindowLocation(windowRect);
        }

        private void LoadConfig()
        {
        }

        /// <summary>
        /// Only posts the pointer-down to the UI thread; HandleOnPointerDown does the work.
        /// </summary>
        public void HandleOnPointerDownDispatch(int boardId, int pointerId, IntPtr hWnd, Point pt)
        {
            MainThreadInvoker.BeginInvoke(new TouchWindowChanged(HandleOnPointerDown), boardId, pointerId, hWnd, pt);
        }

        /// <summary>
        /// Finds the display of the touched window, shows any held-back pen-lift toolbar for this
        /// pointer, removes expired held-back entries, and then updates the temporary foreground
        /// and the toolsets of the display's toolbars.
        /// </summary>
        private void HandleOnPointerDown(int boardId, int pointerId, IntPtr hwnd, Point pt)
        {
            //Attempt to get display by window.
            string displays = null;
            // The display is taken from the window only when it lies on exactly one display.
            string[] arrDisplay = DisplayMapper.MapWindowToDisplays(hwnd); 
            // No display, or more than one, falls back to a 1x1 rectangle at the contact point.
            if (arrDisplay == null || arrDisplay.Length == 0 || arrDisplay.Length > 1)
            {
                displays = DisplayMapper.MapRectToDisplay(new Rect(pt, new Size(1, 1)));
            }
            else
            {
                displays = arrDisplay[0];
            }

            //Handle toolbar display for pen removals on pen drift boards, if we get a touch on 
            //this boardId then show the toolbar if we have to delay display because no contact was
            //detected
            if (_penDriftLiftState.ContainsKey(pointerId))
            {
                // ShouldTriggerPenLift also reports through removeItem whether the entry should be
                // dropped without triggering.
                bool removeItem = false;
                // The flag combines the two board families that SetCorrectToolXML also treats as
                // pen-out boards.
                if (_penDriftLiftState[pointerId].ShouldTriggerPenLift(BoardInfo.GetInstance().IsBoardPenTrayAbsentButReportedPresent(boardId) || BoardInfo.GetInstance().IsBoardRoute56Family(boardId) ,out removeItem))
                {
                    ExtendedToolbarWindow toolbarWin = _penDriftLiftState[pointerId].Toolbar;
                    if (toolbarWin != null)
                    {
                        // The contact flag is true, so a toolbar the user dismissed stays hidden.
                        ConfigureAndShowToolbar(toolbarWin, -1, toolbarWin.CurrentTool, true);
                    }
                    _penDriftLiftState.Remove(pointerId);
                }
                // Removing an entry that is already gone is harmless; Dictionary.Remove just
                // returns false.
                if (removeItem)
                {
                    _penDriftLiftState.Remove(pointerId);
                }
            }

            // Runs after every pointer-down, so expired entries are removed even when no entry
            // matched this pointer.
            CleanUpPenDriftState();

            if (!String.IsNullOrWhiteSpace(displays))
            {
                WindowMonitor monitor = WindowMonitor.GetInstance();
                bool isToolbarWindow = false;
                // isToolbarWindow tells whether the touched window is one of the toolbars, and
                // eval is the window's toolset class.
                WindowEvaluationClass eval = monitor.GetToolsetForWindow(hwnd, out isToolbarWindow);
                ToolbarType toolbarType = GetToolbarTypeForPointerId(boardId, pointerId);
                // A touched toolbar window, or any window classed NotOffice, becomes the temporary
                // foreground for the display.
                if (isToolbarWindow || eval == WindowEvaluationClass.NotOffice)
                {
                    monitor.SetTemporaryForegroundWindowForDisplay(displays, hwnd);
                }
                foreach (ExtendedToolbarWindow toolbar in _toolbarMapper.GetToolbarsForDisplay<ExtendedToolbarWindow>(displays))
                {
                    // Touching a normal window sets NotOffice on every toolbar of the display, but
                    // only when it is classed NotOffice; other classes change nothing here.
                    if (!isToolbarWindow)
                    {
                        if (eval == WindowEvaluationClass.NotOffice)
                        {
                            toolbar.SetCurrentToolset(WindowEvaluationClass.NotOffice);
                        }
                    }
                    else
                    {
                        // Touching a toolbar window applies its class only to toolbars of the
                        // touching pointer's type.
                        if (toolbarType == toolbar.ToolbarType)
                        {
                            toolbar.SetCurrentToolset(eval);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes held-back pen lifts whose state reports expired, so stale entries don't fire on
        /// an unrelated later contact.
        /// </summary>
        private void CleanUpPenDriftState()
        {
            if (_penDriftLiftState.Count > 0)
            {
                // The keys are copied with ToArray before removal, because removing from a
                // Dictionary while enumerating it throws.
                int[] expiredKeys = _penDriftLiftState.Keys.Where(x => _penDriftLiftState[x].IsExpired()).ToArray();
                if (expiredKeys != null)
                {
                    foreach (int key in expiredKeys)
                    {
                        _penDriftLiftState.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the mapper's view of every toolbar on a display, including full-screen ones.
        /// </summary>
        public IEnumerable<IToolbarWindow> AllToolbarsForDisplay(string displayId)
        {
            return _toolbarMapper.AllToolbarsForDisplay(displayId);
        }

        /// <summary>
        /// Resets the toolset to NotOffice whatever board ID is passed.
        /// </summary>
        private void SetInitialToolSet(int boardId, ExtendedToolbarWindow window)
        {
            // ConfigureAndShowToolbar calls this before showing, so a shown toolbar starts on the
            // NotOffice toolset until a foreground or touch event changes it.
            window.SetCurrentToolset(WindowEvaluationClass.NotOffice);
        }

        /// <summary>
        /// Hides every visible extended and full-screen toolbar for a capture and records each one
        /// for RestoreToolbarsHiddenForCapture; hidden toolbars are left alone.
        /// </summary>
        public void HideToolbarsForCapture()
        {
            foreach (IToolbarWindow win in _toolbarMapper.AllToolbars)
            {
                if (win is ExtendedToolbarWindow)
                {
                    var tb = win as ExtendedToolbarWindow;
                    // Only visible windows are hidden and recorded, so a restore never shows a
                    // toolbar that was already hidden.
                    if (tb.IsVisible)
                    {
                        tb.HideForCapture();
                        // The window is stored through the IScreenCaptureLaucher interface, which
                        // is all the restore step needs.
                        _toolbarsHiddenForCapture.Add(tb as IScreenCaptureLaucher);
                    }
                }
                if (win is FullScreenToolbarWindow)
                {
                    var tb = win as FullScreenToolbarWindow;
                    if (tb.IsVisible)
                    {
                        tb.HideForCapture();
                        _toolbarsHiddenForCapture.Add(tb as IScreenCaptureLaucher);
                    }
                }
            }
        }

        /// <summary>
        /// Restores in the order the windows were recorded and then empties the list, so each
        /// capture starts with an empty list.
        /// </summary>
        public void RestoreToolbarsHiddenForCapture()
        {
            foreach (IScreenCaptureLaucher laucher in _toolbarsHiddenForCapture)
            {
                laucher.RestoreFromHidingForCapture();
            }
            // Cleared after the loop, so a second restore call does nothing.
            _toolbarsHiddenForCapture.Clear();
        }

        /// <summary>
        /// Capture start sets the flag and hides the visible toolbars. Capture stop restores them
        /// only if a start was seen, so an unmatched stop does nothing.
        /// </summary>
        void tbController_ScreenCaptureStateChanged(object sender, ScreenCaptureStateEventArgs e)
        {
            if (e.CaptureState == ScreenCaptureState.CAPTURE_STARTING)
            {
                _bCaptureStarting = true;
                HideToolbarsForCapture();
            }
            else if (e.CaptureState == ScreenCaptureState.CAPTURE_STOPPING)
            {
                // Guards against a stop without a start, which would otherwise restore windows
                // from an older capture.
                if (_bCaptureStarting)
                {
                    _bCaptureStarting = false;
                    RestoreToolbarsHiddenForCapture();
                }
            }
        }

        /// <summary>
        /// flag to show if a confirm dialog is showing for deleting the profile on toolbar
        /// used so that no toolbar contact state changes occur while the dialog is there
        /// </summary>
        public bool IsConfirmDialogShowing
        {
            // Set to false in the constructor; it is read and set outside the code shown here.
            get;
            set;
        }

        /// <summary>
        /// Read from the AlwaysShowToolbars setting in the constructor. When true,
        /// ShowAppropriateToolbarsForDisplay shows the pen toolbar on pen-tray boards unless a
        /// full-screen presentation is running.
        /// </summary>
        public bool AlwaysShowToolbars
        {
            get;
            set;
        }

        /// <summary>
        /// Lock used only by CreateOrFindExtendedToolbarWindow around the lookup and creation of a
        /// toolbar window.
        /// </summary>
        object toolbarCreationSyncObject = new object();

#region Pointer down handling
        /// <summary>
        /// Export in the public interface so InkLayer can call it to notify when there is outside application focus shift.
        /// This is needed because we need to be able to disable dragging for toolbars if an ink lab maximized is in the which goes opaque for a MCC touch.
        /// </summary>
        /// <param name="handler"></param>
        /// <returns>bool if pointer tracker is available</returns>
        public bool AddPointerDownListener(AnyWindowTouched handler)
        {
            // The tracker is created in the constructor, so this returns true once construction
            // has finished, with the handler attached.
            if (_pointerDownWindowTracker != null)
            {
                _pointerDownWindowTracker.OnAnyWindowTouched += handler;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Detaches a handler attached by AddPointerDownListener; it does nothing when no tracker
        /// exists.
        /// </summary>
        public void RemovePointerDownListener(AnyWindowTouched handler)
        {
            if (_pointerDownWindowTracker != null)
            {
                _pointerDownWindowTracker.OnAnyWindowTouched -= handler;
            }
        }
#endregion
    }
}
