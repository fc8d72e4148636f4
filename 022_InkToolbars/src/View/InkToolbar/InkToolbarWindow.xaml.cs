/*
 * Runs a WPF ink toolbar window built from a wheel control, a tray that hosts the selected item's
 * panel, and a footer. The InteractionState dependency property drives how it looks and acts,
 * moving between Hidden, Idle, Active and Extended. ShowToolbar and HideToolbar only change that
 * property. OnInteractionStateChanged then runs the fade storyboards, passes the state to the
 * child controls, saves it per display and toolbar type, and moves the window off the top edge or
 * away from other toolbars. Tools picked in the panels go out as XML through ChangeTool, and tools
 * set from outside come in through SetCurrentTool and are mirrored into the wheel and panels.
 * Dragging, flicking and docking share the ToolbarDragHelper, the WheelLeftOffset spacer value and
 * the clip rectangle on the idle ball; sizing needs UpdateComponentSize to have run first.
 */
using InkToolbars.Events;
using InkToolbars.Model.ToolsetConfig;
using InkToolbars.PositionStorage;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using DraveZo;
using DraleRix;
using DraleRix.Events;
using SMARTInkWindowTracker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UTAPI;
using UTEnum;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Settings = DraveZo.Settings;
using Window = System.Windows.Window;

namespace InkToolbars.View.InkToolbar
{
    /// <summary>
    /// Interaction logic for InkToolbarWindow.xaml
    /// </summary>
    public partial class InkToolbarWindow : Window, ISizingComponent, IScreenCaptureLaucher, IPinChangedHandler, ICustomizingChangedHandler, IToolbarWindow
    {
        #region Dependency Properties
        // Interaction state of the ink toolbar.
        public static readonly DependencyProperty InteractionStateProperty =
            DependencyProperty.Register("InteractionState", typeof(InteractionState), typeof(InkToolbarWindow), new UIPropertyMetadata(InteractionState.Hidden, OnInteractionStatePropertyChanged));

        /// <summary>
        /// Horizontal gap between the window's left edge and the wheel column. It grows when the
        /// window shifts left to make room for a wide tray panel, so the wheel stays at the same
        /// screen spot. Its change callback resizes the spacers and saves the wheel position.
        /// </summary>
        public static readonly DependencyProperty WheelLeftOffsetProperty =
            DependencyProperty.Register("WheelLeftOffset", typeof(double), typeof(InkToolbarWindow), new UIPropertyMetadata(0.0, OnWheelLeftOffsetPropertyChanged));
        #endregion

        // generic toolbar event handlers
        public event ToolbarToolSelectedWithXMLHandler ToolbarToolSelectedWithXML;
        /// <summary>
        /// Receives the normalized wheel position from WindowPositionChangedEventHandler. The
        /// constructor sets it to null, so no position is saved until a caller assigns a store.
        /// </summary>
        public InkToolbars.PositionStorage.IPositionStorage PositionStorage { get; set; }
        public ToolbarSize InkToolbarSize
        {
            get { return _toolbarSize; }
        }

        #region Member Variables
        /// <summary>
        /// Interval in seconds used by both the snapshot timer and the show timer that retries
        /// ShowToolbar while a close-confirm dialog exists.
        /// </summary>
        private const double _snapshotInterval = 1.0; // one second
        /// <summary>
        /// Height assumed for the capture window when GetCaptureWindowLocation gets an empty size.
        /// </summary>
        public const int _snapshotWindowOffsetAbove = 100;
        /// <summary>
        /// Gap added below the toolbar when the capture window does not fit above the wheel.
        /// </summary>
        public const int _snapshotWindowOffsetBelow = 10;
        /// <summary>
        /// Tells RestoreFromHidingForCapture whether to show the window again. HideForCapture
        /// copies it from IsVisible, and ShowToolbarCommon sets it when a show request arrives
        /// during a capture.
        /// </summary>
        private bool bShouldShowOnRestore = true;
        private DispatcherTimer _snapshotTimer = new DispatcherTimer();
        /// <summary>
        /// True between HideForCapture and RestoreFromHidingForCapture; while set,
        /// ShowToolbarCommon puts off base.Show.
        /// </summary>
        bool bHidingForCapture;
        private const int offset = 10; // offset used for moving toolbar around
        private IntPtr _hWnd = IntPtr.Zero;
        /// <summary>
        /// Last tool passed to SetCurrentTool. It is kept even when that call is ignored during
        /// customizing, so OnIsCustomizingChanged can apply it again.
        /// </summary>
        private InkTool _lastReceivedInkTool;
        /// <summary>
        /// Eraser size that DoEraserClick repeats; each eraser panel size change updates it.
        /// </summary>
        private EraserSize _eraserSize = EraserSize.Medium;
        private Rect _monitorRect = new Rect();
        /// <summary>
        /// Multiplier on the starting flick speed. UpdateBoardSize averages it across the display's
        /// boards, and it is 1 when no boards are found.
        /// </summary>
        private double _flickSpeedFactor = 1;
        /// <summary>
        /// Flick slowdown per elapsed millisecond in GetNextPoint. A flick starting at speed 1.0
        /// reaches the 0.1 cut-off after (1.0 - 0.1) / 0.0025 = 360 ms.
        /// </summary>
        private const double acceleration = 0.0025;
        public event EventHandler ToolbarHelp;
        /// <summary>
        /// State loaded by RestoreState and applied when the arrival fade completes; cancelling the
        /// close dialog resets it to Idle.
        /// </summary>
        private InteractionState savedState = InteractionState.Idle;
        /// <summary>
        /// Last non-Hidden state, saved by HideToolbar and brought back by the ShowToolbar overload
        /// that takes a wheel center.
        /// </summary>
        private InteractionState _lastInterationState = InteractionState.Idle;
        /// <summary>
        /// One-shot timer that calls ShowToolbar again when ShowConfirmDialog finds a dialog
        /// already open.
        /// </summary>
        private DispatcherTimer _showTimer = new DispatcherTimer();
        /// <summary>
        /// Six-second timer that checks whether the red or black pen is lifted from the tray. It
        /// only runs while this toolbar is shown on a display with a pen-id board.
        /// </summary>
        private DispatcherTimer _redBlackPenTimer = new DispatcherTimer();
        /// <summary>
        /// Set by the first SetCurrentToolset call so the extra toolsets are added only once.
        /// </summary>
        private bool bFirstToolsetSet;

        /// <summary>
        /// Board contact consumer created in Window_Loaded. Until then it is null, and
        /// AssociateToolbarWithWindow and the mouse preview handlers do nothing.
        /// </summary>
        protected ToolbarConsumer _consumer;
        private RalsaTra.IOverlayHelper _helper;
        private IdleManager _idleManagerInstance;
        private IScreenCaptureProvider _screenCaptureProvider;
        private Color _physicalToolbarColor;
        /// <summary>
        /// Backing field for TextInjectionInProgress; only a real change to it pauses or resumes
        /// idle management.
        /// </summary>
        private bool _textInjectionInProgress;
        private ToolbarController _toolbarController;
        private double _currentFooterRowHeight;
        private bool _showAttributionToolbarItem;
        private DisplayUtils _displayUtils;
        private ToolbarSize _toolbarSize;
        private string _displayId;
        private IDisplayBoardInfoSource _displayBoardInfoSource;
        private bool _inRtoLMode;
        private ToolbarType _toolbarType;
        /// <summary>
        /// Number of pen checks in a row that found no matching pen lifted; CheckRedBlackPenStatus
        /// hides the toolbar at 2.
        /// </summary>
        private int _redBlackTrayCheckCounter;
        /// <summary>
        /// True while a full-screen window has hidden the toolbar; SetPPTFullScreenStatus clears it
        /// when that window goes away.
        /// </summary>
        private bool _hidingForFullScreenWindow;
        /// <summary>
        /// Whether the toolbar is meant to be visible apart from full-screen hiding.
        /// ShowToolbarCommon sets it, and only a normal HideToolbar clears it.
        /// </summary>
        private bool _baseIsVisible;
        /// <summary>
        /// Guard that stops UpdateToolbarItemSizeChanged from running again while it is moving the
        /// state to Extended.
        /// </summary>
        private bool _processingUpdateToolbarItemSizeChanged;
        /// <summary>
        /// Fade storyboard that is running now. The arrival and departure completion handlers do
        /// nothing while it is null, so each Begin is handled once.
        /// </summary>
        private Storyboard _activeWindowOpacityAnimation;
        private Storyboard _toolbarArrivalAnimation;
        private Storyboard _toolbarDepartureAnimation;
        private Storyboard _normalToolbarDepartureAnimation;
        private Storyboard _quickToolbarDepartureAnimation;
        private Storyboard _moveToolbarLeftAnimation;
        private Storyboard _moveToolbarBottomAnimation;
        private Storyboard _moveToolbarToEdgeAnimation;
        /// <summary>
        /// Set when an Idle toolbar is dropped or flicked onto a side edge; the end of a flick
        /// reads it to decide whether to dock.
        /// </summary>
        private bool _shouldBeDock;
        /// <summary>
        /// Docked flag; change it only through SetIsDocked, which also clips or unclips the idle
        /// ball.
        /// </summary>
        private bool _isDocked;
        /// <summary>
        /// Ten-millisecond timer that moves the window one flick step per tick until GetNextPoint
        /// says to stop.
        /// </summary>
        private DispatcherTimer _flickTimer;
        /// <summary>
        /// Current flick speed in window units per millisecond, lowered each step by acceleration
        /// times the elapsed time.
        /// </summary>
        private double _flickSpeed;
        /// <summary>
        /// Flick direction vector; its components flip sign when the window bounces off an edge.
        /// </summary>
        private Vector _flickDirection;
        /// <summary>
        /// Time of the last flick step, used to measure the elapsed milliseconds between ticks.
        /// </summary>
        private DateTime _lastTimeStep;
        /// <summary>
        /// Close-confirm dialog owned by this toolbar, or null when none is open.
        /// </summary>
        private CloseConfirmDialog _toolbarCloseConfirmDialog;
        /// <summary>
        /// True while the close-confirm dialog waits for an answer; ShowToolbarCommon ignores show
        /// requests until then.
        /// </summary>
        private bool _showingDialog;
        #endregion

        /// <summary>
        /// Saves the collaborators, builds the named controls, wires the toolbar items and timers,
        /// and subscribes to connector and panel events. The window stays invisible until the first
        /// arrival fade.
        /// </summary>
        public InkToolbarWindow(string displayId, ToolbarType toolbarType, ToolbarController toolbarController,
                                RalsaTra.IOverlayHelper helper, IdleManager idleManagerInstance, InkToolbars.Tracker.PointerDownWindowTracker pointerDownTracker, IScreenCaptureProvider screenCaptureProvider, IDisplayBoardInfoSource displayBoardInfoSource)
        {
            _displayId = displayId;
            _toolbarType = toolbarType;
            _helper = helper;
            // The constructor gets the connector once for the attribution check and its
            // subscriptions; Shutdown unsubscribes through a new GetSBSDKConnector call.
            var connector = _helper.GetSBSDKConnector();
            _idleManagerInstance = idleManagerInstance;
            _screenCaptureProvider = screenCaptureProvider;
            // Starts fully transparent. The arrival storyboard fades the window to 1 when it
            // leaves Hidden, and the departure storyboard fades it back to 0.
            Opacity = 0;
            _toolbarController = toolbarController;
            _displayBoardInfoSource = displayBoardInfoSource;

            // Must run before any named control below is used, because it creates them from the
            // XAML.
            InitializeComponent();

            // set some things to be Right to Left if the display language is Hebrew or Arabic
            LocalizationUtils localizationUtils = LocalizationUtils.GetInstance();
            // Right-to-left mode changes how the window is laid out and positioned, and it
            // disables docking.
            _inRtoLMode = localizationUtils.CheckLangRtoL();
            // set the toolbar's FontFamily property only if the current UI language requires
            // a specific FontFamily
            var fontFamily = localizationUtils.GetProperFontFamily(false);
            if (fontFamily != null) this.FontFamily = fontFamily;
            // Starting display bounds used to build the drag helper; UpdateBoardSize later
            // replaces them with the working area.
            _monitorRect = DisplayMapper.GetBoundsForDisplay(_displayId);

            // The drag helper is created with these bounds, and UpdateBoardSize keeps its
            // BoardRect in step with _monitorRect.
            _dragHelper = new ToolbarDragHelper(this, _monitorRect);

            convertToTextPanel.SetOverlayHelper(helper);
            attributionPanel.SetHelper(helper, displayId);

            wheelControl.circleControl.SetHelper(helper);
            pensPanel.SetHelper(helper, displayId);

            // The attribution item is shown when either the setting or the connector turns it on;
            // _connector_AttributionStateChanged recomputes this.
            _showAttributionToolbarItem = Settings.GetSettingsBool(null, "AttributionVisible") || connector.IsAttributionEnabled();

            // WireToolbarItems runs before SetToolbarItems so the items handed to the wheel
            // already have their tray panels, icons and click actions.
            WireToolbarItems();
            SetToolbarItems();
            // The idle manager reports state changes through InteractionStateChanged, which
            // ignores reports for other elements.
            _idleManagerInstance.RegisterForIdleStateChanges(this, InteractionStateChanged);
            _snapshotTimer.Tick += _snapshotTimer_Tick;
            _snapshotTimer.Interval = TimeSpan.FromSeconds(_snapshotInterval);

            _showTimer.Tick += _showTimer_Tick;
            // The show timer reuses the snapshot interval, so a blocked show is retried after one
            // second.
            _showTimer.Interval = TimeSpan.FromSeconds(_snapshotInterval);
            PointerDownTracker = pointerDownTracker;

            // A board disconnect hides the toolbar through the normal hide path.
            connector.BoardDisconnected += toolbar_BoardDisconnected;

            attributionPanel.AttributionEntrySelected += attributionPanel_EntrySelected;
            eraserPanel.EraserSizeChanged += eraserPanel_EraserSizeChanged;
            favesPanel.SetHelper(helper, displayId);

            trayControl.OnTrayStateChange += trayControl_OnTrayStateChange;

            connector.AttributionStateChanged += _connector_AttributionStateChanged;

            PositionStorage = null;
            // Corporate installs force the saved pin state to 0, the value OnIsPinnedChanged
            // writes for unpinned, so the toolbar never reopens pinned.
            if (SettingsHelper.IsCorporateInstall())
            {
                ToolbarSettingStorage.SetToolbarSetting(DisplayId, this.ToolbarType,
                            "PinState", 0);
            }



            _flickTimer = new DispatcherTimer();
            // A 10 ms tick gives about 100 flick steps per second; each step uses the real elapsed
            // time, not this interval.
            _flickTimer.Interval = TimeSpan.FromMilliseconds(10);
            _flickTimer.Tick += _flickTimer_Tick;

            // Two ticks without the pen lifted, about 12 seconds, hide a red or black toolbar.
            _redBlackPenTimer.Interval = TimeSpan.FromSeconds(6);
            _redBlackPenTimer.Tick += _redBlackPenTimer_Tick;
        }

