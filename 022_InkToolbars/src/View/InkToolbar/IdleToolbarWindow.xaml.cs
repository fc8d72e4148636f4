/*
 * Runs a small draggable toolbar window that holds a central pen display and a favorite-ball
 * panel. It fades in and out with paired arrival and departure animations, and it can dock to the
 * left or right edge of its display's working area. A docked window is clipped so nothing shows
 * past the screen edge, and docked windows on the same edge are shuffled so they don't overlap.
 * Mouse input goes to a consumer created on load, while the IDraggableWindow members DragStart,
 * DragContinue and DragEnd move the window. A flick timer drives those same three members with
 * decaying speed. The members share _displayRect, the scale factors and the docking flags, and a
 * dock request made during the arrival animation is held in _pendingDockLocation until that
 * animation completes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using InkToolbars.View.BoardAwareControls;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.Components;
using DraveZo;
using DraleRix;
using SMARTInkWindowTracker;
using RalsaTra;

namespace InkToolbars.View.InkToolbar
{
    /// <summary>
    /// Interaction logic for IdleToolbarWindow.xaml
    /// </summary>
    public partial class IdleToolbarWindow : Window, ISizingComponent, IDraggableWindow
    {
        /// <summary>
        /// Raised when the central display is clicked while no departure animation is running, just
        /// before the toolbar undocks.
        /// </summary>
        public event EventHandler IdleToolbarActivated;
        /// <summary>
        /// Raised from DragContinue after a docked toolbar is dragged far enough past its edge;
        /// HideToolbar has already been started by then.
        /// </summary>
        public event EventHandler IdleToolbarPushedOff;
        public event EventHandler FavoriteShortcutSelected;
        public event EventHandler DragCompleted;
        /// <summary>
        /// Raised on each docked toolbar whose Top a shuffle moved, and on the toolbar that ran the
        /// shuffle.
        /// </summary>
        public event EventHandler IdleToolbarShuffleCompleted;
        public event ToolbarToolSelectedWithXMLHandler ToolChanged;
        public event MonitorTouchEventHandler IdleToolbarContactDown;

        private string _displayId;
        private ToolbarType _toolbarType;
        private Color _physicalToolbarColor;
        private DisplayUtils _displayUtils;
        /// <summary>
        /// Until UpdateComponentSize first runs, this default is what PhysicalPenColor would use,
        /// but no display color is pushed while _displayUtils is null.
        /// </summary>
        private ToolbarSize _toolbarSize = ToolbarSize.Small;
        private SimpleDragBoardAwareConsumer _consumer;
        private IntPtr _hWnd;
        private IOverlayHelper _helper;
        private IDisplayBoardInfoSource _displayBoardInfoSource;
        private ToolbarController _toolbarController;
        private WindowEvaluationClass _currentToolset = WindowEvaluationClass.None;

        private IdleToolbarAnimation _arrivalAnimation;
        private IdleToolbarAnimation _departureAnimation;
        /// <summary>
        /// At most one of these two flags is true at a time, because StartAnimation clears and
        /// stops the running animation before it starts the other.
        /// </summary>
        private bool _arrivalAnimationInProgress = false;
        private bool _departureAnimationInProgress = false;
        /// <summary>
        /// Set by a click on the central display, so that the next DragEnd returns early without
        /// docking, clears the flag and raises no DragCompleted.
        /// </summary>
        private bool _clickEventHandled = false;
        /// <summary>
        /// True when SetCurrentToolset ran while the window was hidden; the stored toolset is
        /// applied when the arrival animation completes.
        /// </summary>
        private bool _isToolsetNeedSet = false;

        private InkToTextPanel _inkToTextPanel;

        /// <summary>
        /// Width of the central pen display, in its own units, that DockToolbar places beyond the
        /// screen edge. It is also the flick timer interval in milliseconds and the centimetre
        /// length used in UpdateDisplayRect.
        /// </summary>
        private const double DockOffset = 10;
        private const double DockAnimationDuration = 150;
        private const double ShowHideAnimationDuration = 125;
        /// <summary>
        /// Contact id handed to the consumer for all mouse input, so mouse drags follow the same
        /// path as touch contacts.
        /// </summary>
        private const int MouseContactId = -5;

        private bool _isDocked = false;
        private ScreenEdge _dockLocation = ScreenEdge.None;
        /// <summary>
        /// Edge requested by DockToolbar while the arrival animation was running; None when nothing
        /// is pending.
        /// </summary>
        private ScreenEdge _pendingDockLocation = ScreenEdge.None;
        public bool IsDocked { get { return _isDocked; } }
        private const double DragStartThreshold = 11;
        /// <summary>
        /// AdjustForDisplay reports an edge as near when the toolbar comes within this distance of
        /// it, even without crossing it.
        /// </summary>
        public const double EdgeDockDistance = 30;

        /// <summary>
        /// Working area of this window's display, refreshed by UpdateDisplayRect and again at every
        /// DragStart.
        /// </summary>
        private Rect _displayRect;
        /// <summary>
        /// Grab point in window coordinates recorded at DragStart; DragContinue moves the window by
        /// the pointer's distance from it.
        /// </summary>
        private Size offset;
        private Point ptDragStart;
        private bool _dragStarted = false;

        private bool _bIsDragging = false;

        /// <summary>
        /// Scale applied as the layout transform in UpdateDisplayRect; central display sizes and
        /// positions are multiplied by these to get window units.
        /// </summary>
        private double _scaleX = 1;
        private double _scaleY = 1;

        /// <summary>
        /// Flick deceleration in speed units per millisecond. For example, a speed of 1 falls to
        /// the 0.1 stop threshold after (1 − 0.1) / 0.0025 = 360 ms.
        /// </summary>
        private const double acceleration = 0.0025;
        private DispatcherTimer _flickTimer;
        private double _flickSpeed = 0;
        private Vector _flickDirection;
        /// <summary>
        /// Average per-board factor computed in UpdateDisplayRect; StartFlick multiplies the
        /// requested speed by it.
        /// </summary>
        private double _flickSpeedFactor = 1;
        private DateTime _lastTimeStep;

        public ToolbarType ToolbarType
        {
            get { return _toolbarType; }
            // Besides storing the type, the setter pushes it to the ball panel and recomputes
            // PhysicalPenColor, so favoriteBallPanel must already exist when it runs.
            set { 
                _toolbarType = value;
                favoriteBallPanel.ToolbarType = _toolbarType;
                PhysicalPenColor = ToolbarTypeHelper.GetLogicalColorForToolbarType(value);
            }
        }

        internal Color PhysicalPenColor
        {
            get { return _physicalToolbarColor; }
            // The color is always stored, but the converted display color reaches the central
            // display only once _displayUtils is set; UpdateComponentSize reapplies it for that
            // reason.
            set 
            {
                _physicalToolbarColor = value;
                if (_displayUtils != null)
                {
                    Color c = _displayUtils.GetDisplayColorForPhysicalColor(value, _toolbarSize);
                    centralPenDisplay.SetPhysicalPenColor(c);
                }
            }
        }

        public string DisplayId
        {
            get
            {
                return _displayId;
            }
        }

        public IdleToolbarWindow(ToolbarController toolbarController, IOverlayHelper helper, IDisplayBoardInfoSource displayBoardInfoSource, string displayId, ToolbarType type, ExtendedToolbarWindow toolbarWindow)
        {
            _toolbarController = toolbarController;
            _helper = helper;
            _displayBoardInfoSource = displayBoardInfoSource;
            _displayId = displayId;
            InitializeComponent();

            // Must follow InitializeComponent, because the ToolbarType setter touches
            // favoriteBallPanel and centralPenDisplay.
            ToolbarType = type;
            InitializeAnimations();
            InitializeFlick();

            centralPenDisplay.InteractionState = InteractionState.Hidden;
            centralPenDisplay.InteractionState = InteractionState.Idle;

            // Created last, with this window as its owner argument, so that UpdateComponentSize
            // and PanelHiding can forward to it.
            _inkToTextPanel = new InkToTextPanel(helper, displayId, toolbarWindow, this);
            favoriteBallPanel.SetHelper(helper);
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Work is done only on the first call or when the size changes; a later call with a
            // new DisplayUtils but the same size is ignored.
            if (_displayUtils == null || _toolbarSize != size)
            {
                _displayUtils = dispUtils;
                _toolbarSize = size;

                centralPenDisplay.UpdateComponentSize(dispUtils, size);
                // Reapplied after the central display has loaded this size's default stroke brush.
                PhysicalPenColor = _physicalToolbarColor;
                favoriteBallPanel.UpdateComponentSize(dispUtils, size);
                _inkToTextPanel.UpdateComponentSize(dispUtils, size);

                this.UpdateLayout();
            }
        }

        public void SetCurrentTool(InkTool tool, bool fromSoftware = false, bool fromInk = false)
        {
            // Because && binds tighter than ||, Finger toolbars always take this branch, and
            // Generic toolbars take it only with a non-pen-tray board attached. The first ball
            // becomes selection whenever the current tool is not the selection tool.
            if (_displayBoardInfoSource.HasAttachedNonPenTrayBoard(_displayId) && ToolbarType == InkToolbars.ToolbarType.Generic || ToolbarType == InkToolbars.ToolbarType.Finger)
            {
                favoriteBallPanel.FirstBallIsSelection = !(tool is SelectionTool);
            }

            // The displays are skipped only when a selection tool arrives while a pen tray board
            // is attached, and the call is not from software, the toolbar is not Finger and
            // AlwaysShowToolbars is off.
            if ((!(tool is SelectionTool) || !_displayBoardInfoSource.HasAttachedPenTrayBoard(DisplayId)) ||
                fromSoftware || ToolbarType == InkToolbars.ToolbarType.Finger || (_toolbarController != null && _toolbarController.AlwaysShowToolbars))
            {
                centralPenDisplay.SetCurrentTool(tool);

                // The ball panel opens its fold when the display has a touch recognition board or
                // a pen tray board attached.
                bool foldOpen = _displayBoardInfoSource.HasAttachedTouchRecognitionBoard(DisplayId) ||
                    _displayBoardInfoSource.HasAttachedPenTrayBoard(DisplayId);
                favoriteBallPanel.SetCurrentTool(foldOpen, tool);
            }
        }

        public void SetCurrentToolset(WindowEvaluationClass toolSet)
        {
            _currentToolset = toolSet;
            // While the window is hidden or collapsed, the toolset is only stored and flagged;
            // _arrivalAnimation_Completed applies it later.
            if (Visibility == System.Windows.Visibility.Hidden || Visibility == System.Windows.Visibility.Collapsed)
            {
                _isToolsetNeedSet = true;
            }
            else
            {
                centralPenDisplay.SetCurrentToolset(toolSet);
                favoriteBallPanel.SetCurrentToolset(toolSet);
                _isToolsetNeedSet = false;
            }
        }

        internal void ShowToolbar()
        {
            Logger.Log(LogLevel.Debug, "ITW", "ShowToolbar");
            // Opacity is zeroed before base.Show unless an arrival is already running; in that
            // case StartAnimation below returns without restarting it.
            if (!_arrivalAnimationInProgress)
            {
                Opacity = 0;
            }
            base.Show();
            StartAnimation(_arrivalAnimation);
            favoriteBallPanel.Show();
        }

        internal void ShowToolbar(Point ptCenter)
        {
            Logger.Log(LogLevel.Debug, "ITW", "ShowToolbar({0})", ptCenter.ToString());
            if (!_arrivalAnimationInProgress)
            {
                Opacity = 0;
            }
            base.Show();
            // Reads ActualWidth and ActualHeight after base.Show to center the window on ptCenter.
            // For example, a width of 120 at center X 500 gives Left 440.
            Left = ptCenter.X - this.ActualWidth / 2;
            Top = ptCenter.Y - this.ActualHeight / 2;
            StartAnimation(_arrivalAnimation);
            favoriteBallPanel.Show();
        }

        internal void RepositionToolbar(Point ptCenter)
        {
            Left = ptCenter.X - this.ActualWidth / 2;
            Top = ptCenter.Y - this.ActualHeight / 2;
        }

        private void Show()
        {
        }

        private void Hide()
        {
        }

        /// <summary>
        /// Takes the window's center in screen pixels and passes it through DPIUtils.DivideByDPI;
        /// the result anchors the ink-to-text panel.
        /// </summary>
        internal Point GetWheelCenterPoint()
        {
            return DPIUtils.DivideByDPI(PointToScreen(new Point(ActualWidth / 2, ActualHeight / 2)));
        }

        internal void HideToolbar()
        {
            Logger.Log(LogLevel.Debug, "ITW", "HideToolbar()");
            // The window stays shown until the departure animation completes, and
            // _departureAnimation_Completed then calls base.Hide.
            StartAnimation(_departureAnimation);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The consumer, and with it mouse dragging, exists only when a helper was supplied.
            if (_helper != null)
            {
                SimpleDragBoardAwareConsumer consumer = new SimpleDragBoardAwareConsumer(this, _helper.GetSBSDKConnector());
                consumer.MonitorContactDown += new DraveZo.MonitorTouchEventHandler(consumer_MonitorContactDown);
                _consumer = consumer;
            }

            _hWnd = new WindowInteropHelper(this).EnsureHandle();
            // Adds the Win32 WS_EX_TOOLWINDOW and WS_EX_NOACTIVATE extended styles to the existing
            // ones, so the window stays out of the taskbar and is not activated when clicked.
            NativeInterop.GetInstance().SetWindowLong(_hWnd, NativeInterop.GWL_EXSTYLE, NativeInterop.GetInstance().GetWindowLong(_hWnd, NativeInterop.GWL_EXSTYLE) | NativeInterop.WS_EX_TOOLWINDOW | NativeInterop.WS_EX_NOACTIVATE);
        }

        void consumer_MonitorContactDown(Window w, int contactId, Point pt, Size size)
        {
            if (IdleToolbarContactDown != null)
            {
                IdleToolbarContactDown(w, contactId, pt, size);
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                return _hWnd;
            }
        }
        
        private void centralPenDisplay_Click(object sender, EventArgs e)
        {
            // Clicks are ignored while the departure animation runs. Otherwise the click marks the
            // next DragEnd as consumed, raises activation and then removes any docking clip.
            if (!_departureAnimationInProgress)
            {
                _clickEventHandled = true;
                if (IdleToolbarActivated != null)
                {
                    IdleToolbarActivated(this, EventArgs.Empty);
                }

                UndockToolbar();
            }
        }

        private void centralPenDisplay_ContactDown(int contactId, Point pt, Size size)
        {
            // Any contact on the central display closes the ink-to-text panel.
            PanelHiding();
        }

        public void PanelHiding()
        {
            if (_inkToTextPanel != null)
            {
                _inkToTextPanel.PanelHiding();
            }
        }

        private void centralPenDisplay_ContactUp(int contactId, Point pt, Size size)
        {
        }

        private void InitializeAnimations()
        {
            // Both animations last ShowHideAnimationDuration; the boolean argument selects arrival
            // (true) or departure (false).
            _arrivalAnimation = new IdleToolbarAnimation(this, ShowHideAnimationDuration, true);
            _departureAnimation = new IdleToolbarAnimation(this, ShowHideAnimationDuration, false);

            _departureAnimation.Completed += new EventHandler(_departureAnimation_Completed);
            _arrivalAnimation.Completed += new EventHandler(_arrivalAnimation_Completed);
        }

        private void StartAnimation(IdleToolbarAnimation animation)
        {
            // Asking for the animation that is already running does nothing. The other one is
            // stopped and its flag cleared first, so its Completed handler finds the flag false
            // and does nothing; for example, HideToolbar during an arrival skips the pending dock
            // and the deferred toolset.
            if (_arrivalAnimationInProgress)
            {
                if (animation == _arrivalAnimation)
                {
                    return;
                }

                _arrivalAnimationInProgress = false;
                _arrivalAnimation.Stop();
            }

            if (_departureAnimationInProgress)
            {
                if (animation == _departureAnimation)
                {
                    return;
                }

                _departureAnimationInProgress = false;
                _departureAnimation.Stop();
            }

            if (animation == _arrivalAnimation)
            {
                Logger.Log(LogLevel.Debug, "ITW", "StartAnimation - arrival");
                Opacity = 1;
                // Resets any scale left in RenderTransform before the arrival animation begins.
                RenderTransform = new ScaleTransform(1, 1);
                animation.Begin();
                _arrivalAnimationInProgress = true;
            }
            else if (animation == _departureAnimation)
            {
                Logger.Log(LogLevel.Debug, "ITW", "StartAnimation - departure");
                Opacity = 0;
                animation.Begin();
                _departureAnimationInProgress = true;
            }
        }

        void _arrivalAnimation_Completed(object sender, EventArgs e)
        {
            Logger.Log(LogLevel.Debug, "ITW", "_arrivalAnimation_Completed");
            // The flag check ignores completion of an arrival that StartAnimation already stopped.
            if (_arrivalAnimationInProgress)
            {
                _arrivalAnimationInProgress = false;
                if (_pendingDockLocation != ScreenEdge.None)
                {
                    UpdateLayout();
                    // The dock is queued on the dispatcher after layout, so it runs once the
                    // arrival flag is already false and DockToolbar won't defer again.
                    // resetPosition true forces the move even if the window counts as docked.
                    Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            DockToolbar(_pendingDockLocation, null, true);
                        }));
                }

                if (_isToolsetNeedSet)
                {
                    centralPenDisplay.SetCurrentToolset(_currentToolset);
                    favoriteBallPanel.SetCurrentToolset(_currentToolset);
                    _isToolsetNeedSet = false;
                }
            }
        }

        void _departureAnimation_Completed(object sender, EventArgs e)
        {
            Logger.Log(LogLevel.Debug, "ITW", "_departureAnimation_Completed");
            // Only a departure that was not interrupted hides the window.
            if (_departureAnimationInProgress)
            {
                _departureAnimationInProgress = false;
                base.Hide();
            }
        }

        public void ShowFavoritePanel()
        {
            // Without a subscriber the call does nothing, not even undocking.
            if (FavoriteShortcutSelected != null)
            {
                UndockToolbar();
                FavoriteShortcutSelected(this, EventArgs.Empty);
            }
        }

        private void control_ToolChanged(ExtendedToolbarWindow sender, string toolChangeXml)
        {
            if (ToolChanged != null)
            {
                ToolChanged(sender, toolChangeXml);
            }
        }

        private void favoriteBallPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A docked toolbar is docked again after the panel resizes, so that its position and
            // clip match the new width.
            if (_isDocked)
            {
                UpdateLayout();
                Dispatcher.BeginInvoke(new Action<ScreenEdge, Vector?, bool>(DockToolbar), _dockLocation, null, true);
            }
            else
            {
                // An undocked toolbar keeps its center fixed. For example, a width change from 100
                // to 140 moves Left by −20. Sides whose Width or Height is NaN, as with an unset
                // WPF size, are left alone.
                double prevWidth = Width;
                double prevHeight = Height;

                UpdateLayout();

                if (!(double.IsNaN(prevWidth) || double.IsNaN(Width)))
                {
                    Left -= (Width - prevWidth) / 2;
                }

                if (!(double.IsNaN(prevHeight) || double.IsNaN(Height)))
                {
                    Top -= (Height - prevHeight) / 2;
                }
            }
        }

        private void favoriteBallPanel_InkToTextSelected(FrameworkElement attachElement)
        {
            _inkToTextPanel.InkToTextSelected(attachElement, GetWheelCenterPoint());
        }

        public ScreenEdge DockLocation
        {
            get
            {
                return _dockLocation;
            }
        }

        private void ShuffleDockedToolbarToFit()
        {
            // Uses the docked toolbars of this display on the same edge, sorted by Top. First it
            // pushes the ones above this toolbar upward, then the ones below it downward, and when
            // a display bound stops a push it restacks the list from that bound.
            if (IsDocked)
            {
                List<IdleToolbarWindow> orderedSet = new List<IdleToolbarWindow>(_toolbarController.GetIdleToolbarsForDisplay(DisplayId).Where(x => x.IsDocked && x._dockLocation == _dockLocation).OrderBy(y => y.Top));
                Rect displayRect = _displayRect;
                int idx = orderedSet.IndexOf(this);
                if (idx == -1)
                {
                    return;
                }

                bool shuffleNotComplete = false;
                double top = this.Top;
                // Walks upward, moving each toolbar that overlaps the running top to just above
                // it, with a floor at the display top. If a toolbar still overlaps after that
                // clamp, the pass is incomplete.
                for (int i = idx - 1; i >= 0; i--)
                {
                    IdleToolbarWindow otherToolbar = orderedSet[i];
                    if (otherToolbar.Top + otherToolbar.ActualHeight > top)
                    {
                        otherToolbar.Top = Math.Max(displayRect.Top, top - this.ActualHeight);
                        if (otherToolbar.Top + otherToolbar.ActualHeight > top)
                        {
                            shuffleNotComplete = true;
                        }
                        top = otherToolbar.Top;
                        if (otherToolbar.IdleToolbarShuffleCompleted != null)
                        {
                            otherToolbar.IdleToolbarShuffleCompleted(otherToolbar, EventArgs.Empty);
                        }
                    }
                }

                // Fallback: stacks toolbars downward from the display top for as long as each Top
                // (floored) is at or below the running top, and stops at the first gap. For
                // example, with a display top of 0, heights of 100, this toolbar at 50 and another
                // at 0, the other stays at 0 and this one moves to 100.
                if (shuffleNotComplete)
                {
                    top = displayRect.Top;
                    for (int i = 0; i < orderedSet.Count(); i++)
                    {
                        if (!(Math.Floor(top) >= Math.Floor(orderedSet[i].Top)))
                        {
                            break;
                        }
                        orderedSet[i].Top = top;
                        top += orderedSet[i].ActualHeight;
                        if (orderedSet[i].IdleToolbarShuffleCompleted != null)
                        {
                            orderedSet[i].IdleToolbarShuffleCompleted(orderedSet[i], EventArgs.Empty);
                        }
                    }
                }

                shuffleNotComplete = false;
                // Starts below this toolbar's current Top, which the fallback above may already
                // have changed.
                top = orderedSet[idx].Top + this.ActualHeight;
                // Walks downward, moving each overlapped toolbar just below the running bottom,
                // with a ceiling at the display bottom minus this toolbar's height; a clamped
                // toolbar that still overlaps marks the pass incomplete.
                for (int i = idx + 1; i < orderedSet.Count(); i++)
                {
                    if (top > orderedSet[i].Top)
                    {
                        orderedSet[i].Top = Math.Min(top, displayRect.Bottom - this.ActualHeight);
                        if (top > orderedSet[i].Top)
                        {
                            shuffleNotComplete = true;
                        }
                        top = orderedSet[i].Top + this.ActualHeight;
                        if (orderedSet[i].IdleToolbarShuffleCompleted != null)
                        {
                            orderedSet[i].IdleToolbarShuffleCompleted(orderedSet[i], EventArgs.Empty);
                        }
                    }
                }

                // Fallback: stacks toolbars upward from the display bottom, from the last toolbar
                // back to the first, and stops at the first one lying above the running position.
                if (shuffleNotComplete)
                {
                    top = displayRect.Bottom - this.ActualHeight;
                    for (int i = orderedSet.Count() - 1; i >= 0; i--)
                    {
                        if (!(Math.Floor(top) <= Math.Floor(orderedSet[i].Top)))
                        {
                            break;
                        }
                        orderedSet[i].Top = top;
                        top -= orderedSet[i].ActualHeight;
                        if (orderedSet[i].IdleToolbarShuffleCompleted != null)
                        {
                            orderedSet[i].IdleToolbarShuffleCompleted(orderedSet[i], EventArgs.Empty);
                        }
                    }
                }

                if (IdleToolbarShuffleCompleted != null)
                {
                    IdleToolbarShuffleCompleted(this, EventArgs.Empty);
                }
            }
        }

        public void DockToolbar(ScreenEdge edge, Vector? flickVector = null, bool resetPosition = false)
        {
            // During the arrival animation, only the requested edge is recorded;
            // _arrivalAnimation_Completed repeats the call.
            if (_arrivalAnimationInProgress)
            {
                _pendingDockLocation = edge;
                return;
            }

            _pendingDockLocation = ScreenEdge.None;

            // A toolbar that is already docked moves again only when resetPosition is set;
            // otherwise only the panel is shown.
            if (!_isDocked || resetPosition)
            {
                _isDocked = true;
                _dockLocation = edge;

                double dockEdge = (edge == ScreenEdge.Left) ? _displayRect.Left : _displayRect.Right;
                double dockOffset = 0;
                if (edge == ScreenEdge.Left)
                {
                    // For a left dock, the offset is the window X of the point DockOffset into the
                    // central display. Putting that point on the display edge leaves the display's
                    // first DockOffset units past the edge.
                    dockOffset = centralPenDisplay.TranslatePoint(new Point(DockOffset, 0), this).X;
                }
                else if (edge == ScreenEdge.Right)
                {
                    // For a right dock, the central display is taken as centered horizontally. For
                    // example, a width of 200, a central width of 100 and a scale of 1 give 50 +
                    // 10 = 60, so at right edge 1920 the window's Left becomes 1780.
                    dockOffset = ((this.ActualWidth - centralPenDisplay.ActualWidth * _scaleX) / 2) + DockOffset * _scaleX;
                }
                double toX = (edge == ScreenEdge.Left) ? (dockEdge - dockOffset) : (dockEdge + dockOffset - this.ActualWidth);
                double dx = toX - this.Left;
                double dy = 0;
                // With a flick, the vertical move follows the flick's slope: dx 50 with vector
                // (2,1) gives dy 25. A zero X component means no vertical move.
                if (dx != 0 && flickVector.HasValue)
                {
                    if (flickVector.Value.X != 0)
                    {
                        dy = dx * flickVector.Value.Y / flickVector.Value.X;
                    }
                }
                double toY = Top + dy;
                // The target is clamped so the whole window height stays inside the working area.
                if (toY < _displayRect.Top)
                {
                    toY = _displayRect.Top;
                }
                else if (toY + this.ActualHeight > _displayRect.Bottom)
                {
                    toY = _displayRect.Bottom - this.ActualHeight;
                }

                Rect clipRect;
                // The clip keeps only the part of the window inside the display, which hides
                // whatever lies past the docked edge.
                if (edge == ScreenEdge.Left)
                {
                    Point ptCenter = centralPenDisplay.TranslatePoint(new Point(DockOffset, 0), this);
                    clipRect = new Rect(ptCenter.X, 0, this.ActualWidth - ptCenter.X, this.ActualHeight);
                }
                else
                {
                    clipRect = new Rect(0, 0, this.ActualWidth - dockOffset, this.ActualHeight);
                }

                DoubleAnimation animLeft = new DoubleAnimation(Left, toX, TimeSpan.FromMilliseconds(DockAnimationDuration));
                // FillBehavior.Stop returns Left and Top to their base values after the animation,
                // so those base values are set to the targets below before the animation begins.
                animLeft.FillBehavior = FillBehavior.Stop;
                DoubleAnimation animTop = null;
                if (toY != Top)
                {
                    animTop = new DoubleAnimation(Top, toY, TimeSpan.FromMilliseconds(DockAnimationDuration));
                    animTop.FillBehavior = FillBehavior.Stop;
                }

                EventHandler completedHandler = null;
                // On completion the handler applies the clip, sets the final position again,
                // removes itself so later runs of the animation don't call it twice, shows the
                // panel and shuffles the docked toolbars.
                completedHandler = (sender, args) =>
                    {
                        SetClip(clipRect);
                        Left = toX;
                        Top = toY;
                        animLeft.Completed -= completedHandler;
                        favoriteBallPanel.Show();
                        ShuffleDockedToolbarToFit();
                    };
                animLeft.Completed += completedHandler;

                Left = toX;
                Top = toY;
                // The panel stays hidden during the slide and reappears in the completion handler.
                favoriteBallPanel.Hide();

                BeginAnimation(Window.LeftProperty, animLeft);
                if (animTop != null)
                {
                    BeginAnimation(Window.TopProperty, animTop);
                }
            }
            else
            {
                favoriteBallPanel.Show();
            }
        }

        public void UndockToolbar()
        {
            _isDocked = false;
            _dockLocation = ScreenEdge.None;
            // Removing the clip makes the whole window visible again.
            UnsetClip();
        }

        private void SetClip(Rect rect)
        {
            RectangleGeometry clip = new RectangleGeometry(rect);
            Clip = clip;
        }

        private void UnsetClip()
        {
            Clip = null;
        }

        internal void UpdateDisplayRect(double scaleX, double scaleY)
        {
            _scaleX = scaleX;
            _scaleY = scaleY;

            // Also refreshes the working area and recomputes the flick speed factor from the
            // boards attached to this display.
            g.LayoutTransform = new ScaleTransform(_scaleX, _scaleY);

            _displayRect = DisplayMapper.GetWorkingAreaForDisplay(DisplayId);

            double flickSpeedTotalFactor = 0;
            int boardCount = 0;
            foreach (int connectionId in _displayBoardInfoSource.GetBoardsForDisplay(DisplayId))
            {
                double widthCm = _helper.GetSBSDKConnector().GetBoardWidthCM(connectionId);
                // Gives the number of display units covering DockOffset (10) centimetres of board,
                // with a minimum of 50. For example, 1920 units over a 160 cm board give 120.
                double widthPerDockOffset = Math.Max(50, _displayRect.Width / widthCm * DockOffset);
                double factor = 1.0;
                // Boards narrower than 75 cm get 0.5. Otherwise the factor is 100/w above 120 and
                // 80/w up to 120, so the 120 example gives about 0.667.
                if (widthCm < 75)
                {
                    factor = 0.5;
                }
                else if (widthPerDockOffset > 120)
                {
                    factor = 100 / widthPerDockOffset;
                }
                else
                {
                    factor = 80 / widthPerDockOffset;
                }
                flickSpeedTotalFactor += factor;
                boardCount++;
            }

            // Averages over the boards; with no boards the factor is 1.
            _flickSpeedFactor = (boardCount > 0) ? flickSpeedTotalFactor / boardCount : 1.0;
        }


        #region IDraggableWindow Members

        public bool IsDragging 
        { 
            get
            {
                return _bIsDragging;
            }
            // Going from true to false clears the central display's touched state and shadow. The
            // mouse handlers below write the field directly and skip these resets.
            set
            {
                if(_bIsDragging && !value)
                {
                    centralPenDisplay.ResetTouchedProperty();
                    centralPenDisplay.ResetShadowEffect();
                }
                _bIsDragging = value;
            }
        }

        void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the event keeps child elements from getting it, and mouse capture delivers
            // the later moves and the release even outside the window. The consumer created in
            // Window_Loaded is required here.
            _bIsDragging = true;
            Point pt = e.GetPosition(this);
            _consumer.MouseDown(pt, MouseContactId);
            e.Handled = true;
            this.CaptureMouse();
        }

        void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_bIsDragging)
            {
                bool isDragStart;
                _consumer.MouseMove(e.GetPosition(this), out isDragStart, MouseContactId);
            }
            e.Handled = true;
        }

        void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_bIsDragging)
            {
                _consumer.MouseUp(e.GetPosition(this), MouseContactId);             
            }
            // Capture is released and dragging cleared even when no drag was in progress.
            this.ReleaseMouseCapture();
            _bIsDragging = false;
            e.Handled = true;
        }


        public double GetDragThresholdModifier()
        {
            // Returns a very small modifier while docked and 1.0 otherwise; how it scales the drag
            // threshold is up to the caller.
            if (IsDocked )
            {
                return 0.001;
            }
            else
            {
                return 1.0;
            }
        }


        public void DragStart(IContactHandler src, Point ptWindow)
        {
            // The working area is refreshed at every drag start so the clamps follow display
            // changes.
            _displayRect = DisplayMapper.GetWorkingAreaForDisplay(DisplayId);
            offset = new Size(ptWindow.X, ptWindow.Y);
            ptDragStart = ptWindow;
            centralPenDisplay.SetIdleballMovingShadowEffect();
            // Cleared so that the first DragContinue hides the ball panel and DragEnd can tell a
            // drag from a tap.
            _dragStarted = false;
        }

        public bool DragContinue(IContactHandler ich, Point ptWindow)
        {
            return DragContinue(ich, ptWindow, true);
        }

        private bool DragContinue(IContactHandler ich, Point ptWindow, bool limitToDisplay)
        {
            ScreenEdge nearEdge = ScreenEdge.None;

            if (!_dragStarted)
            {
                favoriteBallPanel.Hide();
                _dragStarted = true;
            }

            // New window position: the current position moved by the pointer's distance from the
            // grab point.
            Point ptTopLeft = new Point(Left + ptWindow.X - offset.Width, Top + ptWindow.Y - offset.Height);

            if (IsDocked)
            {
                // This local offset, the central display's origin in layout units, hides the
                // grab-offset field inside this block.
                Point offset = centralPenDisplay.TranslatePoint(new Point(0, 0), g);
                // A left-docked toolbar undocks once the point DockOffset into the central display
                // moves inside the working area; a right-docked toolbar undocks once the central
                // display's right side does.
                if ((_dockLocation & ScreenEdge.Left) != 0 && ptTopLeft.X + (offset.X + DockOffset) * _scaleX > _displayRect.Left)
                {
                    UndockToolbar();
                }
                else if ((_dockLocation & ScreenEdge.Right) != 0 && ptTopLeft.X + (offset.X + centralPenDisplay.ActualWidth) * _scaleX < _displayRect.Right)
                {
                    UndockToolbar();
                }
                
                double toCenterX = ptTopLeft.X + (offset.X + centralPenDisplay.ActualWidth * 0.65) * _scaleX;
                // Only a toolbar that is still docked can be pushed off. This happens when the
                // point at 65% of the central display's width passes beyond the docked edge, and
                // only if a subscriber exists, the window is visible and no confirm dialog is
                // showing.
                if  ((((_dockLocation & ScreenEdge.Left) != 0 && toCenterX < _displayRect.Left) ||
                    ((_dockLocation & ScreenEdge.Right) != 0 && toCenterX > _displayRect.Right)) &&
                    (IdleToolbarPushedOff != null && IsVisible && _toolbarController.IsConfirmDialogShowing == false))
                {
                    HideToolbar();
                    IdleToolbarPushedOff(this, EventArgs.Empty);
                    return false;
                }
            }
            else if (limitToDisplay)
            {
                // Only undocked drags are clamped to the working area; docked toolbars move
                // without limits and get no edge effect.
                ptTopLeft = AdjustForAvoidanceAndDisplay(ptTopLeft, out nearEdge);
            }

            SetWindowPosition(ptTopLeft, nearEdge, true);
            return true;
        }

        public void DragEnd(IContactHandler ich, Point ptWindow)
        {
            DragEnd(ich, ptWindow, null);
        }


        public void DragEnd(IContactHandler ich, Point ptWindow, Vector? flickVector)
        {
            // A drag that ends a click does nothing further and raises no DragCompleted.
            if (_clickEventHandled)
            {
                _clickEventHandled = false;
                return;
            }

            centralPenDisplay.ResetShadowEffect();

            if (IsDocked)
            {
                // Dragging a docked toolbar without undocking it snaps it back to its edge.
                DockToolbar(_dockLocation, null, true);
                favoriteBallPanel.Show();
            }
            else if (_dragStarted)
            {
                // A real drag docks the toolbar if it ended near the left or right edge, passing
                // the flick vector on for the slide.
                CheckForDock(flickVector);
            }
            else
            {
                // A tap without movement only brings the panel back.
                favoriteBallPanel.Show();
            }

            if (DragCompleted != null)
            {
                DragCompleted(this, EventArgs.Empty);
            }
        }
        #endregion

        private void InitializeFlick()
        {
            _flickTimer = new DispatcherTimer();
            // Ticks every DockOffset milliseconds, which is 10 ms.
            _flickTimer.Interval = TimeSpan.FromMilliseconds(DockOffset);
            _flickTimer.Tick += new EventHandler(_flickTimer_Tick);
        }

        public void StartFlick(double speed, Vector direction)
        {
            // A flick that is already running is not restarted.
            if (!_flickTimer.IsEnabled)
            {
                _flickSpeed = speed * _flickSpeedFactor;
                _flickDirection = direction;
                _lastTimeStep = DateTime.Now;

                centralPenDisplay.StartFlick();
                _flickTimer.Start();
                favoriteBallPanel.Hide();
                // A zero grab offset makes the points passed to DragContinue from the timer act as
                // displacements of the window's current position.
                DragStart(centralPenDisplay, new Point(0, 0));
            }
        }

        public void CancelFlick()
        {
            if (_flickTimer.IsEnabled)
            {
                _flickTimer.Stop();
                centralPenDisplay.EndFlick();
            }
        }

        public Point GetNextPoint(Rect rcObjectBounds, Rect rcWindowBounds, out bool shouldContinue)
        {
            DateTime now = DateTime.Now;
            // Elapsed time since the previous step. Speed falls linearly by acceleration × t, and
            // the flick continues only while it stays above 0.1.
            double t = (now - _lastTimeStep).TotalMilliseconds;
            _lastTimeStep = now;

            _flickSpeed -= acceleration * t;
            if (_flickSpeed < 0) 
            {
                _flickSpeed = 0;
            }
            shouldContinue = (_flickSpeed > 0.1);

            Point p1 = rcObjectBounds.TopLeft;

            // Moves by speed × t along the direction. For example, a speed of 2 over t 10 first
            // drops to 1.975, then moves 19.75 units times the direction.
            Point p2 = new Point(p1.X + _flickDirection.X * _flickSpeed * t,
                p1.Y + _flickDirection.Y * _flickSpeed * t);

            Rect newPos = new Rect(p2, new Size(rcObjectBounds.Width, rcObjectBounds.Height));
           
            // Hitting the top or bottom reflects the vertical direction and clamps the point.
            // Hitting the left or right clamps the point and ends the flick, so DragEnd can dock
            // at that side.
            if (!rcWindowBounds.Contains(newPos))
            {
                if (newPos.Top < rcWindowBounds.Top)
                {
                    _flickDirection.Y *= -1;
                    p2 = new Point(p2.X, rcWindowBounds.Top);
                }
                if (newPos.Left < rcWindowBounds.Left)
                {
                    shouldContinue = false;
                    p2 = new Point(rcWindowBounds.Left, p2.Y);
                }
                if (newPos.Bottom > rcWindowBounds.Bottom)
                {
                    _flickDirection.Y *= -1;
                    p2 = new Point(p2.X, rcWindowBounds.Bottom - rcObjectBounds.Height);
                }
                if (newPos.Right > rcWindowBounds.Right)
                {
                    shouldContinue = false;
                    p2 = new Point(rcWindowBounds.Right - rcObjectBounds.Width, p2.Y);
                }
            }
            return p2;
        }

        private void _flickTimer_Tick(object sender, EventArgs e)
        {
            Rect displayRect = _displayRect;

            // With no working area set, the flick stops at once.
            if (displayRect.IsEmpty)
            {
                _flickTimer.Stop();
                return;
            }

            Point offset = centralPenDisplay.TranslatePoint(new Point(0, 0), g);
            // Bounds of the central display in screen coordinates, which is the area the flick
            // keeps inside the working area.
            Rect rectTarget = new Rect(
                new Point(Left + offset.X * _scaleX, Top + offset.Y * _scaleY),
                new Size(centralPenDisplay.ActualWidth * _scaleX, centralPenDisplay.ActualHeight * _scaleY));

            bool bCont = false;
            Point newPt = GetNextPoint(rectTarget, displayRect, out bCont);
            // Converts the new screen point for the central display back into a displacement of
            // the window's origin.
            Point newPtOffset = new Point(newPt.X - offset.X * _scaleX - Left, newPt.Y - offset.Y * _scaleY - Top);
            if (!bCont)
            {
                // On the last step the drag is continued with clamping, then ended with the
                // possibly reflected direction, so DockToolbar slides along that slope.
                _flickTimer.Stop();
                DragContinue(centralPenDisplay, newPtOffset, true);
                DragEnd(centralPenDisplay, newPtOffset, _flickDirection);
                centralPenDisplay.EndFlick();
            }
            else
            {
                DragContinue(centralPenDisplay, newPtOffset, false);
            }
        }
        #region IDraggableWindow Members

        public Window Window
        {
            get { return this; }
        }

        public void SetWindowPosition(Point pt, ScreenEdge edge, bool setEffect)
        {
            // Non-finite coordinates are logged and skipped, leaving the window where it is.
            if (Double.IsInfinity(pt.X) || Double.IsNaN(pt.X) || Double.IsInfinity(pt.Y) || Double.IsNaN(pt.Y))
            {
                Logger.Log(LogLevel.Warn, "IdleToolbarWindowDragHelper:SetWindowPosition", "Target Window Position [{0}], ignoring", pt.ToString());
                Logger.LogException("IdleToolbarWindowDragHelper:SetWindowPosition", new ArgumentException());
                return;
            }

            // While undocked, the shadow shows which edge is near, with left taking precedence
            // over right; when docked, the shadow is reset. Without setEffect the shadow is left
            // unchanged.
            if (setEffect && !_isDocked)
            {
                if ((edge & ScreenEdge.Left) > 0)
                {
                    centralPenDisplay.SetLeftEdgeShadowEffect();
                }
                else if ((edge & ScreenEdge.Right) > 0)
                {
                    centralPenDisplay.SetRightEdgeShadowEffect();
                }
                else
                {
                    centralPenDisplay.SetIdleballMovingShadowEffect();
                }
            }
            else if (setEffect && _isDocked)
            {
                centralPenDisplay.ResetShadowEffect();
            }

            Left = pt.X;
            Top = pt.Y;
        }

        private bool CheckForDock(Vector? flickVector)
        {
            ScreenEdge nearEdge = ScreenEdge.None;
            Point ptTarget = new Point(Left, Top);
            if (!IsDocked)
            {
                // Only the near-edge flags of the adjustment are used here. Left wins over right,
                // and top or bottom alone never docks.
                ptTarget = AdjustForDisplay(ptTarget, out nearEdge);
                if ((nearEdge & ScreenEdge.Left) > 0)
                {
                    DockToolbar(ScreenEdge.Left, flickVector);
                    return true;
                }
                else if ((nearEdge & ScreenEdge.Right) > 0)
                {
                    DockToolbar(ScreenEdge.Right, flickVector);
                    return true;
                }
            }

            // Reached when no dock happened, or when the toolbar was already docked; the return
            // value then reports whether it is docked.
            favoriteBallPanel.Show();
            return IsDocked;
        }

        private Point AdjustForDisplay(Point ptTopLeft, out ScreenEdge nearEdge)
        {
            Point offset = centralPenDisplay.TranslatePoint(new Point(0, 0), g);

            // Horizontal checks use the central display's screen span, while vertical checks use
            // the whole window height.
            double x = ptTopLeft.X + offset.X * _scaleX;
            double y = ptTopLeft.Y;
            
            double cx = centralPenDisplay.ActualWidth * _scaleX;
            double cy = this.ActualHeight;
            double right = x + cx;
            double bottom = y + cy;

            nearEdge = ScreenEdge.None;
            
            // Crossing an edge clamps and flags it, and coming within EdgeDockDistance only flags
            // it. The right edge is tested only when the left one isn't near. For example, with a
            // display left of 0, offset.X 40 and ptTopLeft.X −50, x becomes 0, Left is flagged and
            // −40 is returned.
            if (x < _displayRect.Left)
            {
                x = _displayRect.Left;
                nearEdge |= ScreenEdge.Left;
            }
            else if (x < _displayRect.Left + EdgeDockDistance)
            {
                nearEdge |= ScreenEdge.Left;
            }
            else if (right > _displayRect.Right)
            {
                x = _displayRect.Right - cx;
                nearEdge |= ScreenEdge.Right;
            }
            else if (right + EdgeDockDistance > _displayRect.Right)
            {
                nearEdge |= ScreenEdge.Right;
            }

            if (y < _displayRect.Top)
            {
                y = _displayRect.Top;
                nearEdge |= ScreenEdge.Top;
            }
            else if (y < _displayRect.Top + EdgeDockDistance)
            {
                nearEdge |= ScreenEdge.Top;
            }
            else if (bottom > _displayRect.Bottom)
            {
                y = _displayRect.Bottom - cy;
                nearEdge |= ScreenEdge.Bottom;
            }
            else if (bottom + EdgeDockDistance > _displayRect.Bottom)
            {
                nearEdge |= ScreenEdge.Bottom;
            }

            // Converts the clamped central display position back to the window's Left.
            return new Point(x - offset.X * _scaleX, y);
        }

        private Point AdjustForAvoidanceAndDisplay(Point ptTopLeft, out ScreenEdge nearEdge)
        {
            // Applies the same display clamp as AdjustForDisplay, with no further adjustment.
            return AdjustForDisplay(ptTopLeft, out nearEdge);
        }

        #endregion
    }
}
