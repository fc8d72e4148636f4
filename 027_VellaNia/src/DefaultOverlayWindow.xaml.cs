using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using VellaNia.Events;
using DraveZo;
using System.ComponentModel;
using MixpanelUsage;
using DraveZo.SBSDK;
using DraveZo.Tracker;
using SMARTInkSDK;
using SMARTInkWindowTracker;
using VelleVioWindowTracker;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for DefaultOverlayWindow.xaml
    /// </summary>
    public partial class DefaultOverlayWindow : DPIAwareWindow
    {
        public bool TemporarilyHide
        {
            get { return m_temporarilyHide; }
            set
            {
                m_temporarilyHide = value; 
                UpdateShouldShowFlag();
            }
        }

        private IntPtr m_hWndDefaultOverlay = IntPtr.Zero;

        public event VisibleInkStateChangeHandler VisibleInkStateChanged;
        public event GestureHandler Gesture;

        public SBSDKConsumer EventConsumer
        {
            get { return _sbsdkConsumer; }
        }

        public bool ResizeParentToFitInk
        {
            get
            {
                return MarkerInkLayer.AllowAcetateToResizeParent;
            }
            set
            {
                MarkerInkLayer.AllowAcetateToResizeParent = value;
            }
        }
        public event ParentWindowResizeNeededHandler ParentWindowResizeNeeded;

        public event GroupCompleteIdHandler Group;
        public event StrokeHandler Stroke;

        public event TurnOffInkRequestHandler TurnOffInkRequested;
        public event EventHandler WindowCaptureTriggered;

        public event SpotlightMagnifierTriggeredHandler SpotlightMagnifierTriggered;

        public bool EnableFlicks { set { MarkerInkLayer.EnableFlicks = value; } }
        public bool DisableMouse { set { MarkerInkLayer.DisableMouse = value; } }

        public string OverlayAppName
        {
            get { return MarkerInkLayer.OverlayAppName; }
            set { MarkerInkLayer.OverlayAppName = value; }
        }

        public void SetMouseInteractionStateForTool(InkTool tool)
        {
            if (tool != null && tool.IsCreationTool())
            {
                MouseInteractionST = MouseInteractionState.Visible;
            }
            else
            {
                MouseInteractionST = MouseInteractionState.Captured;
            }
        }

        public MouseInteractionState MouseInteractionST
        {
            get { return _mouseInteractionState; }
            set
            {
                _mouseInteractionState = value;
                MarkerInkLayer.Background = (value == MouseInteractionState.Captured ? clickThroughBrush : visibleToMouseBrush);
            }
        }

        public IToolSource ToolSource 
        {
            set { MarkerInkLayer.ToolSource = value; }
        }

        public ISBSDKToolChanger ToolChanger
        {
            set { MarkerInkLayer.ToolChanger = value; }
        }

        public IBoardDataSource BoardDataSource
        {
            set { MarkerInkLayer.BoardDataSource = value; }
        }

        public bool ShouldShow
        {
            get { return m_bShouldShow; }
        }

        protected bool m_temporarilyHide;
        private GenericConsumer _sbsdkConsumer;
        private SolidColorBrush clickThroughBrush;
        private SolidColorBrush visibleToMouseBrush;
        private DisplayUtils _displayUtils;
        private ToolbarSize _showSize;
        private TurnoffInkDialog _turnoffDialog;
        private TurnoffConfirmDialog _turnoffConfirmDialog;
        private bool _bTurnOffWindowShown;
        private Brush _blackBackgroundBrush;
        private bool _isFromPPT;
        private bool _bCaptured;
        private bool _bSentAcetateClosedEvent;
        private bool _isBrowserOverlay;
        private bool _isModernApp;
        private bool _parentMaximized;
        private EventHandler _animationFinishedEventHandler;
        private bool m_bTransparentNB;
        private bool m_bDisabledByProcess;

        private MouseInteractionState _mouseInteractionState = MouseInteractionState.Captured;
        private bool m_bShouldShow = true;
        private DateTime _createTime = DateTime.MinValue;
        private double _menuX = 20;
        private double _menuY = 20;
        private double _topOffset = 5;
        private double _turnOffDialogLeft = 10;
        private double _turnOffDialogtop = 10;
        protected Point m_scrollbarPos = new Point(0, 0);
        private Dictionary<int, RedirectionState> _redirectionState = new Dictionary<int, RedirectionState>();
        private OverlayMode m_overlayMode = OverlayMode.Show;

        private static DispatcherTimer usageTrackingTimer = null;
        private static int m_iTotalOverlayCounter = 1;
        private static int m_iCurrentOverlayCounter = 1;
        private static int m_iOverlayMax = 0;

        #region CONSTRUCTOR
        public DefaultOverlayWindow(
            IToolSource toolSource = null,
            ISBSDKToolChanger toolChanger = null, 
            IBoardDataSource boardDataSource = null, 
            bool isBrowserOverlay = false, 
            bool isModernApp = false,
            bool isFromPPT = false)
        {
            // Alpha 0 keeps the ink layer click-through, so input passes to the application
            // underneath. Alpha 1 looks the same on screen but makes the layer hit-testable, so it
            // receives mouse input. The two brushes must stay different for MouseInteractionST to
            // have any effect.
            clickThroughBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            visibleToMouseBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
            // Frozen brushes are read-only, so they can be shared across renders without change
            // notification.
            clickThroughBrush.Freeze();
            visibleToMouseBrush.Freeze();

            _blackBackgroundBrush = new SolidColorBrush(Color.FromArgb(200, 0, 0, 0));

            if (_blackBackgroundBrush.CanFreeze)
            {
                _blackBackgroundBrush.Freeze();
            }
            
            InitializeComponent();

            var localizationUtil = LocalizationUtils.GetInstance();
            FontFamily fontFamily = localizationUtil.GetProperFontFamily();
            if(fontFamily != null)
            {
                FontFamily = fontFamily;
            }
            
            g.FlowDirection = localizationUtil.CheckLangRtoL() ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;

            MarkerInkLayer.ToolSource = toolSource;

            MarkerInkLayer.VisibleInkStateChanged += OnMarkerInkLayerVisibleInkStateChanged;
            MarkerInkLayer.OverlayWindowResizeNeeded += OnMarkerInkLayerOverlayWindowResizeNeeded;
            MarkerInkLayer.Group += OnMarkerInkLayerGroup;
            MarkerInkLayer.ToolChanger = toolChanger;
            MarkerInkLayer.SingleTouchGesture += OnMarkerInkLayerGesture;
            MarkerInkLayer.Stroke += OnMarkerInkLayerStroke;
            if (!isFromPPT)
            {
                MarkerInkLayer.SpotlightMagnifierTriggered += OnMarkerInkLayerSpotlightMagnifierTriggered;
            }

            overlayMenu.WindowCaptureTriggered += OnWindowCaptureTriggered;
            overlayMenu.DisableInk += disableInk;
            overlayMenu.ClearInk += clearInk;

            BoardDataSource = boardDataSource;

            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(WindowHeightProperty, typeof(DefaultOverlayWindow));

            if (null != dpd) 
                dpd.AddValueChanged(this, ResizeHeightEventHandler);

            // Only one usage timer exists for all overlay windows, because the field is static. It
            // is created only in a 32-bit process (IntPtr.Size is 4). Its tick interval is one
            // hour.
            if ((null == usageTrackingTimer) && (IntPtr.Size < 8))
            {
                usageTrackingTimer = new DispatcherTimer();
                usageTrackingTimer.Tick += OnUsageTrackingTimerEvent;
                usageTrackingTimer.Interval = new System.TimeSpan(0,1,0,0);
                usageTrackingTimer.Start();
            }

            // These static counters are shared by every overlay window in the process. They start
            // at 1, so the first window created makes the total 2.
            m_iTotalOverlayCounter++;
            m_iCurrentOverlayCounter++;

            // Going through the property setter recomputes m_bShouldShow from all four flags, not
            // just this one.
            TemporarilyHide = false;

            // Contact callbacks are wired here. Each callback returns true when downstream
            // consumers should ignore the event.
            _sbsdkConsumer = new GenericConsumer(MarkerInkLayer.Consumer, OnContactDown, OnContactMove, OnContactUp);

            _displayUtils = new DisplayUtils();
            _displayUtils.Init("VellaNia", "AcetateLayer", _showSize);

            _isBrowserOverlay = isBrowserOverlay;
            _isModernApp = isModernApp;

            SizeChanged += DefaultOverlayWindow_SizeChanged;

            _isFromPPT = isFromPPT;
        }
        #endregion

        public void SetTouchMonitor(ITouchMonitor helper)
        {
            MarkerInkLayer.SetTouchMonitor(helper);
        }

        private void OnMarkerInkLayerSpotlightMagnifierTriggered(object sender, SpotlightMagnifierTriggeredEventArgs e)
        {
            if (SpotlightMagnifierTriggered != null)
            {
                SpotlightMagnifierTriggered(sender, e);
            }
        }

        private void OnWindowCaptureTriggered(object sender, EventArgs e)
        {
            _bCaptured = true;
            if (WindowCaptureTriggered != null)
            {
                WindowCaptureTriggered(this, EventArgs.Empty);
            }
        }

        public void CaptureStarting()
        {
            overlayMenu.CaptureStarting();
        }

        public void CaptureEnded()
        {
            overlayMenu.CaptureEnded();
        }

        /// <summary>
        /// AddToCanvas is async void, so the caller never waits for the usage event, and an
        /// exception from it is not returned to the caller. Adding an element that is already
        /// present does nothing, so the create time is not reset.
        /// </summary>
        public async void AddToCanvas(UIElement elementToAdd)
        {
            if (!OverlayFrame.Children.Contains(elementToAdd))
            {
                OverlayFrame.Children.Add(elementToAdd);

                if (elementToAdd is OverlayMenu)
                {
                    (elementToAdd as OverlayMenu).Show();
                }

                // This start time is used later to compute the overlay lifetime, in seconds, sent
                // when the overlay closes.
                _createTime = DateTime.Now;
                if (MixpanelUtils.IsUsageTrackingEnabled())
                {
                    await MixpanelUtils.GetInstance().SendAcetateCreateEvent();
                }
            }
        }

        /// <summary>
        /// The closed event is sent only when the removed element is the overlay menu and it was
        /// visible. Setting _bSentAcetateClosedEvent stops OverlayWindow_Closed from sending a
        /// second one.
        /// </summary>
        public async void RemoveFromCanvas(UIElement elementToRemove)
        {
            if (OverlayFrame.Children.Contains(elementToRemove))
            {
                if (elementToRemove is OverlayMenu)
                {
                    OverlayMenu menu = elementToRemove as OverlayMenu;
                    if (menu.IsVisible)
                    {
                        menu.Dismiss();
                        OverlayFrame.Children.Remove(elementToRemove);

                        TimeSpan interval = DateTime.Now - _createTime;

                        if (MixpanelUtils.IsUsageTrackingEnabled())
                        {
                            await MixpanelUtils.GetInstance().SendAcetateClosedEvent((int)interval.TotalSeconds, _bCaptured);
                        }
                        _bCaptured = false;
                        _bSentAcetateClosedEvent = true;
                        return;
                    }
                }

                OverlayFrame.Children.Remove(elementToRemove);
            }
        }

        private void DefaultOverlayWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The menu is shown only if it fits inside the window when measured from its right and
            // top offsets, and only while the turn-off dialog is not visible. For example, a menu
            // 200 wide with Right 130 needs ActualWidth of at least 330.
            if (MarkerInkLayer.HasVisibleInk
                && overlayMenu.ActualWidth + Canvas.GetRight(overlayMenu) <= ActualWidth
                && overlayMenu.ActualHeight + Canvas.GetTop(overlayMenu) <= ActualHeight
                && (_turnoffDialog == null || !_turnoffDialog.IsVisible))
            {
                AddAcetateIndicator();
            }
            else
            {
                RemoveAcetateIndictor();
            }
        }

        public void SetScaleForGestures(double boardWidthCM, Rect displayRect)
        {
            MarkerInkLayer.SetScaleForGestures(boardWidthCM, displayRect);
        }

        public void SetToolbarSize(ToolbarSize size)
        {
            _showSize = size;
            overlayMenu.UpdateComponentSize(_displayUtils, _showSize);
            // The menu position comes from three sources in order: a resource for the current
            // toolbar size, then a fallback in the catch block, then a stored setting that
            // overrides both. The setting value is unboxed as int, so a stored value of any other
            // type throws here.
            if (_isBrowserOverlay)
            {
                try
                {
                    _menuX = (double)_displayUtils.GetResource(_showSize, "BrowserOverlayMenuX");
                    _menuY = (double)_displayUtils.GetResource(_showSize, "BrowserOverlayMenuY");
                }
                catch (Exception)
                {
                    _menuX = _menuY = 20;
                }

                object setting = Settings.GetSettingValue(null, "BrowserOverlayMenuX");
                if (setting != null)
                {
                    _menuX = (int)setting;
                }
                setting = Settings.GetSettingValue(null, "BrowserOverlayMenuY");
                if (setting != null)
                {
                    _menuY = (int)setting;
                }
            }
            else
            {
                try
                {
                    _menuX = (double)_displayUtils.GetResource(_showSize, "OverlayMenuX");
                    _menuY = (double)_displayUtils.GetResource(_showSize, "OverlayMenuY");
                }
                catch (Exception)
                {
                    _menuX = 130;
                    _menuY = 0;
                }

                object setting = Settings.GetSettingValue(null, "OverlayMenuX");
                if (setting != null)
                {
                    _menuX = (int)setting;
                }
                setting = Settings.GetSettingValue(null, "OverlayMenuY");
                if (setting != null)
                {
                    _menuY = (int)setting;
                }

                // These offsets are applied after the setting, so they add to any value the user
                // configured.
                if (_isModernApp)
                {
                    _menuX += 60;
                }

                if (MarkerInkLayer.OverlayAppName == "WINWORD" ||
                    MarkerInkLayer.OverlayAppName == "EXCEL" ||
                    MarkerInkLayer.OverlayAppName == "POWERPNT")
                {
                    _menuX += 20;
                }
            }

            Canvas.SetRight(overlayMenu, _menuX);
            // A maximized parent moves the menu down by _topOffset (5). SetWindowPosition applies
            // the same rule, so the two places must stay in step.
            if (_parentMaximized)
            {
                Canvas.SetTop(overlayMenu, _menuY + _topOffset);
            }
            else
            {
                Canvas.SetTop(overlayMenu, _menuY);
            }
        }

        /// <summary>
        /// The dialog is created only once. While it exists, later calls do nothing until
        /// turnoffDialog_TurnOffWindowNotified clears the field.
        /// </summary>
        private void disableInk(object sender, RoutedEventArgs e)
        {
            if (_turnoffDialog == null)
            {
                _turnoffDialog = new TurnoffInkDialog();
                _turnoffDialog.TurnOffWindowNotified += turnoffDialog_TurnOffWindowNotified;
                OverlayFrame.Children.Add(_turnoffDialog);
                _turnoffDialog.UpdateComponentSize(_displayUtils, _showSize);
                // While this flag is set, contacts that hit no handler are still reported as
                // handled, so they do not reach the application underneath.
                _bTurnOffWindowShown = true;

                bool atMinimium = false;
                // UpdateLayout forces a measure pass, so ActualWidth is valid before it is
                // compared with the window width.
                _turnoffDialog.UpdateLayout();
                // If the dialog is wider than the window, the window is widened to the dialog
                // width plus 20. The right margin of the dark backdrop also grows, by the dialog
                // width minus the old window width plus 30. For example, a 350-wide dialog in a
                // 300-wide window gives a right margin of 80 and a new Width of 370.
                if(_turnoffDialog.ActualWidth > Width)
                {
                    rectBackground.Margin = new Thickness(10, 5, _turnoffDialog.ActualWidth - Width + 30, 10);
                    Width = _turnoffDialog.ActualWidth + 20;
                    atMinimium = true;
                }
                else
                {
                    rectBackground.Margin = new Thickness(10, 5, 10, 10);
                }

                rectBackground.Fill = _blackBackgroundBrush;

                CalculateTurnOffDialogLocation(atMinimium);

                Canvas.SetLeft(_turnoffDialog, _turnOffDialogLeft);
                Canvas.SetTop(_turnoffDialog, _turnOffDialogtop);
                RemoveFromCanvas(overlayMenu);
                _turnoffDialog.SetFocus();
            }
        }

        private void clearInk(object sender, RoutedEventArgs e)
        {
            MarkerInkLayer.ClearAll();
            RemoveFromCanvas(overlayMenu);                
        }

        private void OnMarkerInkLayerStroke(object sender, StrokeEventArgs e)
        {
            if (Stroke != null)
            {
                Stroke(sender, e);
            }
        }

        private void OnMarkerInkLayerGesture(object sender, GestureEventArgs e)
        {
            if (Gesture != null)
            {
                Gesture(sender, e);
            }
        }

        private void OnMarkerInkLayerGroup(object sender, GroupCompletedEventArgs e)
        {
            if (Group != null)
            {
                List<int> retVal = new List<int>();
                foreach (var inkBase in e.Strokes)
                {
                    int id = inkBase.Id;
                    retVal.Add(id);
                }

                Group(this, new GroupIDCompletedEventArgs(retVal));

            }
        }

        public void ClearSelection()
        {
            MarkerInkLayer.ClearSelection();
            MarkerInkLayer.ClearMarqueeMode();
        }

        public void SetPointFilteringEnabled(bool enablePointFiltering)
        {
            MarkerInkLayer.SetPointFilteringEnabled(enablePointFiltering);
        }

        public void ForceGrouping(bool forceGrouping)
        {
            MarkerInkLayer.ForceGrouping(forceGrouping);
        }

        public void AddStroke(Color color, double penWidth, bool isCalligraphic, bool isHighlighter, IEnumerable<InkPoint> inkPoints, Matrix matrix, DoubleCollection dashArray)
        {
            MarkerInkLayer.AddStroke(color, penWidth, isCalligraphic, isHighlighter, inkPoints, matrix, dashArray);
        }

        public List<Int32> GetAllStrokeIds()
        {
            return MarkerInkLayer.GetStrokeList();
        }

        public InkBase GetStroke(Int32 strokeId)
        {
            foreach (var inkBase in MarkerInkLayer.Strokes)
            {
                if (inkBase.Id == strokeId)
                {
                    return inkBase;
                }
            }

            return null;
        }

        public Int32 GetGroupForStroke(InkBase stroke)
        {
            return MarkerInkLayer.GetGroupForStroke(stroke);
        }

        /// <summary>
        /// Matching uses List.Contains, so each stroke costs O(n) in the size of the id list. Ids
        /// that match no stroke are ignored.
        /// </summary>
        public void RemoveStrokes(List<int> strokes)
        {
            foreach (var inkBase in MarkerInkLayer.Strokes)
            {
                if (strokes.Contains(inkBase.Id))
                {
                    MarkerInkLayer.RemoveStroke(inkBase);
                }
            }
        }

        public string GetTextForStrokes(List<int> strokes)
        {
            List<InkBase> allStrokes = new List<InkBase>();
            foreach (var inkBase in MarkerInkLayer.Strokes)
            {
                int strokeID = inkBase.Id;
                if (strokes.Contains(strokeID))
                {
                    allStrokes.Add(inkBase);
                }
            }

            // A recognition failure is logged and returns null, as an empty result would. Callers
            // must handle null.
            string retVal = null;
            try
            {
                retVal = HWRUtils.GetInstance().RecognizeStrokes(allStrokes);
            }
            catch (HWRException e)
            {
                retVal = null;
                Logger.LogException("TextRecognitionController:performTextRecognition", e);
            }

            return retVal;
        }

        /// <summary>
        /// Ink moves by the scroll delta scaled by zoom. For example, scrolling from 100 to 60 at
        /// zoom 1.5 moves the ink by (100-60)*1.5 = 60 in the positive direction.
        /// </summary>
        public void OnScroll(float x, float y, float zoom)
        {
            var scrolldiffx = (m_scrollbarPos.X - x);
            var scrolldiffy = (m_scrollbarPos.Y - y);

            m_scrollbarPos.X = x;
            m_scrollbarPos.Y = y;

            MarkerInkLayer.MoveInk(scrolldiffx * zoom, scrolldiffy * zoom);
        }

        /// <summary>
        /// Only the stored scroll position is updated here, not the ink offset, so the next
        /// OnScroll measures its delta from this position.
        /// </summary>
        public void OnBrowserZoomChanged(float x, float y, float width, float height, float zoom)
        {
            m_scrollbarPos.X = x;
            m_scrollbarPos.Y = y;
            MarkerInkLayer.OnBrowserZoomChanged(x * zoom, y * zoom, width * zoom, height * zoom);
        }

        public virtual void OnDispose()
        {
        }

        public void ClearAll()
        {
            MarkerInkLayer.ClearAll();
        }

        public bool HasVisibleInk()
        {
            return MarkerInkLayer.HasVisibleInk;
        }

        private void OnMarkerInkLayerOverlayWindowResizeNeeded(object sender, ParentWindowResizeNeededEventArgs e)
        {
            if (ParentWindowResizeNeeded != null)
            {
                ParentWindowResizeNeeded(sender, e);
            }
        }

        private void OnMarkerInkLayerVisibleInkStateChanged(object sender, VisibleInkStateChangedEventArgs e)
        {
            if (VisibleInkStateChanged != null)
            {
                VisibleInkStateChanged(sender, e);
            }

            if (e.HasVisibleInk
                && overlayMenu.ActualWidth + Canvas.GetRight(overlayMenu) <= ActualWidth
                && overlayMenu.ActualHeight + Canvas.GetTop(overlayMenu) <= ActualHeight)
            {
                AddAcetateIndicator();
            }
            else
            {
                RemoveAcetateIndictor();
            }
        }

        private void AddAcetateIndicator()
        {
            AddToCanvas(overlayMenu);
        }

        private void RemoveAcetateIndictor()
        {
            RemoveFromCanvas(overlayMenu);
        }

        /// <summary>
        /// This reports the counts for the past hour, then resets the total to 1. The reset is
        /// repeated after the catch block, so it happens even when logging throws. The maximum is
        /// the largest current count seen at any tick so far.
        /// </summary>
        private void OnUsageTrackingTimerEvent(object source, EventArgs e)
        {
            try
            {
                if (m_iCurrentOverlayCounter > m_iOverlayMax)
                    m_iOverlayMax = m_iCurrentOverlayCounter;

                if (IntPtr.Size < 8)
                {
                    UTAPI.Event ev = new UTAPI.Event(UTEnum.Events.Overlay, UTEnum.Methods.Overlay_CreateStats);
                    ev.push(UTEnum.Params.Time, "60");
                    ev.push(UTEnum.Params.TotalOverlayCount, m_iTotalOverlayCounter.ToString());
                    ev.push(UTEnum.Params.OverlayMaximum, m_iOverlayMax.ToString());
                    ev.log();
                }

                m_iTotalOverlayCounter = 1;
            }
            catch
            {
            }

            m_iTotalOverlayCounter = 1;
        }

        #region WindowHeight
        public double WindowHeight
        {
            get { return (double)GetValue(WindowHeightProperty); }
            set { SetValue(WindowHeightProperty, value); }
        }

        public static readonly DependencyProperty WindowHeightProperty =
            DependencyProperty.Register("WindowHeight", typeof(double), typeof(DefaultOverlayWindow),
            new UIPropertyMetadata((double)0));

        /// <summary>
        /// This handler is attached by DependencyPropertyDescriptor in the constructor, so the
        /// roll-up animation of WindowHeight resizes the real window on every frame.
        /// </summary>
        void ResizeHeightEventHandler(object sender, EventArgs e)
        {
            ResizeHeight(WindowHeight);
        }

        void ResizeHeight(double newHeight)
        {
            // The ink layer is laid out before the height changes, so it reflects its current
            // state at that point.
            MarkerInkLayer.UpdateLayout();
            Height = newHeight;
        }
        #endregion

        #region windowproperties

        public IntPtr DefaultOverlayHandle
        {
            set { m_hWndDefaultOverlay = value; }
            get { return m_hWndDefaultOverlay; }
        }

        private void OverlayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_hWndDefaultOverlay = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();

            if (!_isFromPPT)
            {
                // Index -21 is GWL_USERDATA, which sets the window's user data value. It is
                // skipped for windows opened from PowerPoint.
                NativeInterop.GetInstance().SetWindowLong(m_hWndDefaultOverlay, -21, 5);
            }

            INativeInterop nativeInterop = NativeInterop.GetInstance();
            // WS_EX_NOACTIVATE stops taps on the overlay from taking focus away from the
            // application underneath.
            nativeInterop.SetWindowLong(m_hWndDefaultOverlay, EnumConstants.GWL_EXSTYLE, nativeInterop.GetWindowLong(m_hWndDefaultOverlay, EnumConstants.GWL_EXSTYLE) | EnumConstants.WS_EX_NOACTIVATE);

            overlayMenu.AttachedWindowPtr = m_hWndDefaultOverlay;
        }
        #endregion

        #region Window hwnd movement or size change
        /// <summary>
        /// While the turn-off dialog is visible, the requested width is raised to fit it, as in
        /// disableInk. Otherwise the backdrop goes back to the click-through brush.
        /// </summary>
        public void SetWindowPosition(int iLeft, int iTop, int iWidth, int iHeight, bool parentMaximized = false)
        {
            var atMinimum = false;
            // check if the filler is open. align it if it is.
            if (_turnoffDialog != null && _turnoffDialog.IsVisible)
            {
                if (iWidth < _turnoffDialog.ActualWidth)
                {
                    rectBackground.Margin = new Thickness(10, 5, _turnoffDialog.ActualWidth - iWidth + 30, 10);
                    rectBackground.Fill = _blackBackgroundBrush;
                    iWidth = (int)(_turnoffDialog.ActualWidth + 20);
                    atMinimum = true;
                }
                else
                {
                    rectBackground.Margin = new Thickness(10, 5, 10, 10);
                    rectBackground.Fill = _blackBackgroundBrush;
                }
            }
            else
            {
                rectBackground.Fill = clickThroughBrush;
            }

            Left = iLeft;
            Top = iTop;
            Width = iWidth;
            Height = iHeight;
            _parentMaximized = parentMaximized;
            if (_parentMaximized)
            {
                Canvas.SetTop(overlayMenu, _menuY + _topOffset);
            }
            else
            {
                Canvas.SetTop(overlayMenu, _menuY);
            }

            // update the canvas
            SetOverlaySize(Width / CurrentWindowScaleFactor, Height / CurrentWindowScaleFactor);

            CalculateTurnOffDialogLocation(atMinimum);

            if (_turnoffDialog != null)
            {
                Canvas.SetLeft(_turnoffDialog, _turnOffDialogLeft);
                Canvas.SetTop(_turnoffDialog, _turnOffDialogtop);
            }
            else if (_turnoffConfirmDialog != null)
            {
                Canvas.SetLeft(_turnoffConfirmDialog, _turnOffDialogLeft);
                Canvas.SetTop(_turnoffConfirmDialog, _turnOffDialogtop);
            }
        }

        /// <summary>
        /// This is the same widening rule as SetWindowPosition, but in device pixels (DPIX), for
        /// callers that size the window before calling it.
        /// </summary>
        public Size GetOverrideSize(double width, double height)
        {
            double overrideW = width;
            double overrideH = height;

            if (_turnoffDialog != null && _turnoffDialog.IsVisible)
            {
                if (_turnoffDialog.ActualWidth * DraveZo.DPIUtils.DPIX > width)
                {
                    overrideW = (_turnoffDialog.ActualWidth + 20) * DraveZo.DPIUtils.DPIX;
                }
            }
            return new Size(overrideW, overrideH);
        }

        internal void SetOverlaySize(double width, double height)
        {
            MarkerInkLayer.Width = width;
            MarkerInkLayer.Height = height;
        }

        /// <summary>
        /// Points are given in the client coordinates of the input window hWnd. They are converted
        /// to screen coordinates and then to this window's coordinates. If either handle is zero,
        /// the point is returned unchanged.
        /// </summary>
        Point _ConvertToLocal(Int32 hWnd, Point ptSrc)
        {
            Point pt = ptSrc;
            if (hWnd != 0 && m_hWndDefaultOverlay != IntPtr.Zero)
            {
                IntPtr hWndInputProvider = new IntPtr(hWnd);

                System.Drawing.Point ptScreen = PointHelper.PointToDrawingPoint(ptSrc);
                NativeInterop.GetInstance().ClientToScreen(hWndInputProvider, ref ptScreen);
                Point inputProviderSpacePt = PointHelper.DrawingPointToPoint(ptScreen);

                // translate from input provider coordinate space to local coordinate space
                Point localCoordinateSpacePt = PointFromScreen(inputProviderSpacePt);

                pt = localCoordinateSpacePt;
            }

            return pt;
        }

        private bool ContactHandlerContactDown(Int32 hWnd, int contactId, Point ptRaw, Size size)
        {
            // A contact down brings the attached application window to the foreground before
            // hit-testing takes place.
            WindowTrackerHelpers windowTrackerHelpers = new WindowTrackerHelpers(new NativeInterop(), new WindowTrackerApplicationHelpers());
            windowTrackerHelpers.SetAttachedWndToForegroundWindow(new WindowInteropHelper(this).EnsureHandle());
            Point pt = _ConvertToLocal(hWnd, ptRaw);

            // Each contact id keeps its own handler, so a move or up event goes to the same
            // control the contact touched down on, even if it slides off that control.
            if (!_redirectionState.ContainsKey(contactId))
            {
                _redirectionState[contactId] = new RedirectionState();
            }
            RedirectionState state = _redirectionState[contactId];

            IInputElement pObj = InputHitTest(pt);
            DependencyObject depObj = pObj as DependencyObject;
            if (depObj != null)
            {
                // Content elements are not Visuals, so InputHitTest results may need to be lifted
                // to their logical parent before the tree walk.
                if (!(depObj is Visual) && !(depObj is Visual3D))
                {
                    depObj = LogicalTreeHelper.GetParent(depObj);
                }

                IContactHandler handler = pObj as IContactHandler;
                if (handler == null)
                {
                    handler = ContactStateInfo.FindContactHandlerParent(depObj);
                }
                if (handler != null)
                {
                    handler.OnContactDown(contactId, TranslatePoint(pt, handler as UIElement), size);
                    state.contactHandler = handler;

                    return true;
                }
                else if(_bTurnOffWindowShown)
                {
                    return true;
                }
            }

            return false;
        }

        private bool ContactHandlerContactMove(Int32 hWnd, int contactId, Point ptRaw, Size size)
        {
            if (_redirectionState.ContainsKey(contactId))
            {
                Point pt = _ConvertToLocal(hWnd, ptRaw);
                RedirectionState state = _redirectionState[contactId];
                if (state.contactHandler != null)
                {
                    state.contactHandler.OnContactMove(contactId, TranslatePoint(pt, state.contactHandler as UIElement), size);
                    return true;
                }
                else if(_bTurnOffWindowShown)
                {
                    return true;
                }
            }

            return false;
        }

        private bool ContactHandlerContactUp(Int32 hWnd, int contactId, Point ptRaw, Size size)
        {
            bool handled = false;
            if (_redirectionState.ContainsKey(contactId))
            {
                Point pt = _ConvertToLocal(hWnd, ptRaw);
                RedirectionState state = _redirectionState[contactId];
                if (state.contactHandler != null)
                {
                    state.contactHandler.OnContactUp(contactId, TranslatePoint(pt, state.contactHandler as UIElement), size);
                    handled = true;
                }

                // Resetting back to initial state.
                state.Reset();
                if (_bTurnOffWindowShown)
                {
                    handled = true;
                }
            }

            return handled;
        }
        #endregion

        public event BoardContactDownEventHandler BoardContactDown;
        public event BoardContactUpEventHandler BoardContactUp;

        /**
         * Returns true when the contact goes on to the next consumer (the ink layer) and false when
         * a control of this window took it.
         */
        internal bool OnContactDown(Int32 hWnd, int contactId, Point pt, Size size)
        {
            // While the overlay is transparent or disabled by a process, contacts pass through
            // untouched and are never redirected.
            if (!m_bTransparentNB && !m_bDisabledByProcess)
            {
                if (BoardContactDown != null)
                {
                    BoardContactDown(this, EventArgs.Empty);
                }

                // If nothing under the contact handles it, the event is left for the application
                // underneath, and any open overlay context menu is closed.
                if (!ContactHandlerContactDown(hWnd, contactId, pt, size))
                {
                    // Dismiss context menu and let the application process the event
                    overlayMenu.DismissContextMenu();
                    return true; 
                }
            }
            return false;
            
        }

        /**
         * Returns true when the contact goes on to the next consumer (the ink layer) and false when
         * a control of this window took it.
         */
        internal bool OnContactUp(Int32 hWnd, int contactId, Point pt, Size size)
        {
            if (!m_bTransparentNB && !m_bDisabledByProcess)
            {
                if (BoardContactUp != null)
                {
                    BoardContactUp(this, EventArgs.Empty);
                }
                if (!ContactHandlerContactUp(hWnd, contactId, pt, size))
                {
                    return true;
                }
            }
            return false;
        }

        /**
         * Returns true when the contact goes on to the next consumer (the ink layer) and false when
         * a control of this window took it.
         */
        internal bool OnContactMove(Int32 hWnd, int contactId, Point pt, Size size)
        {
            if (!m_bTransparentNB && !m_bDisabledByProcess)
            {
                if (!ContactHandlerContactMove(hWnd, contactId, pt, size))
                {
                    return true;
                }
            }
            return false;
        }

        private void rollUpAnimation_Completed(object sender, EventArgs e)
        {
            if (_animationFinishedEventHandler != null)
            {
                _animationFinishedEventHandler(sender, e);
                _animationFinishedEventHandler = null;
            }
        }

        /// <summary>
        /// Only one completion callback is kept. Starting again before the previous animation
        /// completes replaces the earlier callback, which is then never called.
        /// </summary>
        public void DoRollUpAnimation(double from, double to, EventHandler animationFinishedEventHandler)
        {
            _animationFinishedEventHandler = animationFinishedEventHandler;
            // x:Name inside Window.Resources makes no fields, so both are looked up here.
            Storyboard rollUpStoryboard = (Storyboard)FindResource("rollUpStoryboard");
            DoubleAnimation rollUpAnimation = (DoubleAnimation)rollUpStoryboard.Children[0];
            Storyboard.SetTarget(rollUpAnimation, this);
            rollUpAnimation.From = from;
            rollUpAnimation.To = to;
            rollUpStoryboard.Begin();
        }

        /// <summary>
        /// Event handlers are unhooked so the ink layer does not keep this window alive. The
        /// shared usage timer is stopped only when the last overlay window closes.
        /// </summary>
        private async void OverlayWindow_Closed(object sender, EventArgs e)
        {
            ToolSource = null;
            MarkerInkLayer.ToolSource = null;
            MarkerInkLayer.VisibleInkStateChanged -= OnMarkerInkLayerVisibleInkStateChanged;
            MarkerInkLayer.OverlayWindowResizeNeeded -= OnMarkerInkLayerOverlayWindowResizeNeeded;
            MarkerInkLayer.SingleTouchGesture -= OnMarkerInkLayerGesture;
            MarkerInkLayer.Stroke -= OnMarkerInkLayerStroke;
            MarkerInkLayer.Group -= OnMarkerInkLayerGroup;
            MarkerInkLayer.SpotlightMagnifierTriggered -= OnMarkerInkLayerSpotlightMagnifierTriggered;
            MarkerInkLayer.ToolChanger = null;
            if (MarkerInkLayer != null)
            {
                MarkerInkLayer.Close();
            }

            m_iCurrentOverlayCounter--;

            if ((null != usageTrackingTimer) && (IntPtr.Size < 8) && (m_iCurrentOverlayCounter <= 1))
            {
                usageTrackingTimer.Tick -= OnUsageTrackingTimerEvent;
                usageTrackingTimer.Stop();
                usageTrackingTimer = null;
            }

            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(WindowHeightProperty, typeof(DefaultOverlayWindow));

            if (null != dpd) 
                dpd.RemoveValueChanged(this, ResizeHeightEventHandler);

            // The closed event is sent here only if the overlay menu was ever shown and
            // RemoveFromCanvas has not already reported it.
            if (_createTime != DateTime.MinValue && !_bSentAcetateClosedEvent)
            {
                TimeSpan interval = DateTime.Now - _createTime;

                if (MixpanelUtils.IsUsageTrackingEnabled())
                {
                    await MixpanelUtils.GetInstance()
                        .SendAcetateClosedEvent((int)interval.TotalSeconds, _bCaptured);
                }
            }
        }

        public bool OverlayClosing { get; set; }

        /// <summary>
        /// The window cannot be closed unless OverlayClosing was set first, so system close
        /// requests are refused.
        /// </summary>
        private void OverlayWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!OverlayClosing)
            {
                e.Cancel = true;
            }
        }

        public void GlobalMouseDown(Point point, bool bIsActualMouseClick, bool bIsVelleVioToolbarClick = false)
        {
            MarkerInkLayer.GlobalMouseDown(point, bIsActualMouseClick, bIsVelleVioToolbarClick);

            // Even though we don't show context menu for overlay menu, we check if there is
            // any context menu being shown and dismiss it accordingly. This is needed when
            // user clicks on toolbar menu. 
            if (PresentationSource.FromVisual(overlayMenu) != null
                && overlayMenu.InputHitTest(overlayMenu.PointFromScreen(point)) == null)
            {
                overlayMenu.DismissContextMenu();
            }
        }

        public void StopTextRecognition()
        {
            MarkerInkLayer.StopTextRecognition();
        }

        public void SetOverlayMode(OverlayMode mode)
        {
            m_overlayMode = mode;

            UpdateShouldShowFlag();
        }

        public bool TransparentNB
        {
            set
            {
                m_bTransparentNB = value;

                UpdateShouldShowFlag();

                DisableMouse = value;
            }
        }

        public bool DisabledByProcess
        {
            set
            {
                m_bDisabledByProcess = value;

                UpdateShouldShowFlag();
            }
        }

        /// <summary>
        /// The overlay should show only if every hiding condition is false. Every setter that
        /// changes one of these inputs must call this method.
        /// </summary>
        private void UpdateShouldShowFlag()
        {
            m_bShouldShow = m_overlayMode != OverlayMode.Hide && !m_bTransparentNB && !m_bDisabledByProcess && !TemporarilyHide;
        }

        public void Configure(OverlayOptions opts)
        {
            MarkerInkLayer.Configure(opts);
        }

        public void TransformAnnotations(Matrix mat)
        {
            MarkerInkLayer.TransformAnnotations(mat);
        }

        public bool IsContextMenuShown()
        {
            return MarkerInkLayer.IsContextMenuShown();
        }

        /// <summary>
        /// The same handler serves three senders. A BoardButton closes the dialog. The
        /// TurnoffInkDialog either asks for confirmation, or on a corporate install requests the
        /// turn-off directly. The TurnoffConfirmDialog gives the final answer.
        /// </summary>
        private void turnoffDialog_TurnOffWindowNotified(object sender, TurnOffInkRequestEventArgs args)
        {
            if (sender is BoardButton) // Closing the pop up
            {
                if (_turnoffDialog != null)
                {
                    _turnoffDialog.CloseControl();
                    OverlayFrame.Children.Remove(_turnoffDialog);
                    _turnoffDialog = null;

                    _bTurnOffWindowShown = false;
                }
            }
            else if (sender is TurnoffInkDialog)
            {
                if (_turnoffDialog != null)
                {
                    _turnoffDialog.CloseControl();
                    OverlayFrame.Children.Remove(_turnoffDialog);
                    _turnoffDialog = null;
                }

                if (args.IsTrue)
                {
                    if (SettingsHelper.IsCorporateInstall())
                    {
                        if (TurnOffInkRequested != null)
                        {
                            TurnOffInkRequested(this, new TurnOffInkRequestEventArgs(true));
                        }
                    }
                    else
                    {
                        // Returning here leaves _bTurnOffWindowShown set, so contacts stay
                        // captured while the confirmation dialog is shown. The menu and backdrop
                        // updates below are also skipped.
                        _turnoffConfirmDialog = new TurnoffConfirmDialog();
                        _turnoffConfirmDialog.TurnOffConfirmNotified += turnoffDialog_TurnOffWindowNotified;
                        
                        _turnoffConfirmDialog.UpdateComponentSize(_displayUtils, _showSize);

                        Canvas.SetLeft(_turnoffConfirmDialog, _turnOffDialogLeft);
                        Canvas.SetTop(_turnoffConfirmDialog, _turnOffDialogtop);

                        OverlayFrame.Children.Add(_turnoffConfirmDialog);
                        return;
                    }
                }
                else
                {
                    if (TurnOffInkRequested != null)
                    {
                        TurnOffInkRequested(this, new TurnOffInkRequestEventArgs(false));
                    }
                    _bTurnOffWindowShown = false;
                }
            }
            else if (sender is TurnoffConfirmDialog)
            {
                if (_turnoffConfirmDialog != null)
                {
                    _turnoffConfirmDialog.CloseControl();
                    OverlayFrame.Children.Remove(_turnoffConfirmDialog);
                    _turnoffConfirmDialog = null;

                    _bTurnOffWindowShown = false;
                }

                if (args.IsTrue && TurnOffInkRequested != null)
                {
                    TurnOffInkRequested(this, new TurnOffInkRequestEventArgs(true));
                }
            }

            // Unlike the size checks elsewhere, the menu comes back whenever ink is visible,
            // without checking that it fits.
            if (HasVisibleInk())
            {
                AddAcetateIndicator();
            }
            else
            {
                RemoveAcetateIndictor();
            }
            rectBackground.Fill = clickThroughBrush;
        }

        private void CalculateTurnOffDialogLocation(bool atMinimum)
        {
            // If there is no dialog, a width of 350 is assumed. The dialog is centred horizontally
            // in DIPs, and placed 100 above the vertical centre when the window is taller than
            // 300. For example, a height of 800 at scale 1 gives top = 300.
            var dialog_width = _turnoffDialog != null ? _turnoffDialog.ActualWidth : 350;
            if (this.Width > dialog_width && !atMinimum)
            {
                _turnOffDialogLeft = (this.Width/this.CurrentWindowScaleFactor - dialog_width)/2f;
            }
            else
            {
                _turnOffDialogLeft = 10;
            }

            if (this.Height > 300f && !atMinimum)
            {
                _turnOffDialogtop = (this.Height/this.CurrentWindowScaleFactor)/2f - 100f;
            }
            else
            {
                _turnOffDialogtop = 10f;
            }
        }

        /// <summary>
        /// Close is handled by dismissing the menus and dialogs. The window itself is never closed
        /// here.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (overlayMenu != null)
            {
                overlayMenu.DismissContextMenu();
            }

            //When in fullscreen when closing something it removed these, this causes a crash so just null checking it  
            if (_turnoffDialog != null && _turnoffDialog.IsVisible)
            {
                _turnoffDialog.Dismiss();
            }

            if (_turnoffConfirmDialog != null && _turnoffConfirmDialog.IsVisible)
            {
                _turnoffConfirmDialog.Dismiss();
            }
        }

        /// <summary>
        /// Any ink selection is cleared while the menu is showing.
        /// </summary>
        private void overlayMenu_MenuShowing(object sender, EventArgs e)
        {
            MarkerInkLayer.ClearSelection();
        }
    }
}