        /// <summary>
        /// Zero until Window_Loaded gets the native handle.
        /// </summary>
        public IntPtr HWND
        {
            get { return _hWnd; }
        }

        #region Event Handlers

        /// <summary>
        /// Builds the board contact consumer and then changes the native window's extended style.
        /// It needs the handle, which is why it waits for Loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_helper != null)
            {
                // Right-to-left layout gets the plain board-aware consumer and other layouts get
                // the drag-capable one. Both send contact-downs to the favourites and pens panels,
                // and every contact event to consumer_MonitorContactEvent for idle tracking.
                if (_inRtoLMode)
                {
                    var consumer = new BoardAwareConsumer(this, _helper.GetSBSDKConnector());
                    consumer.MonitorContactDown += favesPanel.WindowContactDown;
                    consumer.MonitorContactDown += pensPanel.WindowContactDown;
                    consumer.MonitorContactDown += consumer_MonitorContactEvent;
                    consumer.MonitorContactMove += consumer_MonitorContactEvent;
                    consumer.MonitorContactUp += consumer_MonitorContactEvent;

                    _consumer = consumer;
                }
                else
                {
                    var consumer = new DragBoardAwareConsumer(this, _helper.GetSBSDKConnector());
                    consumer.MonitorContactDown += favesPanel.WindowContactDown;
                    consumer.MonitorContactDown += pensPanel.WindowContactDown;
                    consumer.MonitorContactDown += consumer_MonitorContactEvent;
                    consumer.MonitorContactMove += consumer_MonitorContactEvent;
                    consumer.MonitorContactUp += consumer_MonitorContactEvent;

                    _consumer = consumer;
                }
            }

            // EnsureHandle creates the native window if needed so its style can be changed at
            // once; the handle is kept for HWND and WindowHandle.
            _hWnd = new WindowInteropHelper(this).EnsureHandle();
            // Set the window style to noactivate, and also with a WS_EX_TOOLWINDOW to ensure that it
            // doesn't hit the window list for OpenOffice
            int extendedStyle = NativeInterop.GetInstance().GetWindowLong(_hWnd, NativeInterop.GWL_EXSTYLE);
            NativeInterop.GetInstance().SetWindowLong(_hWnd, NativeInterop.GWL_EXSTYLE,
                extendedStyle | NativeInterop.WS_EX_NOACTIVATE | NativeInterop.WS_EX_TOOLWINDOW);
        }

        /// <summary>
        /// Removes the connector and attribution-panel handlers the constructor added.
        /// </summary>
        public void Shutdown()
        {
            _helper.GetSBSDKConnector().BoardDisconnected -= toolbar_BoardDisconnected;
            attributionPanel.AttributionEntrySelected -= attributionPanel_EntrySelected;
            _helper.GetSBSDKConnector().AttributionStateChanged -= _connector_AttributionStateChanged;
        }

        // Implementaion of window display and positioning functions
        public String DisplayId
        {
            get { return _displayId; }
            set { _displayId = value; }
        }

        public IntPtr WindowHandle
        {
            get { return _hWnd; }
        }

        public Tracker.PointerDownWindowTracker PointerDownTracker { get; set; }

        // Properties for derived classes
        public MainWheelControl WheelControl
        {
            get { return wheelControl; }
        }

        public CentralPenDisplay BallControl
        {
            get { return wheelControl.centralPenDisplay; }
        }

        /// <summary>
        /// Toolbar type chooses which items appear and how pen-specific checks act.
        /// </summary>
        public ToolbarType ToolbarType
        {
            get { return _toolbarType; }
            set
            {
                _toolbarType = value;
                // Setting the type recomputes the pen color. The constructor writes _toolbarType
                // directly, so the color stays at its default until this setter runs.
                PhysicalPenColor = ToolbarTypeHelper.GetLogicalColorForToolbarType(value);
            }
        }

        private Color PhysicalPenColor
        {
            get { return _physicalToolbarColor; }
            set
            {
                _physicalToolbarColor = value;
                // Display utilities arrive with UpdateComponentSize. Before that the color is only
                // stored, and nothing passes it to the footer or wheel.
                if (_displayUtils != null)
                {
                    Color displayColor = _displayUtils.GetDisplayColorForPhysicalColor(value, _toolbarSize);
                    footerCtrl.SetPhysicalPenColor(displayColor);
                    wheelControl.SetPhysicalPenColor(displayColor);
                }
            }
        }

        public bool VisibleBeforeEnteringFullScreenMode { get; set; }

        /// <summary>
        /// Whether or not the user is in the middle of injecting text.
        /// </summary>
        public bool TextInjectionInProgress
        {
            get { return _textInjectionInProgress; }
            set
            {
                // Acts only when the value changes, so setting it twice does not pause or resume
                // idle management twice.
                if (_textInjectionInProgress != value)
                {
                    _textInjectionInProgress = value;
                    if (value) // if user in the middle of injecting text, consider toolbar active
                    {
                        // Marking the toolbar Active during injection, with idle management
                        // paused, keeps it from fading to Idle in mid-text.
                        InteractionState = InteractionState.Active;
                        _idleManagerInstance.PauseIdleManagementForHiddenElement(this);
                    }
                    else
                    {
                        _idleManagerInstance.EnableIdleManagementForHiddenElement(this);
                    }
                }
            }
        }
        #region Event Handling
        private void attributionPanel_EntrySelected(object sender, AttributionEntrySelectedEventArgs e)
        {
            // The chosen name is shown in the footer even when no connector is available.
            var connector = _helper.GetSBSDKConnector();
            footerCtrl.SelectedAttributionName = e.Name;
            if (connector != null)
            {
                // Red and Black toolbars tag each (pointer, board) pair reported for the pen-id
                // toolbar. Other types tag every non-pen-id board on this display and pass the
                // board index in both positions.
                if (ToolbarType==ToolbarType.Red || ToolbarType==ToolbarType.Black)
                {
                    foreach (var tuple in _displayBoardInfoSource.GetPointerIdsForPenIdToolbar(this))
                    {
                        connector.SendAttributionTag(e.Name, tuple.Item1, tuple.Item2);
                    }
                }
                else
                {
                    var boards = _displayBoardInfoSource.GetNonPenIdBoardsForDisplay(DisplayId);
                    foreach (var boardIndex in boards)
                    {
                        connector.SendAttributionTag(e.Name, boardIndex, boardIndex);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// When customizing ends, applies the last tool received, which SetCurrentTool may have
        /// skipped while customizing.
        /// </summary>
        public void OnIsCustomizingChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!(bool) e.NewValue)
            {
                SetCurrentTool(_lastReceivedInkTool);
            }
        }

        public InkTool CurrentTool
        {
            get { return favesPanel.CurrentTool; }
        }

        /// <summary>
        /// Sets the current tool.
        /// </summary>
        /// <param name="tool">The tool.</param>
        /// <param name="fromSoftware">if set to <c>true</c> the tool change comes from software.</param>
        /// <param name="fromInk">if set to <c>true</c> the tool change comes from ink.</param>
        public void SetCurrentTool(InkTool tool, bool fromSoftware = false, bool fromInk=false)
        {
            string attributionTag = null;
            // Saved before the customizing check so a skipped tool can be applied again later.
            _lastReceivedInkTool = tool;

            var customizingToolbarItem = Customizing.GetIsCustomizing(this);
            // While an item is being customized, the call goes on only if it comes from both
            // software and ink with a known tool type. Every other call returns here.
            if (customizingToolbarItem && (!fromSoftware || !fromInk || tool == null || tool.ToolType == ToolType.stpeUnknown)) 
                return;

            // Extend CustomInkTool with resource key.
            var customTool = tool as CustomInkTool;
            // A custom tool gives its attribution tag and gets the resource key from the current
            // notebook tool set before it reaches the wheel and panels.
            if (customTool != null)
            {
                attributionTag = customTool.AttributionTag;
                var resKeyForTool = NotebookToolSet.GetCurrentNBToolSet().GetResourceKeyForTool(tool);
                customTool.SetResourceKey(resKeyForTool);
            }

            // if the tool is a selection tool, we don't want to simply reset to the
            // last selected tool, if we're setting the tool from a glass board, there's
            // no pen tray board here, or if the tool type is finger
            if (!(tool is SelectionTool) ||
                !_displayBoardInfoSource.HasAttachedPenTrayBoard(DisplayId) ||
                fromSoftware ||
                ToolbarType == ToolbarType.Finger)
            {
                wheelControl.SetCurrentTool(tool);
            }

            // The polyline tag is read after the custom-tool tag, so if both casts succeed the
            // polyline tag wins.
            var polyTool = tool as PolylineInkTool;
            if (polyTool != null)
            {
                attributionTag = polyTool.AttributionTag;
            }

            // A null tag leaves the footer and attribution panel showing their earlier name.
            if (attributionTag != null)
            {
                footerCtrl.SelectedAttributionName = attributionTag;
                attributionPanel.SelectedAttributionName = attributionTag;
            }

            // The favourites and pens panels always get the tool, even when the wheel was skipped
            // above.
            favesPanel.CurrentTool = tool;
            pensPanel.SetCurrentTool(tool);
            if (eraserPanel != null && tool is EraserInkTool)
            {
                var eraserTool = tool as EraserInkTool;
                int eraserSize = eraserTool.EraserSize;
                // Only sizes equal to the Small, Medium or Large enum values highlight a button;
                // any other numeric size clears the highlight.
                if (eraserSize == (int)EraserSize.Small || eraserSize == (int)EraserSize.Medium || eraserSize == (int)EraserSize.Large)
                {
                    // Size is one of the valid values, so show the selection
                    eraserPanel.SetCurrentEraseButton((EraserSize)eraserSize);
                }
                else
                {
                    eraserPanel.ClearEraseButtonSelection();
                }
            }
        }

        /// <summary>
        /// Click action of both the selection and finger items: it sends a new selection tool's XML
        /// out through ChangeTool.
        /// </summary>
        public void DoSelectionClick()
        {
            InkTool tool = new SelectionTool();
            ChangeTool(this, tool.ToXML());
        }

        // Called as a result of finger tap
        public void DoEraserClick()
        {
            // Applies the last eraser size again: it highlights that button and reruns the size
            // handler, which sends an eraser tool out and logs the change.
            eraserPanel.SetCurrentEraseButton(_eraserSize);
            eraserPanel_EraserSizeChanged(_eraserSize);
        }
        /// <summary>
        /// Click action of the pens item. It asks the pens panel to reselect only when the toolbar
        /// is already Extended.
        /// </summary>
        public void DoPenPanelClick()
        {
            if (InteractionState == InteractionState.Extended)
            {
                pensPanel.SelectLastOrDefault();
            }
        }
        private void control_ToolChanged(InkToolbarWindow toolbarWindow, string toolChangeXml)
        {
            // Sends the tool out first and logs it second. An empty XML stops before logging, and
            // ChangeTool already ignores whitespace-only XML.
            ChangeTool(toolbarWindow, toolChangeXml);

            if (string.IsNullOrEmpty(toolChangeXml)) return;

            // Defaults kept when parsing the XML leaves the values unchanged: black, width 2, not
            // a highlighter.
            Color wheelColor = Colors.Black;
            int wheelWidth = 2;
            bool isHighlighter = false;
            bool isDrawing = false;
            Dictionary<string, object> xMLAttributeVault = new Dictionary<string, object>();

            ToolManagerHelper.GetPenOptionsFromToolChange(toolChangeXml, ref wheelColor, ref wheelWidth, ref isHighlighter, ref isDrawing, ref xMLAttributeVault);

            // Highlighter tools log a separate event type from other pen changes.
            var event_type = isHighlighter ? UTEnum.Events.EVENT_INK_PENHIGHLIGHTER : UTEnum.Events.EVENT_INK_PENCHANGED;

            UTAPI.Event e = new UTAPI.Event(event_type, Methods.METHOD_INK);

            // The color is logged as text such as RGB(255, 0, 0) for pure red.
            string color = "RGB(" + wheelColor.R + ", " + wheelColor.G + ", " + wheelColor.B + ")";
            e.push(Params.PARAM_ADDIN_INK_COLOR, color);
            e.push(Params.PARAM_ADDIN_INK_WIDTH, wheelWidth.ToString());
            e.push(Params.PARAM_ADDIN_INK_PB_TYPE, ToolbarType.ToString());
            e.log();
        }

        internal void ChangeTool(InkToolbarWindow toolbarWindow, string toolChangeXml)
        {
            // Raises the event only when it has subscribers and the XML has content; blank XML is
            // dropped without notice.
            if (ToolbarToolSelectedWithXML != null && !string.IsNullOrWhiteSpace(toolChangeXml))
            {
                ToolbarToolSelectedWithXML(this as ExtendedToolbarWindow, toolChangeXml);
            }
        }

        private void eraserPanel_EraserSizeChanged(EraserSize size)
        {
            // Saved so DoEraserClick can repeat this size later.
            _eraserSize = size;
            InkTool tool = new EraserInkTool((int)size);
            ChangeTool(this, tool.ToXML());
            var e = new UTAPI.Event(UTEnum.Events.EVENT_INK_ERASERCHANGE, Methods.METHOD_INK);
            e.push(Params.PARAM_ADDIN_INK_ERASER_SIZE, ((int)size).ToString());
            e.push(Params.PARAM_ADDIN_INK_PB_TYPE, ToolbarType.ToString());
            e.log();
        }

        #endregion

        /// <summary>
        /// Queues the pen check on the window's dispatcher with BeginInvoke instead of running it
        /// inside the tick.
        /// </summary>
        private void _redBlackPenTimer_Tick(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(CheckRedBlackPenStatus));
        }
        private void CheckRedBlackPenStatus()
        {
            var boardInfo = BoardInfo.GetInstance();
            // Boards are looked up by the cached monitor rectangle, not by display id.
            var boards = boardInfo.WindowLocation(_monitorRect);

            // The counter rises each tick and returns to 0 when any board reports this toolbar's
            // pen lifted. ShowToolbarCommon starts it at 0, so with the 6-second timer two ticks
            // in a row without a lifted pen, at 6 and 12 seconds, hide the toolbar.
            _redBlackTrayCheckCounter += 1;
            foreach (var board in boards)
            {
                if (ToolbarType == ToolbarType.Red && boardInfo.IsRedPenUp(board))
                {
                    _redBlackTrayCheckCounter = 0;
                }
                else if (ToolbarType == ToolbarType.Black && boardInfo.IsBlackPenUp(board))
                {
                    _redBlackTrayCheckCounter = 0;
                }
            }

            if (_redBlackTrayCheckCounter >= 2)
            {
                HideToolbar();
            }
        }

        /// <summary>
        /// Hides the toolbar while a full-screen window covers the display and brings it back
        /// afterwards.
        /// </summary>
        internal void SetPPTFullScreenStatus(bool displayHasPPTWindow)
        {
            // This hide passes false, so _baseIsVisible stays as it was and decides whether the
            // toolbar returns.
            if (displayHasPPTWindow)
            {
                _hidingForFullScreenWindow = true;
                HideToolbar(false);
            }
            else
            {
                // The toolbar is shown again only if it was hidden for the full-screen window and
                // was meant to be visible.
                if (_hidingForFullScreenWindow)
                {
                    _hidingForFullScreenWindow = false;
                    if (_baseIsVisible)
                    {
                        ShowToolbar(true);
                    }
                }
            }
        }

        #region IToolbarWindow Implementation
        /// <summary>
        /// Common start of both ShowToolbar overloads. Returning true tells the caller to stop
        /// before it touches InteractionState or the position.
        /// </summary>
        private bool ShowToolbarCommon(bool shouldBeTopMost)
        {
            // While the close-confirm dialog is open nothing changes, not even _baseIsVisible.
            if (_showingDialog) return true;
            _baseIsVisible = true;
            // During a full-screen hide the request is only remembered through _baseIsVisible, and
            // SetPPTFullScreenStatus acts on it later.
            if (_hidingForFullScreenWindow) return true;
            if (!shouldBeTopMost) Topmost = false;//hack, recalc the topmost layer, because the PPT window may goes up and over Ink toolbar
            // During a capture the window stays hidden, and RestoreFromHidingForCapture shows it
            // later.
            if (bHidingForCapture)
                bShouldShowOnRestore = true;
            else
                base.Show();

            // Start a timer to check every 6 seconds to see if this toolbar is up
            // when I should be down or down when I should be up
            if (ToolbarTypeHelper.IsSpecificToolbar(this.ToolbarType))
            {
                // The tray pen check starts, with its counter reset, only for pen-specific toolbar
                // types on a display with a pen-id board.
                if (_displayBoardInfoSource != null &&
                    _displayBoardInfoSource.HasAttachedPenIdBoard(_displayId))
                {
                    _redBlackTrayCheckCounter = 0;
                    _redBlackPenTimer.Start();
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a hidden toolbar with its wheel centered on the given point, in the state it had
        /// before hiding. A toolbar that is already shown becomes Active unless it is Extended or
        /// Idle.
        /// </summary>
        public void ShowToolbar(double wheelCenterX, double wheelCenterY, bool shouldBeTopMost = true)
        {
            if (ShowToolbarCommon(shouldBeTopMost))
                return;

            if (InteractionState == InteractionState.Hidden)
            {
                // Intentionally don't use this.Width, as this.Width is NaN at this
                // point, as it is sizedtocontent only from Active on.
                double toolbarWindowLeft;

                if (_inRtoLMode)
                {
                    // Right-to-left places the wheel column at the right end of the window, so the
                    // left edge is found from the window width.
                    toolbarWindowLeft = wheelCenterX - this.Width + (colMainToolbar.Width.Value / 2.0);

                }
                else
                {
                    // Centers the wheel column on the point. With wheel center X 1000, column
                    // width 200 and offset 0 the left edge is 900.
                    toolbarWindowLeft = wheelCenterX - (colMainToolbar.Width.Value / 2.0) - WheelLeftOffset;
                }

                // Puts the middle of the wheel row on the point, below the tray row. Center Y 800,
                // tray row 300 and wheel row 200 give top 400.
                double toolbarWindowTop = wheelCenterY - trayPanelRow.Height.Value - (wheelRow.Height.Value / 2.0);
                // Before going back to Extended, the north item is put into the tray with a tap
                // whose action has completed.
                if (LastInteractionState == InteractionState.Extended)
                {
                    if (trayControl.ToolbarItem != wheelControl.circleControl.NorthToolbarItem)
                        wheelControl_ToolbarItemSelected(wheelControl.circleControl.NorthToolbarItem, false, true, GestureType.Tap);
                }
                var pinState = ToolbarSettingStorage.GetToolbarSetting(DisplayId, this.ToolbarType,
                            "PinState");
                // A stored 1 restores the pressed pin and any other integer clears it; a missing
                // or non-integer value leaves the pin as it is.
                if (pinState != null && pinState is int)
                {
                    Pin.SetIsPinned(this, (int)pinState == 1 ? Pin.PinState.Pin_Pressed : Pin.PinState.Pin_None);
                }
                InteractionState = LastInteractionState;

                // The working area is refreshed first, so AdjustToDisplay and the overlap check
                // use the current monitor.
                UpdateBoardSize();
                Point tempPoint = DragHelper.AdjustToDisplay(new Point(toolbarWindowLeft, toolbarWindowTop));
                tempPoint = _toolbarController.AdjustToolbarToAvoidOverlapping(
                    new Point(tempPoint.X, tempPoint.Y), this);
                // allowDockChange false keeps a docked toolbar from rewriting its saved Docked
                // value during this placement.
                SetPosition(tempPoint.X, tempPoint.Y, ScreenEdge.None, false);
            }
            else if (InteractionState != InteractionState.Extended &&
                     InteractionState != InteractionState.Idle)
            {
                // don't want to switch into the active state if the toolbar is extended, or if
                // the toolbar is configured to idle when inactive
                InteractionState = InteractionState.Active;
            }
        }

        /// <summary>
        /// Shows the toolbar where it is. A hidden toolbar comes back Idle, and a shown one becomes
        /// Active unless it is Extended or Idle.
        /// </summary>
        public void ShowToolbar(bool shouldBeTopMost = true)
        {
            if (ShowToolbarCommon(shouldBeTopMost))
                return;

            if(InteractionState == InteractionState.Hidden)
            {
                InteractionState = InteractionState.Idle;
            }
            else if(InteractionState != InteractionState.Extended &&
                    InteractionState != InteractionState.Idle)
            {
                InteractionState = InteractionState.Active;
            }

            // The overlap check runs on every show, even when the state did not change.
            Point postoolbarController = _toolbarController.AdjustToolbarToAvoidOverlapping(
                    new Point(Left, Top), this);
            // get its position recalced to see if it was overlapped with any other toolbar
            if (Left != postoolbarController.X || Top != postoolbarController.Y)
            {
                // and move it if necessary
                SetPosition(postoolbarController.X, postoolbarController.Y, ScreenEdge.None);
            }
        }

        /// <summary>
        /// Hidden the native toolbar
        /// </summary>
        public void HideToolbar()
        {
            HideToolbar(true);
        }

        /// <summary>
        /// Stops the pen check, tells the panels they are hiding, and sets Hidden, which starts the
        /// departure fade.
        /// </summary>
        internal void HideToolbar(bool bNormalHideAction)
        {
            // Only a normal hide clears _baseIsVisible. The full-screen path passes false so the
            // toolbar can come back later.
            if (bNormalHideAction) _baseIsVisible = false;
            // Need to stop the timer to check to see if this pen should be visible
            _redBlackPenTimer.Stop();
            favesPanel.PanelHiding();
            pensPanel.PanelHiding(false);
            convertToTextPanel.PanelHiding();
            // Hiding twice keeps the earlier state instead of saving Hidden as the state to
            // restore.
            if (InteractionState != InteractionState.Hidden)
            {
                _lastInterationState = InteractionState;
            }
            InteractionState = InteractionState.Hidden;
        }
        #endregion
        /// <summary>
        /// Show and Hide are replaced by empty methods, so calls through this type go nowhere. The
        /// window's own code calls base.Show and base.Hide where it needs them.
        /// </summary>
        public new void Show()
        {
        }

        public new void Hide()
        {
        }

        #region Moving toolbar around
        /// <summary>
        /// Refreshes the working rectangle and finds the flick speed factor by averaging a
        /// per-board limit over the display's boards.
        /// </summary>
        internal void UpdateBoardSize()
        {
            // The working rectangle comes from the window's current position, so a window moved to
            // another monitor gets that monitor's area.
            _monitorRect = WindowLocation.GetInstance().GetWorkingRectFromWindow(this);

            _dragHelper.BoardRect = _monitorRect;

            double totalPct = 0.0;
            int totalBoards = 0;
            foreach (int boardIndex in _displayBoardInfoSource.GetBoardsForDisplay(DisplayId))
            {
                var cols = _helper.GetSBSDKConnector().GetBoardWidthCM(boardIndex);
                // A board width under 75 gets 0.5. Otherwise the limit is 100 or 80 divided by the
                // area width over the GetBoardWidthCM value times 10, with 50 as the floor. A
                // 1920-wide area on a board reporting 195 gives 1920 / 195 * 10 ≈ 98.5, so the
                // limit is 80 / 98.5 ≈ 0.81.
                var pixelsPerCm = Math.Max(50, _monitorRect.Width / cols * 10);
                double speedLimit;
                if (cols < 75)
                    speedLimit = 0.5;
                else
                    speedLimit = pixelsPerCm > 120 ? 
                                    100 / pixelsPerCm :
                                    80 / pixelsPerCm;
                totalPct += speedLimit;
                totalBoards++;
            }
                
            // No boards means a factor of 1, so flicks keep their raw speed.
            _flickSpeedFactor = totalBoards > 0 ? (totalPct / totalBoards) : 1;
        }

        /// <summary>
        /// Idle-manager callback that can fire for any registered element; only reports for this
        /// window count. An Active report opens the toolbar to Extended, and an Extended toolbar
        /// that is pinned ignores reports.
        /// </summary>
        private void InteractionStateChanged(UIElement el, InteractionState newState)
        {
            if (el == this)
            {
                if (InteractionState == InteractionState.Extended && Pin.IsPinned(this))
                    return;

                InteractionState = (newState == InteractionState.Active) ? 
                    InteractionState.Extended : newState;
            }
        }

        public InteractionState LastInteractionState
        {
            get { return _lastInterationState; }
        }

        /// <summary>
        /// Loads the saved state name into savedState. It takes effect only when the next arrival
        /// fade completes, and a stored name that is not an InteractionState makes Enum.Parse
        /// throw.
        /// </summary>
        public void RestoreState()
        {
            var state = ToolbarSettingStorage.GetToolbarSetting(DisplayId, this.ToolbarType,
                            "InteractionState");
            if (state != null)
            {
                savedState = (InteractionState)Enum.Parse(typeof(InteractionState), (string)state);
            }
        }

        private bool _manuallyDismissed;
        public bool ManuallyDismissed 
        {
            get { return _manuallyDismissed; }
            set { _manuallyDismissed = value;}
        }
        #endregion



        #region Update state with new info
        /// <summary>
        /// Recomputes whether the attribution item is shown and rebuilds the wheel items and sizes
        /// to match.
        /// </summary>
        void _connector_AttributionStateChanged(object sender, AttributionStateChangedEventArgs e)
        {
            var connector = _helper.GetSBSDKConnector();
            _showAttributionToolbarItem = Settings.GetSettingsBool(null, "AttributionVisible") || connector.IsAttributionEnabled();

            // Read before the rebuild. An Extended toolbar then reselects the north item so the
            // tray shows a panel the wheel still has.
            var wasInExtendedState = InteractionState == InteractionState.Extended;

            SetToolbarItems();
            wheelControl.UpdateComponentSize(_displayUtils, _toolbarSize);

            if (wasInExtendedState)
                wheelControl_ToolbarItemSelected(wheelControl.circleControl.NorthToolbarItem, false, true, GestureType.Tap);

            // When attribution is switched off while a user is selected, that user is
            // unassociated.
            if (!e.IsEnabled && !string.IsNullOrWhiteSpace(attributionPanel.SelectedAttributionName))
            {
                attributionPanel.UnassociateCurrentUser();
            }
        }

        private void toolbar_BoardDisconnected(object sender, EventArgs e)
        {
            HideToolbar();
        }
        #endregion

        #region Component Management
        /// <summary>
        /// Ignores selections with no gesture and passes every field to the overload below.
        /// </summary>
        private void wheelControl_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
        {
            if (e.ClickGesture != GestureType.None)
            {
                wheelControl_ToolbarItemSelected(e.ToolbarItem, e.IsToggle, e.ActionComplete, e.ClickGesture, e.IsAnimating, e.IsCenterPenTap);
            }
        }

		/// <summary>
		/// Chooses among three cases. When Idle, the item only goes into the tray and the window
		/// grows for its panel. A null item, or toggling the item already shown while Extended,
		/// collapses the toolbar or toggles the panel. Otherwise the item becomes the tray item and
		/// the gesture decides whether the window resizes, extends or goes Idle. After that, the
		/// item's click action runs when its action is complete and the tap was not on the center
		/// pen.
		/// </summary>
		private void wheelControl_ToolbarItemSelected(ToolbarItem toolbarItem, bool bIsToggle, bool actionCompleted, GestureType clickGesture, bool isAnimating = false, bool isCenterPenTap = false)
        {
            InteractionState currentState = InteractionState;
            if (InteractionState == InteractionState.Idle)
            {
                // all we do when we're idle is animate in the item and this panel

                trayControl.ToolbarItem = toolbarItem;

                if (toolbarItem != null)
                {
                    if (toolbarItem.TrayPanel != null)
                    {
                        toolbarItem.TrayPanel.UpdateComponentSize(_displayUtils, _toolbarSize);
                        // Allowing the state change moves the toolbar from Idle to Extended;
                        // needUpdateSize false reuses the size the panel just computed.
                        UpdateToolbarItemSizeChanged(actionCompleted, true, false);
                    }
                }
            }
            else if (toolbarItem == null ||
                     (InteractionState == InteractionState.Extended &&
                      trayControl.ToolbarItem == toolbarItem && bIsToggle != false))
            {
                // This path docks or goes Idle only for a null item or one without a click action,
                // and skips it during an animation. Items with an action handle this in the toggle
                // step below.
                if (!isAnimating && (toolbarItem == null || toolbarItem.ClickAction == null))
                {
                    CheckIfNeedDockToolbar();
                }

                if (trayControl.ToolbarItem != null)
                {
                    if (trayControl.ToolbarItem.TrayPanel != null)
                    {
                        if (bIsToggle)
                        {
                            trayControl.ToolbarItem.TrayPanel.WheelToggle();
                        }
                    }
                }
            }
            else
            {
                // if we get here, we're switching to a new toolbar item ... or its a single tap
                trayControl.ToolbarItem = toolbarItem;
                // A tap on an item with a panel resizes for that panel. A long press goes Idle.
                // Anything else, including a tap on an item without a panel, sets Extended.
                if (toolbarItem.TrayPanel != null && clickGesture == GestureType.Tap)
                {
                    toolbarItem.TrayPanel.UpdateComponentSize(_displayUtils, _toolbarSize);
                    UpdateToolbarItemSizeChanged(actionCompleted, true, true);
                }
                else if (clickGesture == GestureType.LongPress)
                {
                    InteractionState = InteractionState.Idle;
                }
                else
                {
                    InteractionState = InteractionState.Extended;
                }
                UTAPI.Event e = new UTAPI.Event(UTEnum.Events.EVENT_INKTOOLBAR_SELECTTOOL, Methods.METHOD_INK);
                e.push(Params.PARAM_INK_TOOLBAR_NAME, toolbarItem.Name);
                e.log();
            }

            if (toolbarItem != null)
            {

                // Do whatever is needed to be done when this is clicked
                if (toolbarItem.ClickAction != null)
                {
                    if (actionCompleted)
                    {
                        // A toggle from Idle on an item without a panel only activates the
                        // toolbar. A toggle from Active or Extended may dock it or make it Idle.
                        if (bIsToggle && currentState == InteractionState.Idle && toolbarItem.TrayPanel == null)
                        {
                            // No Tray Panel, so just toggle the interaction state
                            InteractionState = InteractionState.Active;
                        }
                        else if (bIsToggle)
                        {
                            if (currentState == InteractionState.Active || currentState == InteractionState.Extended)
                            {
                                CheckIfNeedDockToolbar();
                            }
                        }

                        if (!isCenterPenTap)
                        {
                            toolbarItem.ClickAction();
                        }
                    }
                }
            }

            // ensure hide the convert to text panel
            if (toolbarItem != null)
            {
                // Selecting any item other than the one whose panel is convert-to-text closes that
                // panel.
                if ((toolbarItem.TrayPanel == null || (toolbarItem.TrayPanel != null && toolbarItem.TrayPanel != this.convertToTextPanel)))
                {
                    convertToTextPanel.PanelHiding();
                }
            }
        }

        /// <summary>
        /// Fits the window to the tray item's panel. It grows the tray row upward, shifts the
        /// window left when the panel would cross the right edge while keeping the wheel in place,
        /// refreshes the spacers, and, when moves are allowed, animates the window off the top
        /// edge.
        /// </summary>
        public void UpdateToolbarItemSizeChanged(bool allowMove, bool allowInteractionStateChange, bool needUpdateSize = false)
        {
            // Does nothing without a tray item or panel. It also does nothing while the nested
            // Extended change below is running, because entering Extended calls this method again.
            if (trayControl.ToolbarItem == null ||
                trayControl.ToolbarItem.TrayPanel == null ||
                _processingUpdateToolbarItemSizeChanged)
                return;

            if (allowInteractionStateChange)
            {
                if (InteractionState == InteractionState.Idle ||
                    InteractionState == InteractionState.Active)
                {
                    // The flag surrounds the state change so the call back from
                    // OnInteractionStateChanged returns at the guard.
                    _processingUpdateToolbarItemSizeChanged = true;
                    InteractionState = InteractionState.Extended;
                    _processingUpdateToolbarItemSizeChanged = false;
                }
            }

            if (trayControl.ToolbarItem.TrayPanel != null)
            {
                if (needUpdateSize) trayControl.UpdateComponentSize(_displayUtils, _toolbarSize);
                // Idle asks for zero size. Because the row only grows here, an Idle call leaves
                // the row height as it is.
                Size requiredTrayPanelSize = InteractionState == InteractionState.Idle ?
                                                new Size(0, 0) :
                                                trayControl.ToolbarItem.TrayPanel.GetRequiredSize(_displayUtils, _toolbarSize);

                double deltaHeight = requiredTrayPanelSize.Height - trayPanelRow.Height.Value;

                // Growing the row also moves Top up, so the wheel stays put on screen. A 200-high
                // row that needs 260 becomes 260, and Top drops by 60.
                if (deltaHeight > 0.0)
                {
                    trayPanelRow.Height = new GridLength(requiredTrayPanelSize.Height);
                    Top -= deltaHeight;
                }

                if(favesPanel != null)
                {
                    favesPanel.SetMaxPanelHeight(trayPanelRow.Height.Value);
                }

                // In right-to-left mode, a panel wider than both the column and the window sets
                // the window's opacity to 0 here.
                double neededWidth = Math.Max(0.0, requiredTrayPanelSize.Width - colMainToolbar.Width.Value);

                if (neededWidth > 0.0 &&
                    _inRtoLMode && Width < requiredTrayPanelSize.Width)
                {
                    Opacity = 0;
                }

                double newLeft = Left;
                double wheelLeftOffset = WheelLeftOffset;
                double neededSpace;
                // When moves are allowed, any existing offset is first undone by shifting the
                // window right, so the right-edge check starts from the wheel's own left.
                if (wheelLeftOffset > 0.0)
                {
                    if (allowMove)
                    {
                        neededSpace = wheelLeftOffset;
                        wheelLeftOffset = 0.0;
                        newLeft += neededSpace;
                    }
                }

                // Right-edge overflow is then made up by moving the window left and adding the
                // same amount to the offset. With Left 500 and offset 40, the first step gives 540
                // and 0; needing 120 gives 420 and 120, and the wheel still sits at 540.
                neededSpace = DragHelper.CheckRightEdgeSpaceForLeftValue(newLeft, 
                    requiredTrayPanelSize);
                if (allowMove && neededSpace > 0.0)
                {
                    wheelLeftOffset += neededSpace;
                    newLeft -= neededSpace;
                }

                // Both properties change together, and only when something moved.
                if (newLeft != Left || wheelLeftOffset != WheelLeftOffset)
                {
                    WheelLeftOffset = wheelLeftOffset;
                    Left = newLeft;

                    UpdateLayout(); // update layout to make sure spacers are acccurate after
                    // unfortunately can't avoid this, since updating one requires the other to be accurate
                }

                UpdateSpacers();
                
                if (allowMove)
                {
                    // Top-edge space is checked only when moves are allowed; any running top-edge
                    // move is replaced by a new one.
                    neededSpace = DragHelper.CheckTopEdgeSpace(InteractionState, false);
                    if (neededSpace > 0.0)
                    {
                        if (_moveToolbarBottomAnimation != null)
                        {
                            _moveToolbarBottomAnimation.Remove(); // just stop old one - we'll just finish a new one here
                        }
                        _moveToolbarBottomAnimation = MoveToolbarOffTopEdgeAnimation(
                                                            neededSpace);
                        _moveToolbarBottomAnimation.Begin(); // start it
                    }
                }

                // The connector margin follows the final offset, whether or not it changed.
                trayControl.RefreshConnectorMargin(WheelLeftOffset);
            }
        }

        /// <summary>
        /// A resize request raised by a panel. It passes the panel's move and size flags and never
        /// changes the interaction state.
        /// </summary>
        private void ToolbarSizeChanged(object sender, ToolbarWindowResizingEventArgs e)
        {
            UpdateToolbarItemSizeChanged(e.AllowMoveToolbar, false, e.NeedUpdateComponentSize);
        }
        #endregion

        #region Display Props
        // Implementation of ISizingComponent
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Takes the flow direction, stores the display utilities and size, sets the grid rows
            // and column from resources, resizes the children and rebuilds the fade storyboards.
            mainToolbarGrid.FlowDirection = dispUtils.FlowDirection;
            // Saved for every later size lookup. Methods that check _displayUtils skip their work
            // until this has run once.
            _displayUtils = dispUtils;
            _toolbarSize = size;

            // The main column is the wheel row width plus the shadow allowance.
            colMainToolbar.Width = new GridLength((double)dispUtils.GetResource(size,
                "doubleWheelRowWidth") + (double)dispUtils.GetResource(size, "doubleShadowAllowance"));
            // The tray row starts at the configured maximum height.
            trayPanelRow.Height = new GridLength((double)dispUtils.GetResource(size, "doubleTrayPanelMaxHeight"));
            wheelRow.Height = new GridLength((double)dispUtils.GetResource(size, "doubleWheelRowHeight"));
            UpdateFooterState();

            trayControl.UpdateComponentSize(dispUtils, size);
            wheelControl.UpdateComponentSize(dispUtils, size);
            footerCtrl.UpdateComponentSize(dispUtils, size);

            // Rebuilding replaces the stored arrival and departure storyboards with ones timed for
            // this size.
            CreateArrivalAndDepartureAnimations(dispUtils, size);

            if (_inRtoLMode)
            {
                // Right-to-left uses a fixed width from resources and sizes only the height to
                // content.
                SizeToContent = SizeToContent.Height;
                Width = (double)dispUtils.GetResource(size, "maxToolInputPanelWidth");
            }

        }

        public Point GetWheelCenterPointScreen(out double width)
        {
            return wheelControl.GetWheelCenterPointScreen(out width);
        }

        /// <summary>
        /// Size of the wheel part: the wheel row height, plus the footer row when Active or
        /// Extended, by the main column width. A 200 wheel row with a 40 footer gives height 240
        /// when Active and 200 when Idle.
        /// </summary>
        public Size GetWheelSize()
        {
            double height = wheelRow.Height.Value;
            if (InteractionState == InteractionState.Active || InteractionState == InteractionState.Extended)
            {
                height += footerRow.Height.Value;
            }

            return new Size(colMainToolbar.Width.Value, height);
        }

        /// <summary>
        /// When attribution is shown, the footer takes the panel height plus the shadow allowance;
        /// otherwise it gets zero height and is hidden. Nothing happens before the first
        /// UpdateComponentSize.
        /// </summary>
        private void UpdateFooterState()
        {
            if (_displayUtils != null)
            {

                if (_showAttributionToolbarItem)
                {
                    _currentFooterRowHeight = (double) _displayUtils.GetResource(_toolbarSize, "doubleFooterPanelHeight") +
                                              (double) _displayUtils.GetResource(_toolbarSize, "doubleShadowAllowance");
                    footerCtrl.Visibility = Visibility.Visible;
                }
                else
                {
                    _currentFooterRowHeight = 0;
                    footerCtrl.Visibility = Visibility.Hidden;
                }

                footerRow.Height = new GridLength(_currentFooterRowHeight);
            }
        }


        /// <summary>
        /// Uses the rendered size, so it is 0 by 0 before the first layout pass.
        /// </summary>
        public Size GetIdleBallSize()
        {
            return new Size(wheelControl.centralPenDisplay.ActualWidth, wheelControl.centralPenDisplay.ActualHeight);
        }
        #endregion


        #region Item Selection
        /// <summary>
        /// Connects the wheel and the tray panels to this window: the wheel's item, exit and help
        /// events, each panel's tool changes and resize requests, and for every ToolbarItem its
        /// tray panel (the panel nested in it in the XAML), its three wheel icons and its click
        /// action. Icons are rectangles filled with the brushes of
        /// ImageResources/wheel_images.xaml under "wheel_{name}", "wheel_{name}_red" and
        /// "wheel_{name}_hot".
        /// </summary>
        private void WireToolbarItems()
        {
            // Merged before the SetUpToolbarItem calls so TryFindResource can find the wheel
            // brushes.
            Resources.MergedDictionaries.Add(XAMLHelpers.GetDictionaryAbsolute("InkToolbars", "ImageResources/wheel_images.xaml"));

            // Wheel selection, exit and help events lead to item handling, docking and the
            // ToolbarHelp event.
            wheelControl.ToolbarItemSelected += wheelControl_ToolbarItemSelected;
            wheelControl.ToolbarExit += wheelControl_ToolbarExit;
            wheelControl.ToolbarHelp += wheelControl_ToolbarHelp;

            pensPanel.ToolChanged += control_ToolChanged;
            favesPanel.ToolChanged += control_ToolChanged;

            // Any panel can ask the window to refit itself through ToolbarSizeChanged.
            pensPanel.NeedToolbarWindowResized += ToolbarSizeChanged;
            favesPanel.NeedToolbarWindowResized += ToolbarSizeChanged;
            attributionPanel.NeedToolbarWindowResized += ToolbarSizeChanged;
            convertToTextPanel.NeedToolbarWindowResized += ToolbarSizeChanged;

            SetUpToolbarItem(pensToolbarItem, "pens", DoPenPanelClick);
            SetUpToolbarItem(inkToTextItem, "ink_to_text", null);
            SetUpToolbarItem(captureToolbarItem, "capture", DoCaptureClick);
            SetUpToolbarItem(attributionToolbarItem, "attribution", null);
            SetUpToolbarItem(selectionToolbarItem, "selection", DoSelectionClick);
            SetUpToolbarItem(fingerToolbarItem, "finger", DoSelectionClick);
            SetUpToolbarItem(eraserToolbarItem, "eraser", DoEraserClick);
            SetUpToolbarItem(favoriteToolbarItem, "favorites", null);
        }

        /// <summary>
        /// Only the first child that implements IToolbarItemPanel is taken. Items without one keep
        /// the TrayPanel they already had, and a null clickAction leaves the item with no action.
        /// </summary>
        private void SetUpToolbarItem(ToolbarItem item, string iconName, Action clickAction)
        {
            // The nested panel leaves the item so the tray can host it.
            var panel = item.Children.OfType<IToolbarItemPanel>().FirstOrDefault();
            if (panel != null)
            {
                item.Children.Remove((UIElement)panel);
                item.TrayPanel = panel;
            }

            item.WheelIcon = CreateWheelIcon("wheel_" + iconName, null);
            item.WheelIconRed = CreateWheelIcon("wheel_" + iconName, "_red");
            item.WheelIconPressed = CreateWheelIcon("wheel_" + iconName, "_hot");
            item.ClickAction = clickAction;
        }

        /// <summary>A variant whose brush is missing falls back to the plain icon.</summary>
        private FrameworkElement CreateWheelIcon(string resourceKey, string variant)
        {
            // With a null variant only the plain key is looked up. If neither key finds a Brush,
            // the rectangle gets a null Fill and draws nothing.
            var brush = (variant == null ? null : TryFindResource(resourceKey + variant) as Brush) ?? TryFindResource(resourceKey) as Brush;
            return new Rectangle { Fill = brush };
        }

        /// <summary>
        /// Collects the ToolbarItem children that pass ShouldShowToolbarItem, in container order,
        /// and gives them to the wheel. The footer is refreshed because attribution visibility may
        /// have changed.
        /// </summary>
        internal void SetToolbarItems()
        {
            List<ToolbarItem> toolbarItems = new List<ToolbarItem>();
            foreach (var child in toolbarItemContainer.Children)
            {
                if (child is ToolbarItem && ShouldShowToolbarItem(child as ToolbarItem))
                {
                    toolbarItems.Add(child as ToolbarItem);
                }
            }

            wheelControl.SetToolbarItems(toolbarItems.ToArray());
            UpdateFooterState();
        }

        /// <summary>
        /// The finger item shows only on the Finger toolbar. Selection shows only on a Generic
        /// toolbar with a non-pen-tray board, and the eraser on Finger or Generic with such a
        /// board. Attribution follows the setting or connector, capture needs the capture
        /// application installed, and favourites are hidden on corporate installs. Every other item
        /// is shown.
        /// </summary>
        private bool ShouldShowToolbarItem(ToolbarItem item)
        {
            if (item == fingerToolbarItem)
            {
                return ToolbarType == ToolbarType.Finger;
            }
            else if (item == selectionToolbarItem)
            {
                return ToolbarType == ToolbarType.Generic &&
                       _displayBoardInfoSource.HasAttachedNonPenTrayBoard(DisplayId);
            }
            else if (item == eraserToolbarItem)
            {
                return (ToolbarType == ToolbarType.Finger || ToolbarType == ToolbarType.Generic) && 
                        _displayBoardInfoSource.HasAttachedNonPenTrayBoard(DisplayId);
            }
            else if (item == attributionToolbarItem)
            {
                return _showAttributionToolbarItem;
            }
            else if (item == captureToolbarItem)
            {
                return SMARTAppLauncher.IsSnapshotInstalled(SMARTAppLauncher.IsMeetingProPEInstalled() || SMARTAppLauncher.IsMeetingProInstalled());
            }
            else if (item == favoriteToolbarItem)
            { 
                return !SettingsHelper.IsCorporateInstall();
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region Snapshot-related
        /// <summary>
        /// Gives the capture window's top-left in device pixels. It sits above the wheel when there
        /// is room, otherwise below the toolbar, and is pushed sideways to stay inside the working
        /// area.
        /// </summary>
        public Point GetCaptureWindowLocation(Size windowSize)
        {
            // Hack: hide the legacy poly connector.
            trayControl.polyConnectorV.Visibility = Visibility.Hidden;

            // By default, Snapshot is placed above the wheel.
            double windowHeight = windowSize.IsEmpty ? _snapshotWindowOffsetAbove : windowSize.Height;
            // Window units are multiplied by the DPI factors. With Top 100, tray row 300, DPIY 1.5
            // and a 200-high capture window, top = (100 + 300) * 1.5 - 200 = 400, so the window
            // sits just above the wheel.
            double top = (this.Top + trayPanelRow.Height.Value) * DPIUtils.DPIY - windowHeight;
            double left = this.Left * DPIUtils.DPIX;

            Rect monitorRect = RectHelpers.RectFromRectangle(DisplayMapper.GetWorkingAreaForDisplayAsRectangle(_displayId));

            // if there is no room above the wheel, place it 10 pixels below the toolbar.
            if ((this.Top + this.ActualHeight - GetWheelSize().Height) * DPIUtils.DPIY - windowHeight < monitorRect.Top)
            {
                // Below-toolbar placement adds the fixed gap in device pixels, after scaling.
                top = (this.Top + this.ActualHeight) * DPIUtils.DPIY + _snapshotWindowOffsetBelow;
            }

            //clips snapshot window when it can not be displayed completely
            double width = (windowSize.IsEmpty ? 200 * DPIUtils.DPIX : windowSize.Width);
            if (left < monitorRect.Left)
            {
                left = monitorRect.Left;
            }
            else if (left + width > monitorRect.Right)
            {
                left = monitorRect.Right - width;
            }

            var position = new System.Windows.Point(left, top);
            // Right-to-left moves the point right by the window width minus the wheel width,
            // matching the wheel's place at the right end.
            if (_inRtoLMode)
                position = new System.Windows.Point(left + this.Width - this.GetWheelSize().Width, top);
            
            return position;
        }

        /// <summary>
        /// Saves whether the window was visible, so only a visible window comes back, then hides it
        /// with base.Hide, bypassing the empty Hide above.
        /// </summary>
        public void HideForCapture()
        {
            bShouldShowOnRestore = IsVisible;
            this.bHidingForCapture = true;
            pensPanel.PanelHiding(true);
            base.Hide();
        }

        /// <summary>
        /// Ends the capture hide. The pens panel and window come back only if they were visible
        /// before, or if a show request arrived during the capture.
        /// </summary>
        public void RestoreFromHidingForCapture()
        {
            bHidingForCapture = false;
            if (bShouldShowOnRestore)
            {
                pensPanel.PanelShowing();
                base.Show();
            }

        }

        /// <summary>
        /// Click action of the capture item; it does nothing without a capture provider.
        /// </summary>
        private void DoCaptureClick()
        {
            if (_screenCaptureProvider != null)
            {
               _screenCaptureProvider.LaunchCapture(this);
            }
        }

        /// <summary>
        /// Stops on its first tick and does nothing else.
        /// </summary>
        private void _snapshotTimer_Tick(object sender, EventArgs e)
        {
            _snapshotTimer.Stop();
        }
        #endregion
       
        #region Arrival and Departure
        /// <summary>
        /// Builds the opacity storyboards. Arrival goes to 1 and the normal departure goes to 0
        /// over the arrival duration, while the quick departure goes to 0 over the quick duration.
        /// Both departures share one completion handler.
        /// </summary>
        private void CreateArrivalAndDepartureAnimations(DisplayUtils dispUtils, ToolbarSize size)
        {
            var animationDuration = (double) dispUtils.GetResource(size,
                                                "doubleToolbarArrivalAnimationDurationMs");

            _toolbarArrivalAnimation = new ElementOpacityStoryboard(this,
                1.0, animationDuration);
            _toolbarArrivalAnimation.Completed += _toolbarArrivalAnimation_Completed;

            _normalToolbarDepartureAnimation = new ElementOpacityStoryboard(this,
                0.0, animationDuration);

            _normalToolbarDepartureAnimation.Completed += _toolbarDepartureAnimation_Completed;

            _quickToolbarDepartureAnimation = new ElementOpacityStoryboard(this,
                0.0, (double)dispUtils.GetResource(size,
                         "doubleQuickToolbarArrivalAnimationDurationMs"));

            _quickToolbarDepartureAnimation.Completed += _toolbarDepartureAnimation_Completed;
        }

        private void _toolbarArrivalAnimation_Completed(object sender, EventArgs e)
        {
            // The field is cleared before Remove, so a later completion for the same Begin returns
            // at this check.
            if (_activeWindowOpacityAnimation == null) return;

            var animation = _activeWindowOpacityAnimation;
            _activeWindowOpacityAnimation = null;

            if (animation != null) 
                animation.Remove();
            
            // Only a toolbar still shown after the fade gets full opacity and its saved dock and
            // interaction state; corporate installs skip the saved state.
            if (InteractionState != InteractionState.Hidden)
            {
                this.Opacity = 1.0;
                if (!SettingsHelper.IsCorporateInstall())
                {
                    // move toolbar to dock mode if it's last state was Dock
                    var isDock = ToolbarSettingStorage.GetToolbarSetting(DisplayId, this.ToolbarType,
                            "Docked");

                    bool bIsDock = false;
                    if (isDock != null)
                    {
                        // The Docked value comes back as text and is parsed with bool.Parse;
                        // right-to-left mode ignores it.
                        bIsDock = bool.Parse((string)isDock);
                        if (_inRtoLMode)
                        {
                            bIsDock = false; // don't show docked if in rto l mode
                        }
                    }

                    if (bIsDock)
                    {
                        DockToolbar(false);
                    }

                    // Applies savedState when it differs or when the toolbar is Extended, after
                    // resetting the tray to the north item so an earlier panel is not shown.
                    if(InteractionState != savedState || InteractionState == InteractionState.Extended)
                    {
                        trayControl.ToolbarItem = wheelControl.circleControl.NorthToolbarItem; // CLear any dynamic toolbar panel change
                        wheelControl.centralPenDisplay.Opacity = 1.0;
                        InteractionState = savedState;
                    }
                }


            }
        }

        /// <summary>
        /// Finishes a fade-out. It makes a hidden toolbar fully transparent, sends Hidden to the
        /// children, shows the close dialog after a far dock drag, and clears the tool when no
        /// other input can make a selection.
        /// </summary>
        private void _toolbarDepartureAnimation_Completed(object sender, EventArgs e)
        {
            if (_activeWindowOpacityAnimation == null) return;

            var animation = _activeWindowOpacityAnimation;
            _activeWindowOpacityAnimation = null;
            // Clearing the departure field makes the next hide choose the normal departure again.
            _toolbarDepartureAnimation = null;

            if (animation != null) animation.Remove();
            
            if (InteractionState == InteractionState.Hidden)
            {
                this.Opacity = 0.0;
                trayControl.InteractionState = InteractionState.Hidden;

                // Only for Pen Id tools, reset the state wheel control so that when the toolbar
                // is brought back it won't start expanded.
                //
                // Resetting is now done before changing the display for Generic, Red and Black so 
                // The animation is synced with that of the dropping of the tray and the colors are right.
                // for the finger tool, doing the reset here still makes the most sense, and works.
                if (_displayBoardInfoSource != null && _displayBoardInfoSource.HasAttachedPenTrayBoard(DisplayId) &&
                    ToolbarType != ToolbarType.Finger)
                {
                    // Pen-tray toolbars other than Finger reset the wheel so the next show does
                    // not start expanded.
                    wheelControl.ResetState();
                }
                wheelControl.InteractionState = InteractionState.Hidden;
                footerCtrl.InteractionState = InteractionState.Hidden;
            }

            if (_dragHelper != null)
            {
                // A dock drag that went more than half off the edge ends with the close-confirm
                // dialog, and returns before the tool reset below.
                if (_dragHelper.DockMoving == InkToolbars.View.InkToolbar.Components.DockMovingStat.MoreThanHalf)
                {
                    _dragHelper.DockMoving = InkToolbars.View.InkToolbar.Components.DockMovingStat.Still;
                    ShowConfirmDialog();
                    return;
                }
            }

            var boards = _displayBoardInfoSource.GetBoardsForDisplay(DisplayId);
            // -1 stands for no board when the display has none.
            var boardIndex = boards != null && boards.Count() > 0 ? boards.First() : -1;
            // Finger toolbars, and non-pen-tray displays whose first board has no touch
            // recognition, fall back to no tool after hiding.
            if (_toolbarType == ToolbarType.Finger ||
                (_displayBoardInfoSource.HasAttachedNonPenTrayBoard(DisplayId) && !_helper.SupportsTouchRecognition(boardIndex)))
            {
                // No other input?? Selection not possible then, so reset to no tool.
                ChangeTool(this, "<no_tool />");
            }
        }

        #region Moving the Toolbar Off-screen
        /// <summary>
        /// Builds the storyboard that moves the window off the right edge by neededSpace and
        /// records the target left; its completion handler applies that left.
        /// </summary>
        private Storyboard MoveToolbarOffRightEdgeAnimation(double neededSpace)
        {
            ToolbarLocationChangedOffRightEdgeAnimation ret =
                new ToolbarLocationChangedOffRightEdgeAnimation(_displayUtils, _toolbarSize, neededSpace, spacerRight, this);

            ret.Completed += rightAnimation_completed;

            return ret;
        }

        /// <summary>
        /// Builds the storyboard that moves the window down from the top edge by neededSpace;
        /// topAnimation_completed makes its target Top permanent.
        /// </summary>
        private Storyboard MoveToolbarOffTopEdgeAnimation(double neededSpace)
        {
            ToolbarLocationChangedOffTopEdgeAnimation ret =
                new ToolbarLocationChangedOffTopEdgeAnimation(_displayUtils, _toolbarSize, neededSpace, spacerRight, this);

            ret.Completed += topAnimation_completed;

            return ret;
        }

        /// <summary>
        /// Takes the stored left-move storyboard, clears the field, removes the storyboard and
        /// writes its target left as the real Left.
        /// </summary>
        private void rightAnimation_completed(object sender, EventArgs e)
        {
            var animation = _moveToolbarLeftAnimation;
            _moveToolbarLeftAnimation = null;

            if (animation != null)
            {
                animation.Remove();

                this.Left = (animation as ToolbarLocationChangedOffRightEdgeAnimation).TargetWindowLeft;
            }
        }

        /// <summary>
        /// Remove releases the animated value, so the target Top is written directly afterwards to
        /// keep the window where the animation left it.
        /// </summary>
        private void topAnimation_completed(object sender, EventArgs e)
        {
            var animation = _moveToolbarBottomAnimation;
            _moveToolbarBottomAnimation = null;

            if (animation != null)
            {
                animation.Remove();

                this.Top = (animation as ToolbarLocationChangedOffTopEdgeAnimation).TargetWindowTop;
            }
        }

        /// <summary>
        /// Builds the dock move toward the chosen edge; moveAnimation_completed turns its target
        /// into the real position and the docked state.
        /// </summary>
        private Storyboard MoveToolbarToEdgeAnimation(double neededSpace,
                                                        bool moveRight,
                                                        bool isDockButton,
                                                        double optVertOffset = 0.0)
        {
            ToolbarMoveToEdgeAnimation ret =
                new ToolbarMoveToEdgeAnimation(_displayUtils, _toolbarSize, neededSpace,
                                                            moveRight, this, isDockButton, optVertOffset);

            ret.Completed += moveAnimation_completed;

            return ret;
        }

        public Point OriginalDockPosition
        {
            get { return _originalDockPosition; }
        }

        private Point _originalDockPosition = new Point();

        /// <summary>
        /// Ends a dock move. The toolbar goes Idle and takes the animation's final position as its
        /// real Left and Top. It is nudged clear of other docked toolbars and marked docked, which
        /// clips the ball, and that spot becomes the position ResetDockPosition returns to.
        /// </summary>
        private void moveAnimation_completed(object sender, EventArgs e)
        {
            if (InteractionState != InteractionState.Idle)
            {
                InteractionState = InteractionState.Idle;
            }

            var animation = _moveToolbarToEdgeAnimation;
            _moveToolbarToEdgeAnimation = null;

            if (animation != null)
            {
                animation.Remove();

                Left = (animation as ToolbarMoveToEdgeAnimation).TargetWindowLeft;
                Top = (animation as ToolbarMoveToEdgeAnimation).TargetWindowTop;

                _toolbarController.AdjustIdleDockedToolbarToAvoidToolbars(new Point(Left, Top), this);
            }

            SetIsDocked(true);
            _originalDockPosition = new Point(Left, Top);
        }
        #endregion

        /// <summary>
        /// When not docked, a null or selection tool selects the selection item and an eraser
        /// selects the eraser item, each only if visible. Other tools leave the wheel as it is.
        /// </summary>
        private void SelectWheelItemForTool()
        {
            if (!IsDocked)
            {
                if (CurrentTool == null ||
                    CurrentTool is SelectionTool)
                {
                    wheelControl.SelectToolbarItemIfVisisble(selectionToolbarItem);
                }
                else if (CurrentTool is EraserInkTool)
                {
                    wheelControl.SelectToolbarItemIfVisisble(eraserToolbarItem);
                }

            }
        }

        public InteractionState InteractionState
        {
            get { return (InteractionState)GetValue(InteractionStateProperty); }
            set { SetValue(InteractionStateProperty, value); }
        }

        private static void OnInteractionStatePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as InkToolbarWindow).OnInteractionStateChanged(args);
        }

        /// <summary>
        /// Runs on every state change. It saves visible states, undocks on leaving Idle, fades in
        /// or out on crossing Hidden, passes the state to the children, moves the window off the
        /// top edge or away from other toolbars, and closes panels outside Extended.
        /// </summary>
        private void OnInteractionStateChanged(DependencyPropertyChangedEventArgs args)
        {
            var oldInteractionState = (InteractionState)args.OldValue;
            var newInteractionState = (InteractionState)args.NewValue;

            Logger.Log(LogLevel.Info,
                "Idle stat", "old state is {0}, new state is {1}", oldInteractionState, newInteractionState);

            // Every non-Hidden state is saved per display and toolbar type, so the state shown
            // last outlives a hide.
            if (newInteractionState != InteractionState.Hidden)
            {
                ToolbarSettingStorage.SetToolbarSetting(DisplayId, this.ToolbarType,
                    "InteractionState", newInteractionState);
            }

            // Leaving Idle for Active or Extended pulls a docked toolbar out and reports an
            // interaction to the idle manager.
            if (oldInteractionState == InteractionState.Idle)
            {
                if (newInteractionState == InteractionState.Active ||
                    newInteractionState == InteractionState.Extended)
                {
                    if (IsDocked)
                    {
                        SetIsDocked(false);
                        _idleManagerInstance.Interaction(this);
                    }
                }
            }

            if (oldInteractionState == InteractionState.Hidden && newInteractionState != InteractionState.Hidden)
            // we're changing from hidden to shown

            {
                // Any running fade is removed first so the two storyboards do not both drive
                // Opacity.
                if (_activeWindowOpacityAnimation != null)
                    _activeWindowOpacityAnimation.Remove();
                SelectWheelItemForTool();
                _activeWindowOpacityAnimation = _toolbarArrivalAnimation;
                _activeWindowOpacityAnimation.Begin();
                _idleManagerInstance.Interaction(this);
            }
            else if (newInteractionState == InteractionState.Hidden && oldInteractionState != InteractionState.Hidden)
            // we're changing from show to hidden
            {
                if (_activeWindowOpacityAnimation != null)
                    _activeWindowOpacityAnimation.Remove();
                // With no departure storyboard set, the normal one is used; the completion handler
                // clears the field again.
                if (_toolbarDepartureAnimation == null)
                {
                    _toolbarDepartureAnimation = _normalToolbarDepartureAnimation;
                }
                _activeWindowOpacityAnimation = _toolbarDepartureAnimation;
                _toolbarDepartureAnimation.Begin();
                // A hidden toolbar stops idle timing until it is shown again.
                _idleManagerInstance.PauseIdleManagementForHiddenElement(this);
            }


            if (newInteractionState != InteractionState.Hidden)
            {

                // no matter what - send the state change to all interior objects
                // only complicated by the DB.

                trayControl.InteractionState = newInteractionState;
            	wheelControl.InteractionState = newInteractionState;
            	footerCtrl.InteractionState = newInteractionState;

            	// if we're entering Extended, we might have to move toolbar away from bottom
				// if we're in idle we could have moved this window with the idle position
				// so here I'm going to check to see if we should move to to make sure it isn't 
				// in a place where it can't expand
				if(newInteractionState == InteractionState.Extended && wheelControl.IsMidInteraction == false ||
					(oldInteractionState == InteractionState.Idle && newInteractionState == InteractionState.Active))
				{
					// Checked when entering Extended outside a wheel interaction, or when going
					// from Idle to Active, because the taller window may cross the top edge.
					double neededSpace = WindowLocation.GetInstance().CheckTopEdge(this, newInteractionState);

					if(neededSpace > 0.0)
					{
                        if (_moveToolbarBottomAnimation != null)
                        {
                            _moveToolbarBottomAnimation.Remove(); // just stop old one - we'll just finish a new one here
                        }
                        _moveToolbarBottomAnimation = MoveToolbarOffTopEdgeAnimation(
                                                            neededSpace);
                        _moveToolbarBottomAnimation.Begin(); // start it
					}

                    // Ensures the Toolbars to not overlap
                    UpdateToolbarItemSizeChanged(true, true, true);
				}

                // check here to see if we're overlapping with another toolbar, and if so,
                // either move this one, or make the other one switch orientations.
                if (newInteractionState == InteractionState.Extended)
                {
                    // An Extended toolbar takes up more space, so the overlap check runs again and
                    // moves the window only if the result differs.
                    Point postoolbarController = _toolbarController.AdjustToolbarToAvoidOverlapping(
                        new Point(Left, Top), this);
                    if (postoolbarController.X != Left || postoolbarController.Y != Top)
                    {
                        SetPosition(postoolbarController.X, postoolbarController.Y, ScreenEdge.None);
                    }
                }
            }

            // Any state other than Extended closes the favourites and convert-to-text panels.
            if(newInteractionState != InteractionState.Extended)
            {
                favesPanel.PanelHiding();
                convertToTextPanel.PanelHiding();
            }
        }

        /// <summary>
        /// After the tray finishes animating to Idle while the window is Idle, the panel is
        /// refitted without moving the window or changing the state.
        /// </summary>
        private void trayControl_OnTrayStateChange(InteractionState oldState, InteractionState newState, bool animationComplete = false)
        {
            if (animationComplete && newState == InteractionState.Idle &&
                InteractionState == InteractionState.Idle)
            {
                // just update the tray panel to reset it's position correctly
                UpdateToolbarItemSizeChanged(false, false, false);

            }
        }

        /// <summary>
        /// Read and written through the dependency property so changes run
        /// OnWheelLeftOffsetChanged.
        /// </summary>
        public double WheelLeftOffset
        {
            get { return (Double)GetValue(WheelLeftOffsetProperty); }
            set
            {
                SetValue(WheelLeftOffsetProperty, value);
            }
        }

        private static void OnWheelLeftOffsetPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as InkToolbarWindow).OnWheelLeftOffsetChanged(args);
        }

        private void OnWheelLeftOffsetChanged(DependencyPropertyChangedEventArgs args)
        {
            // move the spacers hiding any change with this
            UpdateSpacers((double)args.NewValue);

            // update the margin of the connector
            trayControl.RefreshConnectorMargin((double)args.NewValue);
            // The wheel center depends on the offset, so the saved position is refreshed on each
            // change.
            WindowPositionChangedEventHandler(this, EventArgs.Empty);
        }

        ///<summary>
        /// Manually updates the spacers - from any code that calls it. This can helps deal
        /// with making sure the spacers are accurate before updating the layout, at which point
        /// it might mess up the toolbar pos (jump right at least) if it's inaccurate
        ///</summary>
        internal void UpdateSpacers(double xSpacer = -1)
        {
            // Non-finite values are ignored. Any negative value, including the default -1, means
            // the current WheelLeftOffset is used.
            if (double.IsNaN(xSpacer) || double.IsInfinity(xSpacer))
                return;

            if (xSpacer < 0)
                xSpacer = WheelLeftOffset;

            Size currentWindowSize = GetCurrentStateWindowSize(InteractionState);

            Size wheelSize = GetWheelSize();
            // The left spacer equals the offset and the right spacer takes the rest of the current
            // state's window width. A window 400 wide with a 150 wheel and offset 120 gives a
            // right spacer of 130.
            spacerLeft.Width = new GridLength(xSpacer);

            //There was an issue with width of the window becoming smaller that wheelSize,
            //if there was some delay between expanding and correcting toolbar's position
            //due to overlapping testing.
            //To mitigate an issue we use max here
            spacerRight.Width = new GridLength(Math.Max(currentWindowSize.Width -
                wheelSize.Width - xSpacer, 0));
        }
        #endregion

        /// <summary>
        /// Gives the pens panel and the wheel the evaluation class for the toolset, and on the
        /// first call adds the toolsets for the applications that are running.
        /// </summary>
        public void SetCurrentToolset(ToolSet toolSet)
        {
            if (toolSet.IsOfficeToolSet && !_helper.IsAddinEnabledOfficeRunning())
            {
                // If we are trying to show an office toolset and the office addin is disabled
                // then drop out since we don't want to display the toolset since clicking on
                // any of the tools would fail.
                return;
            }

            // An office toolset maps to EvalMSO and every other toolset to NotOffice.
            WindowEvaluationClass evaluationClass = toolSet.IsOfficeToolSet ? WindowEvaluationClass.EvalMSO : WindowEvaluationClass.NotOffice;
            pensPanel.CurrentToolSet = evaluationClass;
            wheelControl.SetCurrentToolset(evaluationClass);

            // if this is the first toolset we've set, then make sure we add in the right toolsets
            if (!bFirstToolsetSet)
            {
                // Set before the additions, so later calls never add toolsets again, whatever is
                // running then.
                bFirstToolsetSet = true;
                // only add in the options if we need to, because they will not be removed
                if (_helper.IsNotebookRunning())
                {
                    AddAvailableToolset(NotebookToolSet.GetCurrentNBToolSet());
                }

                if (_helper.IsAddinEnabledOfficeRunning())
                {
                    AddAvailableToolset(ToolSet.CreateOfficeToolset());
                }
            }
        }
        /// <summary>
        /// Picks the toolset for the application that owns the given window handle.
        /// </summary>
        public void AssociateToolbarWithWindow(int hWnd)
        {
            // ignore changes if we haven't completed construction, if we have no delegate,
            // or if the change is back to the InkToolbar
            if (_consumer == null || ProcessInfo.IsCurrentProcess(new IntPtr(hWnd)))
            {
                return;
            }

            // A handle equal to this window's own is also ignored.
            var thisHwnd = new WindowInteropHelper(Window.GetWindow(this));
            if (thisHwnd.Handle.ToInt32() == hWnd)
            {
                return;
            }

            string appName = null;
            string appExeName = null;
            ProcessInfo procInfo = null;
            try
            {
                // Process lookup errors are swallowed; appExeName then stays null and is passed on
                // as null.
                procInfo = new ProcessInfo(new IntPtr(hWnd));
                appExeName = procInfo.GetProcessRegistryName();
            }
            catch (Exception)
            {
            }

            appName = ToolSet.AppNameFromAppRealName(appExeName);
            ShowToolsetForAppType(appName);

        }


        public void RemoveAvailableToolset(string appName, bool bForceRemove = false)
        {
        }

        public void RemoveAvailableToolset(ToolSet toolSet)
        {
        }

        public void AddAvailableToolset(ToolSet toolSet)
        {
        }

        /// <summary>
        /// Invoke is synchronous, so a caller on another thread waits until the toolset is applied.
        /// </summary>
        private void ShowToolsetForAppType(string appType)
        {
            // need to execute this on the UI thread
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => toolCategoryPanel_ToolCategorySelected(appType));
            }
            else
            {
                toolCategoryPanel_ToolCategorySelected(appType);
            }
        }

        private void toolCategoryPanel_ToolCategorySelected(string appType)
        {
            var toolSet = ToolSet.GetToolSetForApplication(appType);
            SetCurrentToolset(toolSet);
        }

        public bool ShouldBeDock
        {
            get { return _shouldBeDock; }
            set { _shouldBeDock = value; }
        }

        public bool IsDocked
        {
            get { return _isDocked; }
        }

        /// <summary>
        /// Docking clips the idle ball to clipRect. Undocking removes the clip and moves the window
        /// back by the edge distance, then, when saveState is true, stores Docked as false.
        /// </summary>
        protected void SetIsDocked(bool isDocked, bool saveState = true)
        {
            _isDocked = isDocked;
            if (_isDocked)
            {
                clipIdleToolbar();
            }
            else
            {
                unClipToolbar(saveState);
            }
        }

        private Rect clipRect { get; set; }

        /// <summary>
        /// True when the toolbar docks on the right edge. It chooses the clip rectangle and which
        /// edge distance unClipToolbar undoes.
        /// </summary>
        public bool moveRight { get; set; }

        public void DockToolbar(bool isDockButton, Vector? flickVector = null)
        {
            if (_inRtoLMode)
            {
                return; // don't do this in right-to-left mode
            }

            // The toolbar goes Idle before measuring, so the edge distances and sizes are those of
            // the idle wheel.
            wheelControl.centralPenDisplay.ResetShadowEffect();
            InteractionState = InteractionState.Idle;
            var dragLeftEdgeSpace = DragHelper.CheckLeftEdgeSpace();
            var dockRightEdgeSpace = DragHelper.GetDistanceToRightEdge();


            // Docks toward the nearer edge. With 40 to the left edge and 800 to the right, a
            // 200-wide wheel and a 100-wide ball, the window moves left by 40 + (200 - 100) / 2 +
            // 10 = 100.
            double toolbarMoveSpace = dockRightEdgeSpace < dragLeftEdgeSpace ? dockRightEdgeSpace : dragLeftEdgeSpace;
            // we need 10 pixels padding from the visible part of the idleBall
            toolbarMoveSpace += (GetWheelSize().Width - wheelControl.centralPenDisplay.ActualWidth) / 2 + 10;
            moveRight = dockRightEdgeSpace < dragLeftEdgeSpace;

            // Right docking keeps a clip as wide as the ball minus 10; left docking uses a fixed
            // rectangle starting at x 11.
            double clipWidth = GetIdleBallSize().Width - 10;
            clipRect = moveRight ? new Rect(0, 0, clipWidth, 150) : new Rect(11, 0, 110, 150);
            if (_moveToolbarToEdgeAnimation != null)
            {
                _moveToolbarToEdgeAnimation.Remove();
            }
            double verticalOffset = 0;
            // A flick bends the dock target along its slope. A move of 100 with flick (-1, 0.5)
            // gives 100 * 0.5 / -1 = -50, which is negated for a left move to +50. The new top is
            // then clamped by CheckTopBottomEdge and turned back into an offset from Top. A flick
            // with |X| under 0.01 keeps the offset at 0.
            if (flickVector != null)
            {
                if (!flickVector.Value.X.Near(0, 0.01))
                {
                    verticalOffset = (toolbarMoveSpace * flickVector.Value.Y) / flickVector.Value.X;
                    if (!moveRight)
                    {
                        verticalOffset *= -1;
                    }

                    Point modifiedDestination = new Point(0, this.Top + verticalOffset);
                    double verticalClipDistance = DragHelper.CheckTopBottomEdge(modifiedDestination);

                    verticalOffset = verticalClipDistance - this.Top;
                }
            }
            _moveToolbarToEdgeAnimation = MoveToolbarToEdgeAnimation(toolbarMoveSpace, moveRight, isDockButton, verticalOffset);
            _moveToolbarToEdgeAnimation.Begin();
            // Docked is saved as true when the move starts, before the animation finishes.
            ToolbarSettingStorage.SetToolbarSetting(DisplayId, this.ToolbarType,
                "Docked", true);
        }

        /// <summary>
        /// The wheel's exit command docks the toolbar, with isDockButton true.
        /// </summary>
        void wheelControl_ToolbarExit(object sender, EventArgs e)
        {
            DockToolbar(true);
        }

        void wheelControl_ToolbarHelp(object sender, EventArgs e)
        {
            if (ToolbarHelp != null)
                ToolbarHelp(sender, e);
        }

        /// <summary>
        /// Shows only the part of the ball inside clipRect.
        /// </summary>
        private void clipIdleToolbar()
        {
            RectangleGeometry rectGeo = new RectangleGeometry(clipRect);
            wheelControl.centralPenDisplay.Clip = rectGeo;
        }

        /// <summary>
        /// Removes the ball clip and moves the window back onto the screen by the distance to the
        /// docked edge.
        /// </summary>
        private void unClipToolbar(bool saveState = true)
        {
            wheelControl.centralPenDisplay.Clip = null;
            double deltaX = 0.0;
            if (moveRight)
            {
                deltaX = DragHelper.GetDistanceToRightEdge();
            }
            else
            {
                deltaX = DragHelper.CheckLeftEdgeSpace();
            }
            // Distances over 10 shrink by 8 before the move; a distance of 40 moves the window by
            // 32.
            if (Math.Abs(deltaX) > 10)
            {
                deltaX -= 8;  // leave 2 pixel width clipping space
            }
            Left = moveRight ? Left + deltaX : Left - deltaX;
            ShouldBeDock = false;
            if (saveState)
                ToolbarSettingStorage.SetToolbarSetting(DisplayId, this.ToolbarType,
                    "Docked", IsDocked);
        }

        /// <summary>
        /// Asks the controller to move this docked Idle toolbar clear of other toolbars.
        /// </summary>
        public void AdjustDockingPos()
        {
            _toolbarController.AdjustIdleDockedToolbarToAvoidToolbars(
                new Point(Left, Top), this);
        }

        /// <summary>
        /// Uses only the corrected X from the overlap check; the Y is not applied.
        /// </summary>
        public void AdjustToolbarWhenOverlap()
        {
            Point postoolbarController = _toolbarController.AdjustToolbarToAvoidOverlapping(
                    new Point(Left, Top), this);
            Left = postoolbarController.X;
        }

        /// <summary>
        /// Gives the window size a state needs. Idle, Active and Extended without a panel use the
        /// wheel size. Extended with a panel uses the wider of the two and the summed height, so a
        /// 300x260 panel over a 200x240 wheel gives 300 by 500. Hidden gives 0 by 0, and without
        /// display utilities the rendered size is returned.
        /// </summary>
        public Size GetCurrentStateWindowSize(InteractionState state)
        {
            double height = 0;
            Size windowSize = new Size();
            if (_displayUtils != null)
            {
                
                if (state == InteractionState.Idle)
                {
                    windowSize = GetWheelSize();
                }
                else if (state == InteractionState.Active)
                {
                    windowSize = GetWheelSize();
                }
                else if (state == InteractionState.Extended)
                {
                    if (trayControl.ToolbarItem == null || trayControl.ToolbarItem.TrayPanel == null)
                    {
                        windowSize = GetWheelSize();
                    }
                    else
                    {
                        Size requiredTrayPanelSize = trayControl.ToolbarItem.TrayPanel.GetRequiredSize(_displayUtils, _toolbarSize);
                        height = requiredTrayPanelSize.Height;
                        Size wheelSize = GetWheelSize();
                        height += wheelSize.Height;
                        windowSize = new Size(requiredTrayPanelSize.Width > wheelSize.Width ? requiredTrayPanelSize.Width : wheelSize.Width, height);
                    }
                }
            }
            else
            {
                windowSize = new Size(this.ActualWidth, this.ActualHeight);
            }

            return windowSize;
        }

        #region Flick behavior

        /// <summary>
        /// Moves the flick one step. It slows the speed by the elapsed time, steps along the
        /// direction, and then bounces, stops or docks at the working-area edges. shouldContinue
        /// turns false once speed drops to 0.1 or an edge rule stops the flick.
        /// </summary>
        public Point GetNextPoint(Rect rcObjectBounds, Rect rcWindowBounds, out bool shouldContinue)
        {
            DateTime now = DateTime.Now;
            // diff * a_in_pixels_per_milliseconds * msInTimeStep

            double dt = (now - _lastTimeStep).TotalMilliseconds;
            // The elapsed time is measured from the previous step, so uneven ticks still move the
            // window by speed times elapsed time.
            _lastTimeStep = now;

            // Speed falls linearly and is floored at 0.
            _flickSpeed = _flickSpeed - (acceleration * dt);
            if (_flickSpeed < 0)
            {
                _flickSpeed = 0;
            }

            shouldContinue = _flickSpeed > 0.1;


            Point flickStartPos = rcObjectBounds.TopLeft;
            // Direction (1, 0), speed 0.8 and an elapsed 10 ms move the window 8 units right.
            Point flickEndPos = new Point(flickStartPos.X + _flickDirection.X * _flickSpeed * dt,
                                          flickStartPos.Y + _flickDirection.Y * _flickSpeed * dt);

            Rect newRect = new Rect(flickEndPos, new Size(this.ActualWidth, this.ActualHeight));

            if (!rcWindowBounds.Contains(newRect))
            {
                if (newRect.Top + this.ActualHeight - rcObjectBounds.Height < rcWindowBounds.Top) // picked based on top of the idle ball if we're idle
                {
                    _flickDirection.Y *= -1.0;
                    flickEndPos = new Point(flickEndPos.X, rcWindowBounds.Top - 
                        this.ActualHeight + rcObjectBounds.Height);
                }
                // At the left edge an open toolbar bounces. An Idle one stops and is placed past
                // the edge by half the wheel-minus-ball width plus 30.
                if (newRect.Left < rcWindowBounds.Left)
                {
                    if (InteractionState == InteractionState.Active ||
                        InteractionState == InteractionState.Extended)
                    {
                        _flickDirection.X *= -1.0;
                        flickEndPos = new Point(rcWindowBounds.X, flickEndPos.Y);
                    }
                    else if (InteractionState == InteractionState.Idle)
                    {
                        shouldContinue = false;
                        Size currentWindowSize = GetWheelSize();

                        double dif = currentWindowSize.Width / 2 - GetIdleBallSize().Width / 2;

                        flickEndPos = new Point(rcWindowBounds.Left - 
                            dif - 30, flickEndPos.Y);
                    }
                }

                if (newRect.Top + this.ActualHeight > rcWindowBounds.Bottom)
                {
                    var windowSize = GetCurrentStateWindowSize(
                                        InteractionState); 
                    double itemHeight = windowSize.Height;
                    // A window 90% or more of the working height cannot bounce, so the flick stops
                    // where it is.
                    if (itemHeight >= rcWindowBounds.Height * 0.9)
                    {
                        shouldContinue = false;
                        return rcObjectBounds.TopLeft;
                    }
                    _flickDirection.Y *= -1.0;
                    flickEndPos = new Point(flickEndPos.X, rcWindowBounds.Bottom -
                        this.ActualHeight);
                }
                
                if (newRect.Left + rcObjectBounds.Width > rcWindowBounds.Right)
                {
                    // The same 90% rule applies to width at the right edge, using the window's
                    // rendered width.
                    if (newRect.Width >= rcWindowBounds.Width * 0.9)
                    {
                        shouldContinue = false;
                        return rcObjectBounds.TopLeft;
                    }
                    // At the right edge an open toolbar bounces back inside. An Idle one stops
                    // with its state's full width against the edge.
                    if (InteractionState == InteractionState.Active ||
                        InteractionState == InteractionState.Extended)
                    {
                        _flickDirection.X *= -1.0;
                        flickEndPos = new Point(rcWindowBounds.Right - rcObjectBounds.Width, flickEndPos.Y);
                    }
                    else if (InteractionState == InteractionState.Idle)
                    {
                        shouldContinue = false;
                        var currentWindowSize = GetCurrentStateWindowSize(
                                                InteractionState);

                        double width = currentWindowSize.Width;
                        flickEndPos = new Point(rcWindowBounds.Right - width, flickEndPos.Y);
                    }
                }
            }

            return flickEndPos;
        }


        /// <summary>
        /// Moves one flick step by sending the new point to the drag helper as a drag move; on the
        /// last step it ends the drag and docks or removes overlap.
        /// </summary>
        void _flickTimer_Tick(object sender, EventArgs e)
        {
            Rect rcWindow = WindowLocation.GetInstance().GetWorkingRectFromWindow(this);

            // An empty working area stops the flick at once.
            if (rcWindow.IsEmpty)
            {
                _flickTimer.Stop();
                return;
            }

            Rect winBounds = new Rect(new Point(Left, Top), GetCurrentStateWindowSize(InteractionState));

            bool shouldContinue;

            Point newDesitationPoint = GetNextPoint(winBounds, rcWindow, out shouldContinue);
            // The next point is in window units. Multiplying by the DPI factors gives the screen
            // pixels PointFromScreen expects, and it returns grid coordinates for the drag helper.
            Point pt = mainToolbarGrid.PointFromScreen(new Point(newDesitationPoint.X * DPIUtils.DPIX, newDesitationPoint.Y * DPIUtils.DPIY));

            if (!shouldContinue)
            {
                _flickTimer.Stop();
                DragHelper.DragEnd(mainToolbarGrid, pt);

                // make needed moved
                if (ShouldBeDock)
                {
                    // The last direction is passed on, so the dock move keeps the flick's slope.
                    DockToolbar(false, _flickDirection);
                }
                else
                {
                    AdjustToolbarWhenOverlap();
                }
                // flick action overwrote the changing flick/touch command, so must stop it forcibly.
                wheelControl.centralPenDisplay.EndFlick();
            }
            else
            {
                DragHelper.DragContinue(mainToolbarGrid, pt, false);
            }

        }

        /// <summary>
        /// Stops a running flick without ending the drag or docking.
        /// </summary>
        public void CancelFlick()
        {
            if (_flickTimer.IsEnabled)
            {
                _flickTimer.Stop();
            }
        }

        public void StartFlick(double speed, Vector direction)
        {
            // A docked toolbar that was dragged more than half off the edge is hidden instead of
            // flicked.
            if (IsDocked && DragHelper.DockMoving == DockMovingStat.MoreThanHalf)
            {
                HideToolbar();
                return;
            }
            // A flick that is already running is not restarted; its speed and direction stay as
            // they are.
            if (!_flickTimer.IsEnabled)
            {
                _flickSpeed = speed * _flickSpeedFactor;
                _flickDirection = direction;
                _lastTimeStep = DateTime.Now;
                // Hack: for flick-action, we can't use the dragging-action model.
                // "DragStart" action overwrote the modified "ContactCommandMode" value.
                wheelControl.centralPenDisplay.StartFlick();
                // The drag starts at the grid origin; each tick then sends absolute grid points
                // from GetNextPoint.
                DragHelper.DragStart(mainToolbarGrid, new Point(0, 0));
                _flickTimer.Start();
            }
        }

        ToolbarDragHelper _dragHelper;
        internal ToolbarDragHelper DragHelper
        {
            get { return _dragHelper; }
        }

        /// <summary>
        /// A docked toolbar follows only vertically and comes loose only when the horizontal offset
        /// is more than 30. An undocked toolbar is placed, clamped to the screen, and shows the
        /// moving shadow for any nonzero offset.
        /// </summary>
        public void SetPositionWithCheck(double left, double top, double offset = 0.0)
        {

            if (IsDocked)
            {
                Top = top;
                if (Math.Abs(offset) > 30)
                {
                    SetIsDocked(isDocked: false);
                    ShouldBeDock = false;
                    Left = left + offset;
                }
                else
                {
                    WindowLocation.GetInstance().CheckScreenBoundaries(this);
                }
            }

            if (!IsDocked)
            {
                Left = left;
                Top = top;
                WindowLocation.GetInstance().CheckScreenBoundaries(this);
                ShouldBeDock = false;
                if (offset != 0)
                {
                    wheelControl.centralPenDisplay.SetIdleballMovingShadowEffect();
                }
            }
        }

        /// <summary>
        /// Places the window for a drag. While docked, the drag direction at the edge decides
        /// whether the toolbar comes loose, stays docked with a new clip, or only moves vertically.
        /// Undocked, an Idle toolbar dropped at a side edge is marked to dock.
        /// </summary>
        public void SetPosition(double left, double top, ScreenEdge edge = ScreenEdge.None, bool allowDockChange = true)
        {

            if (IsDocked)
            {
                // The current Top is saved as the dock position's Y before it changes.
                _originalDockPosition.Y = Top;
                double offset = left - Left;
                Top = top;
                bool isShouldContinueDocking = true;
                double clipMax = 0;

                Size wheelSize = GetWheelSize();
                double maxPullOutDist = wheelSize.Width / 2 - GetIdleBallSize().Width / 2;

                // On the left edge only a positive offset can release the toolbar, and on the
                // right edge only a negative one. With no edge, any direction can.
                if (edge == ScreenEdge.Left)
                {
                    isShouldContinueDocking = offset > 0;
                }
                else if (edge == ScreenEdge.Right)
                {
                    isShouldContinueDocking = offset < 0;
                }

                // A move of more than 30 in a releasing direction undocks. A move toward the edge
                // keeps the toolbar docked and clips it again.
                if (Math.Abs(offset) > 30 && isShouldContinueDocking != false)
                {
                    SetIsDocked(isDocked: false, saveState: allowDockChange);
                    ShouldBeDock = false;
                    Left = left;
                }
                else if (!isShouldContinueDocking)
                {
                    Left = left;
                    if (edge == ScreenEdge.Left)
                    {
                        // clipMax grows as the window moves past the edge. Monitor left 0, Left
                        // -120 and a pull-out of 50 give clipMax 70, and negative results are
                        // floored to 0.
                        clipMax = _monitorRect.Left - Left - maxPullOutDist;
                    }
                    else if (edge == ScreenEdge.Right)
                    {
                        clipMax = _monitorRect.Right - Left - maxPullOutDist - WheelLeftOffset;
                    }
                    if (clipMax < 0)
                    {
                        clipMax = 0;
                    }

                    clipRect = moveRight ? new Rect(0, 0, clipMax, 150) : new Rect(clipMax, 0,110, 150);

                    SetIsDocked(isDocked: true, saveState: allowDockChange);
                }
            }

            if (!IsDocked)
            {
                Left = left;
                Top = top;

                // An Idle toolbar at a side edge is only marked ShouldBeDock and shows the edge
                // glow; _flickTimer_Tick docks it when the flag is set.
                if (edge == ScreenEdge.Left || edge == ScreenEdge.Right)
                {
                    if (InteractionState == InteractionState.Idle)
                    {
                        ShouldBeDock = true;
                        wheelControl.centralPenDisplay.ShowGlow(edge);
                        return;
                    }
                }
                ShouldBeDock = false;
                wheelControl.centralPenDisplay.SetIdleballMovingShadowEffect();
            }
        }
        #endregion

        #region Remember Pos Functions
        /// <summary>
        /// Saves the wheel center as a fraction of the monitor rectangle, clamped to 0..1. A
        /// monitor at left 0 and 1920 wide with the wheel center at X 960 gives 0.5, and a center
        /// at -50 gives 0. Nothing is saved without a PositionStorage or with an empty rectangle.
        /// </summary>
        internal void WindowPositionChangedEventHandler(object sender, EventArgs e)
        {
            if (PositionStorage != null)
            {
                Point centerw = new Point();
                // Center Y is the middle of the wheel row, below the tray row.
                centerw.Y = this.Top + trayPanelRow.Height.Value + wheelRow.Height.Value / 2;
                if (_inRtoLMode)
                {
                    centerw.X = this.Left + this.Width - colMainToolbar.Width.Value / 2;
                }
                else
                {
                    centerw.X = this.Left + colMainToolbar.Width.Value / 2 + WheelLeftOffset;
                }

                if (_monitorRect.Width > 0 && _monitorRect.Height > 0)
                {
                    double posX = (centerw.X - _monitorRect.Left) / _monitorRect.Width;
                    posX = (posX < 0) ? 0 : posX;
                    posX = (posX > 1) ? 1 : posX;
                    double posY = (centerw.Y - _monitorRect.Top) / _monitorRect.Height;
                    posY = (posY < 0) ? 0 : posY;
                    posY = (posY > 1) ? 1 : posY;

                    PositionStorage.StorePosition(DisplayId, this.ToolbarType, new Point(posX, posY));
                }
            }
        }
        #endregion

        #region Pin Behavior
        /// <summary>
        /// Unpinning reports an interaction so idle timing starts again. The setting stores 1 when
        /// the new value has the Pin_Pressed flag, else 0, which is what ShowToolbar reads back.
        /// </summary>
        public void OnIsPinnedChanged(DependencyPropertyChangedEventArgs e)
        {
            if ((Pin.PinState)e.NewValue == Pin.PinState.Pin_None)
                _idleManagerInstance.Interaction(this);

            ToolbarSettingStorage.SetToolbarSetting(DisplayId, this.ToolbarType,
                "PinState", ((Pin.PinState)e.NewValue & Pin.PinState.Pin_Pressed) != 0 ? 1 : 0);

        }
        #endregion

        /// <summary>
        /// Any board contact counts as activity unless the toolbar is docked.
        /// </summary>
        private void consumer_MonitorContactEvent(Window w, int contactId, Point pt, Size size)
        {
            if (!IsDocked)
                _idleManagerInstance.Interaction(this);
        }

        /// <summary>
        /// Mouse presses are passed to the board consumer as contacts with the fixed id -5, so
        /// mouse and board input share one path.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_consumer != null)
            {
                _consumer.InsertMonitorDownEvent(this,
                                                -5,
                                                e.GetPosition(this), Size.Empty);
            }
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_consumer != null)
            {
                _consumer.InsertMonitorMoveEvent(this,
                                                -5,
                                                e.GetPosition(this), Size.Empty);
            }
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_consumer != null)
            {
                _consumer.InsertMonitorUpEvent(this,
                                                -5,
                                                e.GetPosition(this), Size.Empty);
            }
        }

        /// <summary>
        /// Uses the display's first board, or -1 when there is none.
        /// </summary>
        internal void AskAddinToShowPenToolRibbon()
        {
            var boards = _displayBoardInfoSource.GetBoardsForDisplay(DisplayId);
            var boardIndex = boards != null && boards.Count() > 0 ? boards.First() : -1;
            _helper.AskAddinToShowPenToolRibbon(boardIndex);
        }

        /// <summary>
        /// A display change recomputes the working area and the flick speed factor.
        /// </summary>
        internal void DisplaySettingsChanged()
        {
            UpdateBoardSize();
        }

        internal Rect GetDisplayRect()
        {
            return _monitorRect;
        }

        /// <summary>
        /// Rebuilds the same clip rectangles DockToolbar chooses and applies them at once.
        /// </summary>
        private void ResetClipRect()
        {
            clipRect = moveRight?new Rect(0, 0, GetIdleBallSize().Width - 10, 150):
                            new Rect(11, 0, 110, 150);
            clipIdleToolbar();
        }

        /// <summary>
        /// Reset ink toolbar's position to its original position when head over to left/right
        /// </summary>
        /// 
        public void ResetDockPosition()
        {
            // Clips again, returns to the spot saved when docking finished, then moves clear of
            // other docked toolbars.
            ResetClipRect();
            Top = _originalDockPosition.Y;
            Left = _originalDockPosition.X;
            AdjustDockingPos();
        }

        /// <summary>
        /// Shows the confirm dialog.
        /// </summary>
        public void ShowConfirmDialog()
        {
            // Opens the dialog only when no window titled CloseConfirmDialog exists and this
            // toolbar owns none. Otherwise the one-second show timer calls ShowToolbar again.
            if (NativeInterop.GetInstance().FindWindow(null, "CloseConfirmDialog").ToInt32() == 0 && 
                _toolbarCloseConfirmDialog == null)
            {
                double scaleX, scaleY;
                DPIUtils.GetCurrentDisplayDPIFactor(_displayId, out scaleX, out scaleY);
                _toolbarCloseConfirmDialog = new CloseConfirmDialog(_helper, _toolbarType, scaleX, scaleY);
                _toolbarCloseConfirmDialog.UpdateComponentSize(_displayUtils, _toolbarSize);
                // Shown off-screen first so ActualWidth and ActualHeight are measured before
                // placement.
                _toolbarCloseConfirmDialog.Left = -1000;
                _toolbarCloseConfirmDialog.Top = -1000;
                _toolbarCloseConfirmDialog.Show();
                // Close to the monitor's left edge the dialog goes just right of a wheel-width
                // margin. Otherwise it ends 50 left of the toolbar's left edge, capped at the
                // monitor's right.
                if (Left < _monitorRect.Left || (Left - _monitorRect.Left) < 200)
                {
                    // If toolbar's left position is smaller than the screen left, then use the screens' left position
                    // in order to make sure the close confirm dialog won't out of the range which can be seen.
                    _toolbarCloseConfirmDialog.Left = _monitorRect.Left + GetWheelSize().Width;
                }
                else
                { 
                    double actualRight = Math.Min(Left, _monitorRect.Right);
                    _toolbarCloseConfirmDialog.Left = actualRight - _toolbarCloseConfirmDialog.ActualWidth - 50;
                }
                // Top starts from the idle wheel's top: the window bottom minus the Idle-state
                // height. Below 20 it jumps to 50. When the dialog would not fit below, it moves
                // up by its height minus 100.
                double top =Top + this.ActualHeight - GetCurrentStateWindowSize(InteractionState.Idle).Height;
                if (top < 20)
                {
                    top = 50;
                }
                else if (_monitorRect.Bottom - top < _toolbarCloseConfirmDialog.ActualHeight)
                {
                    top -= _toolbarCloseConfirmDialog.ActualHeight - 100;
                }

                _toolbarCloseConfirmDialog.Top = top;

                _toolbarCloseConfirmDialog.ToolbarCloseConfirmed += ConfirmDialog_ToolbarCloseConfirmed;
                _toolbarCloseConfirmDialog.Focus();
                // While set, ShowToolbarCommon ignores show requests until the dialog answers.
                _showingDialog = true;
            }
            else
            { 
                _showTimer.Start();
            }
        }

        private void ConfirmDialog_ToolbarCloseConfirmed(object sender, ToolbarCloseRequestEventArgs args)
        {
 
            // The dialog is closed and released first so a later ShowConfirmDialog can create a
            // new one.
            _showingDialog = false;
            _toolbarCloseConfirmDialog.Close();
            _toolbarCloseConfirmDialog = null;

            if (sender is CloseConfirmDialog)
            {
                // Cancel brings the toolbar back Idle. It clears the saved state so the next
                // arrival also stays Idle, and returns a docked toolbar to its dock position.
                if (!args.IsConfirm)
                {
                    savedState = InteractionState.Idle;

                    if (InteractionState != InteractionState.Idle)
                    {
                        InteractionState = InteractionState.Idle;
                    }

                    if (IsDocked)
                    {
                        ResetDockPosition();
                    }
                    ShowToolbar();
                }
                else
                {
                    // Confirm on a Finger toolbar clears the tool and relaunches the application
                    // with -hidefinger. Other types ask the helper to shut the application down.
                    if (_toolbarType == ToolbarType.Finger)
                    {
                        // shut down the finger toolbar - this is different than currently, which
                        // merely hides the toolbar, thus allowing a restart
                        ChangeTool(this, "<no_tool />");
                        SMARTAppLauncher.StartSMARTInk("-hidefinger");
                    }
                    else
                    {
                        _helper.RequestShutdownSMARTInk();
                    }
                }
            }
        }

        /// <summary>
        /// One-shot retry: it stops itself and calls ShowToolbar, which still does nothing while a
        /// dialog is showing.
        /// </summary>
        void _showTimer_Tick(object sender, EventArgs e)
        { 
            _showTimer.Stop();
            ShowToolbar();
        }

        /// <summary>
        /// Closes the toolbar down. Within 10 of either side edge it docks, except in right-to-left
        /// mode; otherwise it only goes Idle.
        /// </summary>
        public void CheckIfNeedDockToolbar()
        {
            var dragLeftEdgeSpace = DragHelper.CheckLeftEdgeSpace();
            var dockRightEdgeSpace = DragHelper.GetDistanceToRightEdge();
            if (!_inRtoLMode)
            { 
                if (dragLeftEdgeSpace < 10 ||
                    dockRightEdgeSpace < 10)
                {
                    DockToolbar(false);
                    return;
                }
            }
            InteractionState = InteractionState.Idle;
        }
    }
}
