#region Using directives

using VellaNia.Eraser;
using VellaNia.Events;
using VellaNia.Tools;
using DraveZo;
using DraveZo.BrushPattern;
using DraveZo.SBSDK;
using InputType = DraveZo.SBSDK.InputType;
using DraveZo.Tracker;
using SMARTInkSDK;
using DraleRix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using UTAPI;
#endregion

namespace VellaNia
{
    /// <summary>
    /// This is the drawing canvas which will grab events from applications and allow the user to draw ink
    /// </summary>
    public class InkLayer : Canvas, IViewportManager, IInkLayer
    {
        #region Private Members

        private static DispatcherTimer usageTrackingTimer = null;

        private Window parentWindow;
        IntPtr parentWindowHwnd = IntPtr.Zero;
        private int m_iUTAnnotationCounterLocal = 0;

        private int _nextStrokeIndex = 0;
        private static int m_iUTAnnotationCounter = 0;
        private static int m_iUTAnnotationSelectionCounter = 0;
        private static Dictionary<DraveZo.PenTypes, int> m_UTAnnotationsPerPenType = new Dictionary<DraveZo.PenTypes, int>();
        private Dictionary<int, StreamDrawingState> _drawingStates = new Dictionary<int, StreamDrawingState>();
        private DispatcherTimer autoGroupTimer;
        private DispatcherTimer detectFinishInkTimer;
        private List<StrokeAdorner> m_StrokeAdornerList = new List<StrokeAdorner>();

        private List<InkBase> _strokes = new List<InkBase>();
        private List<Group> activeGroups = new List<Group>();
        private Dictionary<InkBase, Group> strokesGroup = new Dictionary<InkBase, Group>();
        private HashSet<InkBase> _modifiedStrokes = new HashSet<InkBase>();
        private Dictionary<int, EraserAdorner> _eraserAdorners = new Dictionary<int, EraserAdorner>();
        private const int NumberOfStoredPointsPerQueue = 20;
        private bool _enablePointFiltering = true;

        private IViewportManager _viewportManager;
        private bool _forceGrouping;
        private Group _currGroup;
        private bool m_bMarqueeMode;
        private bool _IsPenContactDown;
        private bool _ResetFinishTimerAfterErase;
        private ITouchMonitor _touchMonitor;
        protected GenericConsumer _consumer;
        private IToolSource _toolSource;
        private IBoardDataSource _boardDataSource;
        private bool m_bMouseMode;
        private bool bHasVisibleInk;
        private bool disableMouse;
        private bool _allowAcetateToResizeParent;
        private OverlayOptions _configOptions;
        private Border m_MarqueeSelectionRect;
        private int m_MarqueeContactId;
        private double maxX;
        private double maxY;
        private DispatcherTimer _flickTimer;
        private SolidColorBrush m_preBKSolidColorBrush;
        private MarqueeBubble m_marqueeMsgBox;
        private bool m_bStrokeSelected;
        private List<GestureInfo> _pendingTapGestures = new List<GestureInfo>();
        private List<FlickData> _flicks = new List<FlickData>();

        public bool IsForTextRecognition { get; set; }
        private List<MonitorWindow> monitorWindowList = new List<MonitorWindow>();
        private int _finishInkTimeoutLen = 1800;
        public int FinishInkTimeoutLen
        {
            get
            {
                return _finishInkTimeoutLen;
            }
            set
            {
                _finishInkTimeoutLen = value;
                // Setting the timeout also restarts the wait from now.
                _lastPenUpTime = DateTime.Now;
            }
        }	
        private DateTime _lastPenUpTime = DateTime.Now;

        private bool m_bTextRecognitionAvailable = false;

        private double _boardPixelDensity = GestureData.DefaultBoardPixelDensity;
        private List<int> _capturedDevices = new List<int>();
        #endregion //Private Members

        #region Public Methods
        /// <summary>
        /// InkLayer Constructor
        /// </summary>
        public InkLayer()
        {
            OverlayAppName = "unknownApp";
            _viewportManager = this;	

			_consumer = new GenericConsumer(null, OnContactDown, OnContactMove, OnContactUp);
            Loaded += new RoutedEventHandler(InkLayer_Loaded);
            autoGroupTimer = new DispatcherTimer();
            autoGroupTimer.Tick += new EventHandler(OnAutoGroupTimerEvent);
            autoGroupTimer.Interval = new TimeSpan(0, 0, 0, 1);

            detectFinishInkTimer = new DispatcherTimer();
            detectFinishInkTimer.Tick += new EventHandler(OnFinishInkTimerEvent);
            detectFinishInkTimer.Interval = TimeSpan.FromMilliseconds(700);

            // One shared hourly usage timer for all instances, and only in a 32-bit process.
            if (usageTrackingTimer == null && IntPtr.Size < 8)
            {
                usageTrackingTimer = new DispatcherTimer();
                usageTrackingTimer.Tick += new EventHandler(OnUsageTrackingTimerEvent);
                usageTrackingTimer.Interval = new TimeSpan(1, 0, 0);
                usageTrackingTimer.Start();
            }

            // Check Text recgnition availibility at runtime 
            m_bTextRecognitionAvailable = HWRUtils.GetInstance().Available;

            // flick timer
            _flickTimer = new DispatcherTimer();
            _flickTimer.Interval = TimeSpan.FromMilliseconds(10);
            _flickTimer.Tick += _flickTimer_Tick;

            _gestureDetectTimer = new DispatcherTimer();
            _gestureDetectTimer.Interval = TimeSpan.FromMilliseconds(20);
            _gestureDetectTimer.Tick += _gestureDetectTimer_Tick;

            // clip rendering to bounds
            ClipToBounds = true;

            IsForTextRecognition = false;
            FinishInkTimeoutLen = 1800;
            
            this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            InitializeAnnotationsPerPenType();
        }

        /// <summary>
        /// Initialize a touch monitor to check for touch input stopping
        /// </summary>
        public void SetTouchMonitor(ITouchMonitor helper)
        {
            _touchMonitor = helper;
        }

        public void InitializeAnnotationsPerPenType()
        {
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Pen))
            {
                m_UTAnnotationsPerPenType[PenTypes.Pen] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Calligraphic))
            {
                m_UTAnnotationsPerPenType[PenTypes.Calligraphic] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Creative))
            {
                m_UTAnnotationsPerPenType[PenTypes.Creative] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Magic))
            {
                m_UTAnnotationsPerPenType[PenTypes.Magic] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Highlighter))
            {
                m_UTAnnotationsPerPenType[PenTypes.Highlighter] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.TextPen))
            {
                m_UTAnnotationsPerPenType[PenTypes.TextPen] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Crayon))
            {
                m_UTAnnotationsPerPenType[PenTypes.Crayon] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.Paintbrush))
            {
                m_UTAnnotationsPerPenType[PenTypes.Paintbrush] = 0;
            }
            if (!m_UTAnnotationsPerPenType.ContainsKey(PenTypes.ShapeRecognition))
            {
                m_UTAnnotationsPerPenType[PenTypes.ShapeRecognition] = 0;
            }
        }

        /// <summary>
        /// Check if context menu is shown
        /// </summary>
        /// <returns></returns>
        public bool IsContextMenuShown()
        {
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                if (adorner.IsContextMenuOpen())
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// Conversion factor for gestures setting information to defaults.  This setting should only be changed in unit testing.
        /// PixelDensity = PixelsPerCentimeter 
        /// Default assumes a 96 dpi (~37.8 p/cm) display scaled to 36% (yielding ~13.45)
        /// </summary>
        public void SetScaleForGestures(double boardWidthCM, Rect displayRect)
        {
            double defaultPixelDensity = GestureData.DefaultBoardPixelDensity;
            double resolution = displayRect.IsEmpty ? 0 : displayRect.Width;
            // Pixel density is display width in pixels divided by board width in cm. For example,
            // 1920 px on a 195 cm board gives about 9.85. An empty rectangle keeps the 13.45
            // default.
            if( resolution != 0 )
                defaultPixelDensity = resolution / boardWidthCM;
            _boardPixelDensity = defaultPixelDensity;
        }

        /// <summary>
        /// Ability to set a different ViewportManager
        /// </summary>
        internal IViewportManager ViewportManager
        {
            // Null restores this layer as its own viewport manager.
            set { _viewportManager = value ?? this; }
        }

        /// <summary>
        /// Event handler for check finish ink action timer event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnFinishInkTimerEvent(Object source, EventArgs e)
        {
            List<InkBase> modifiedStrokes =  new List<InkBase>();
            double timeSinceLastPenUp = DateTime.Now.Subtract(_lastPenUpTime).TotalMilliseconds;

            // determine if finish ink should be triggered
            if (IsForTextRecognition && !_IsPenContactDown && _strokes.Count >= 1 && timeSinceLastPenUp > FinishInkTimeoutLen)
            {
                modifiedStrokes = _strokes.Clone();

                if (InkFinished != null)
                {
                    InkFinished(this, (new GroupCompletedEventArgs(modifiedStrokes)));
                }

                if (_ResetFinishTimerAfterErase)
                {
                    _ResetFinishTimerAfterErase = false;
                    detectFinishInkTimer.Interval = TimeSpan.FromMilliseconds(700);
                }
            }
        }

        /// <summary>
        /// Event handler for group timer event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnAutoGroupTimerEvent(Object source, EventArgs e)
        {
            List<Group> timedOutGroups = new List<Group>();

            foreach (Group group in activeGroups)
            {
                // Groups idle for 1800 ms are announced once and dropped from the active list, so
                // they never take new strokes again.
                if (group.ShouldTimeOut(1800))
                {
                    timedOutGroups.Add(group);
                }
            }

            foreach (Group group in timedOutGroups)
            {
                if (this.Group != null)
                {
                    this.Group(this, new GroupCompletedEventArgs(group.Strokes));
                }

                activeGroups.Remove(group);
            }
        }

        public SBSDKConsumer Consumer
        {
            get
            {
                return _consumer;
            }
        }

        public IToolSource ToolSource
        {
            get
            {
                return _toolSource;
            }
            set
            {
                _toolSource = value;
            }
        }

        public IBoardDataSource BoardDataSource
        {
            get
            {
                return _boardDataSource;
            }
            set
            {
                _boardDataSource = value;
            }
        }
        #endregion //Public Methods

        #region Private Methods
        private void InkLayer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                parentWindow = XAMLHelpers.FindParent<Window>(this);
                if (parentWindow != null)
                    parentWindowHwnd = new WindowInteropHelper(parentWindow).Handle;
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Return DPI scale factor, 1 represents no scaling.
        /// </summary>
        public double DPIScaleFactor
        {
            get
            {
                DPIAwareWindow dpiWindow = parentWindow as DPIAwareWindow;
                if (dpiWindow != null)
                {
                    return dpiWindow.CurrentWindowScaleFactor;
                }
                return 1.0;
            }
        }

        /// Return OS DPI scale factor, 1 represents 96 DPI.
        public double DisplayDPI
        {
            get
            {
                DPIAwareWindow dpiWindow = parentWindow as DPIAwareWindow;
                if (dpiWindow != null)
                {
                    return dpiWindow.DisplayDPI;
                }
                return 1.0;
            }
        }

        public IEnumerable<InkBase> Strokes
        {
            get
            {
                return _strokes.Clone();
            }
        }

        /// <summary>
        /// Converts the point from window coordinates to local coordinates.
        /// </summary>
        Point _ConvertToLocal( int hWnd, Point ptSrc )
        {

            // The point is mapped from the source window's client space to screen and then into
            // this canvas. With no source window or no parent handle, it is already local.
            if (hWnd != 0 && parentWindow != null && parentWindowHwnd != IntPtr.Zero)
            {
                IntPtr hWndIP = new IntPtr(hWnd);
                System.Drawing.Point pt = PointHelper.PointToDrawingPoint(ptSrc);
                NativeInterop.GetInstance().ClientToScreen(hWndIP, ref pt);
                Point dstPoint = PointHelper.DrawingPointToPoint(pt);

                // PointFromScreen is only valid once the parent is loaded; before that the screen
                // point is translated as-is.
                if (parentWindow.IsLoaded)
                    dstPoint = parentWindow.PointFromScreen(dstPoint);

                return parentWindow.TranslatePoint(dstPoint, this);
            }

            return ptSrc;
        }

        /// <summary>
        /// Retrieves, or if it's missing, generates a new StreamDrawingState to help render strokes for a single multi-touch source.
        /// </summary>
        StreamDrawingState _GetStreamState(int contactId)
        {
            lock( _drawingStates )
            {
                // A state is created on first use of a contact id and kept until ClearAll; the
                // lock guards the map.
                if( !_drawingStates.ContainsKey( contactId ) )
                {
                    StreamDrawingState copyStyleTool = _drawingStates.Count > 0 ? _drawingStates.Values.First() : null;
                    StreamDrawingState sds = new StreamDrawingState(SingleTouchGesture, copyStyleTool != null ? copyStyleTool.HighlighterTool : null);
					// Each new stream copies the gesture density. It also copies the highlighter
					// tool of an existing stream, so multi-touch highlighting looks the same on
					// every contact.
					sds.BoardPixelDensity = _boardPixelDensity;
                    _drawingStates[contactId] = sds;
                }
                return _drawingStates[contactId];
            }
        }

        /// <summary>
        /// Returns hit type on annotations' adorner button
        /// </summary>
        StrokeControlButtonType StrokeAdornerHitTest( Point point, int pointerId)
        {
            // Check stroke adorner buttons, the first hit button wins
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                StrokeControlButtonType hitType = adorner.AdornerButtonsHitTest(TranslatePoint(point, adorner));
                if (hitType != StrokeControlButtonType.None)
                    return hitType;
            }
            return StrokeControlButtonType.None;
        }

        /// <summary>
        /// Adds a stamp to the sketch; each stamp gets its own group.
        /// </summary>
        void AddStamp(Stamp stamp)
        {

            _currGroup = new Group(stamp);
            _strokes.Add(stamp);
            strokesGroup.Add(stamp, _currGroup);
            CheckAndSendVisibleInkState();
        }

        /// <summary>
        /// Adds a stroke to the group that contains it.
        /// </summary>
        void CompleteStroke(InkBase theStroke)
        {
            if (theStroke.Points.Count > 0)
            {
                // Forced grouping puts every stroke into the same current group, creating it on
                // the first stroke.
                if (_forceGrouping)
                {
                    if (_currGroup == null)
                    {
                        _currGroup = new Group(theStroke);
                        activeGroups.Add(_currGroup);
                    }
                    else
                    {
                        _currGroup.AddStroke(theStroke, true);
                    }

                    try
                    {
                        // A stroke can already be mapped, for example after StrokeHitTest
                        // completed it, so a duplicate key is ignored.
                        strokesGroup.Add(theStroke, _currGroup);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                else
                {
                    DoAutoGroup(theStroke);
                }

                CheckAndSendVisibleInkState();
                
                if (Stroke != null)
                {
                    Stroke(this, new StrokeEventArgs(theStroke));
                }

                // TheFirstStroke fires only when this is the only stroke in the list.
                if (TheFirstStroke != null && _strokes.Count == 1)
                {
                    TheFirstStroke(this, new StrokeEventArgs(theStroke));
                }
            }
        }

        /// <summary>
        /// Perform auto group.
        /// </summary>
        void DoAutoGroup(InkBase theStroke)
        {
            bool groupFound = false;

            // The stroke joins the first active group that accepts it. A new group is created only
            // when no group does.
            foreach (Group activeGroup in activeGroups)
            {
                if (activeGroup.AddStroke(theStroke, false))
                {
                    groupFound = true;
                    try
                    {
                        strokesGroup.Add(theStroke, activeGroup);
                        break;
                    }
                    catch (ArgumentException)
                    {
                        // Ignore exception for the stroke was added to multiple groups.
                        break;
                    }
                }
            }

            // No group found, create a new one.
            if (!groupFound)
            {
                Group newGroup = new Group(theStroke);
                if (!strokesGroup.ContainsKey(theStroke))
                {
                    strokesGroup.Add(theStroke, newGroup);
                }
                activeGroups.Add(newGroup);
            }
        }

        void theStrokeAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            // enable clipping after adorner is loaded in visual tree.
            (sender as StrokeAdorner).IsClipEnabled = true;
        }

        /// <summary>
        /// Create a stroke adorner and add it to adorner layer
        /// </summary>
        /// <param name="theAdorner">stroke adorner to add to adorner layer</param>
        void AddStrokeAdorner(StrokeAdorner theAdorner)
        {
            theAdorner.Loaded += new RoutedEventHandler(theStrokeAdorner_Loaded);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null) layer.Add(theAdorner);
            m_StrokeAdornerList.Add(theAdorner);
        }

        /// <summary>
        /// Remove all adorners for 1.0 since we dont have a way to remove the adorner for a group.
        /// </summary>
        private void DeselectGroup(Group theGroup)
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                // deselect it
                if (m_StrokeAdornerList[0].Groups.Count > 1)
                {
                    m_StrokeAdornerList[0].RemoveGroup(theGroup);
                    m_StrokeAdornerList[0].InvalidateVisual();
                }
                else
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                    if (layer != null)
                    {
                        m_StrokeAdornerList[0].StopRecognition();
                        layer.Remove(m_StrokeAdornerList[0]);
                    }
                    m_StrokeAdornerList.Clear();
                }
            }
        }

        /// <summary>
        /// Since stroke adorner is not capable of removing of group so remove all adorners and rebuild it
        /// </summary>
        void ToggleGroupSelection(Group group, bool bNeedToggle = true)
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                // toggle it
                if (!m_StrokeAdornerList[0].Groups.Contains(group))
                {
                    m_StrokeAdornerList[0].AddGroup(group);
                    m_StrokeAdornerList[0].InvalidateVisual();
                    m_iUTAnnotationSelectionCounter++;
                }
                else if (bNeedToggle)
                {
                    DeselectGroup(group);
                }
            }
            else // create it
            {
                StrokeAdorner adorner = new StrokeAdorner(this, group, ToolChanger, m_bTextRecognitionAvailable, true);
                adorner.Init();
                adorner.SetTouchMonitor(_touchMonitor);
                AddStrokeAdorner(adorner);
                m_iUTAnnotationSelectionCounter++;
            }
        }
        #region Input Handlers

        /// <summary>
        /// Passed when administrator wants to inform sbsdk of the app change
        /// </summary>
        public string OverlayAppName { get; set; }

        /// <summary>
        /// We have to do stylus for windows 7
        /// </summary>
        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            StylusPointCollection p = e.GetStylusPoints(this);
            
            int count = p != null ? p.Count : 0;

            if (count > 0)
            {
                // Get for current input 
                Point pt0 = p[0].ToPoint();

                // Check for HID input, if it is HID then ignore it
                if (IgnoreStylusDevice(pt0))
                {
                    base.OnStylusDown(e);
                    return;
                }
                
                // Keep track of devices that we're capturing on so that our Release() call doesn't release stylus captures
                //  that were obtained *outside* of OnStylusDown.  There can be issues on some systems with stylus-captures
                //  occurring in parallel with SendInput-based mouse captures, apparently.
                if (!_capturedDevices.Contains(e.StylusDevice.Id))
                    _capturedDevices.Add(e.StylusDevice.Id);
                Stylus.Capture(this);

    	        double width = 0, height = 0;
    	        Size size = Size.Empty;
    	        if (HIDHelper.GetInputTypeFromStylusDown(e) == InputType.HID)
    	        {
    	            if (p[0].HasProperty(StylusPointProperties.Width))
    	            {
    		            width = p[0].GetPropertyValue(StylusPointProperties.Width);
    	            }
    	            if (p[0].HasProperty(StylusPointProperties.Height))
    	            {
    		            height = p[0].GetPropertyValue(StylusPointProperties.Height);
    	            }
    	            // A contact size is only used when both dimensions are non-zero; otherwise
    	            // Size.Empty is passed on.
    	            if (width != 0 && height != 0)
    	            {
    		            size = new Size(width ,height);
    	            }
    	        }

                // Handle first point
                InklayerSBInkStart(e.StylusDevice.Id, pt0, size);

                // Deal with additional points
                if (count > 1)
                {
                    StreamDrawingState sds = _GetStreamState(e.StylusDevice.Id);
                    // The extra points in a stylus-down packet are replayed as moves. While this
                    // flag is set, expansion toward the west or north is suppressed.
                    sds.PreventMoveDueToExpansion = true;
                    for (int i = 1; i < count; i++)
                    {
                         if (HIDHelper.GetInputTypeFromStylusDown(e) == InputType.HID)
    	                {
    		                if (p[i].HasProperty(StylusPointProperties.Width))
    		                {
    			                width = p[i].GetPropertyValue(StylusPointProperties.Width);
    		                }
    		                if (p[i].HasProperty(StylusPointProperties.Height))
    		                {
    			                height = p[i].GetPropertyValue(StylusPointProperties.Height);
    		                }
    		                if (width != 0 && height != 0)
    		                {
    			                size = new Size(width ,height);
    		                }
    	                }
                        InklayerSBInkMove(e.StylusDevice.Id, p[i].ToPoint(), size);
                    }
                    sds.PreventMoveDueToExpansion = false;
                }
            }
            base.OnStylusDown(e);
        }

        /// <summary>
        /// We have to do Stylus for windows 7
        /// </summary>
        protected override void OnStylusMove(StylusEventArgs e)
        {
            var v = e.GetStylusPoints(this);

            if (v != null && v.Count > 0)
            {
                // Get for current input 
                Point pt0 = v[0].ToPoint();

                // Check for HID input, if it is HID then ignore it
                if (IgnoreStylusDevice(pt0))
                {
                    base.OnStylusMove(e);
                    return;
                }
            }

	        Size size = Size.Empty;
	        double width = 0;
	        double height = 0;
            StreamDrawingState sds = _GetStreamState(e.StylusDevice.Id);
            // Same suppression as in OnStylusDown for the whole batch of move points; it is
            // cleared after the loop.
            sds.PreventMoveDueToExpansion = true;
            foreach (StylusPoint sp in v)
            {
	            width = 0;
	            // Width and height are reset for each point. However, size keeps the last non-zero
	            // value seen in this event, so a point without contact size reuses the previous
	            // one.
	            height = 0;
	            if (HIDHelper.GetInputTypeFromStylusDevice(e.StylusDevice) == InputType.HID)
	            {
		            if (sp.HasProperty(StylusPointProperties.Width))
		            {
			            width = sp.GetPropertyValue(StylusPointProperties.Width);
		            }
		
		            if (sp.HasProperty(StylusPointProperties.Height))
		            {
			            height = sp.GetPropertyValue(StylusPointProperties.Height);
		            }

		            if (width != 0 && height != 0)
		            {
			            size = new Size(width, height);
		            }
	            }
                InklayerSBInkMove(e.StylusDevice.Id, sp.ToPoint(), size);
            }
            sds.PreventMoveDueToExpansion = false;
            base.OnStylusMove(e);
        }

        /// <summary>
        /// We have to do stylus for windows 7
        /// </summary>
        protected override void OnStylusUp(StylusEventArgs e)
        {
            var v = e.GetStylusPoints(this);

	        Size size = Size.Empty;
	        double width = 0;
	        double height = 0;

            int count = v != null ? v.Count : 0;

            if (count > 0)
            {
                // Get for current input 
                Point pt0 = v[0].ToPoint();

                // Check for HID input, if it is HID then ignore it
                if (IgnoreStylusDevice(pt0))
                {
                    base.OnStylusUp(e);
                    return;
                }
                // Every point except the last is replayed as a move. The last point is handled
                // separately below as the contact-up.
                for (int i = 0; i < count - 1; i++)
                {
	                width = 0;
	                height = 0;
	                if (HIDHelper.GetInputTypeFromStylusDevice(e.StylusDevice) == InputType.HID)
	                {
		                if (v[i].HasProperty(StylusPointProperties.Width))
		                {
			                width = v[i].GetPropertyValue(StylusPointProperties.Width);
		                }
		                if (v[i].HasProperty(StylusPointProperties.Height))
		                {
			                height = v[i].GetPropertyValue(StylusPointProperties.Height);
		                }
		                if (width != 0 && height != 0)
		                {
			                size = new Size(width,height);
		                }
	                }
                    InklayerSBInkMove(e.StylusDevice.Id, v[i].ToPoint(), size);
                }

	            width = 0;
	            height = 0;
	            StylusPoint p = v[count - 1];
	            if (HIDHelper.GetInputTypeFromStylusDevice(e.StylusDevice) == InputType.HID)
	            {
		            if (p.HasProperty(StylusPointProperties.Width))
		            {
			            width = p.GetPropertyValue(StylusPointProperties.Width);
		            }
		            if (p.HasProperty(StylusPointProperties.Height))
		            {
			            height = p.GetPropertyValue(StylusPointProperties.Height);
		            }
		            if (width != 0 && height != 0)
		            {
			            size = new Size(width,height);
		            }
	            }

                InklayerSBInkEnd(e.StylusDevice.Id, p.ToPoint(), size);
            }

            // Release on our own if nobody else has a capture (ie: OnStylusDown may have taken a capture)
            _capturedDevices.Remove(e.StylusDevice.Id);
            // The capture is released only when the last tracked stylus lifts. With two pens down,
            // lifting one keeps the capture for the other.
            if (_capturedDevices.Count == 0)
                Stylus.Capture(null);

            base.OnStylusUp(e);
        }

        protected bool IgnoreStylusDevice(Point pt)
        {
            if (BoardDataSource != null && BoardDataSource.IsBoardSB4SeriesWithMultiTouch(pt))
                return true;

            return false;
        }

        /// <summary>
        /// Mouse support
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null || disableMouse)
            {
                base.OnMouseDown(e);
                return;
            }
            
            Point point = e.GetPosition(this);
            if (e.ChangedButton.Equals(MouseButton.Right))
            {
                bool isTransparent = false;
                if (parentWindow != null)
                {
                    IntPtr hwnd = new WindowInteropHelper(parentWindow).EnsureHandle();
                    // The right-click is forwarded only when the parent window's long value at
                    // index -21 is not 4; otherwise it is left alone.
                    isTransparent = NativeInterop.GetInstance().GetWindowLong(hwnd, -21) == 4;
                }
                
                if (!isTransparent)
                {
                    bool bIsPointValid = true;
                    Point ptValid = new Point(point.X, point.Y);
                    // Walks diagonally up and to the left, one pixel per step, until the point is
                    // off every stroke. This keeps the forwarded right-click from landing on ink.
                    // If x or y reaches 0 first, no click is sent.
                    while (StrokeHitTest(ptValid) != null)
                    {
                        ptValid.X -= 1;
                        ptValid.Y -= 1;
                        if (ptValid.X <= 0 || ptValid.Y <= 0)
                        {
                            bIsPointValid = false;
                            break;
                        }
                    }

                    if (bIsPointValid)
                    {
                        // The layer is hidden while the right-click is sent so the click reaches
                        // the window underneath. It is shown again immediately afterwards.
                        parentWindow.Hide(); // hide current TransparentLayer to remove its hit test evaluation                   
                        SendInputUtils.DoSendRightClick(PointToScreen(ptValid));  // DoSendRightClick to active window under TransparentLayer
                        parentWindow.Show(); // show current TransparentLayer again after hiding it 
                       
                        // move current mouse point to the right click point
                        // this is an extra send move mouse action, but if it is not sent, mouse cursor will stay at weird point 
                        Point screenPointValid = PointToScreen(point);
                        // Moves the cursor back to where the user actually clicked, because the
                        // forwarded click may have used a shifted point.
                        SendInputUtils.DoSendMove(new System.Drawing.Point((int)screenPointValid.X, (int)screenPointValid.Y));
                    }
                } // TransparentLayer area right click handled
            }
            else
            {
                // Since I'm processing stylus-events, it makes sense to ignore Mouse as well -- but only valid systems!
                if ( null == e.StylusDevice || IgnoreStylusDevice(point) ) 
                {
                    Mouse.Capture(this);
                    // All mouse input shares the fixed contact id -5, so only one mouse stroke can
                    // be active at a time.
                    InklayerSBInkStart(-5, point, Size.Empty);
                    m_bMouseMode = true;
                }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Mouse support
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.StylusDevice != null || disableMouse)
            {
                base.OnMouseMove(e);
                return;
            }
            
            Point point = e.GetPosition(this);

            if ( null == e.StylusDevice || IgnoreStylusDevice(point) )
            {
                if (m_bMouseMode)
                {
                    InklayerSBInkMove(-5, point, Size.Empty);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Mouse support
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null || disableMouse)
            {
                base.OnMouseUp(e);
                return;
            }

            Point point = e.GetPosition(this);

            if ( null == e.StylusDevice || IgnoreStylusDevice(point) )
            {
                if (m_bMouseMode)
                {
                    InklayerSBInkEnd(-5, point, Size.Empty);
                    Mouse.Capture(null);
                    m_bMouseMode = false;
                }
            }
            base.OnMouseUp(e);
        }
        #endregion

        /// <summary>
        /// Public property to retrieve the current tool changer
        /// </summary>
        public ISBSDKToolChanger ToolChanger
        {
            get;
            set;
        }

        /// <summary>
        /// Public property to track whether flicks are allowed
        /// </summary>
        public bool EnableFlicks
        {
            get;
            set;
        }

        /// <summary>
        /// Public property to determine whether the overlay has annotations in it
        /// </summary>
        public bool HasVisibleInk
        {
            get
            {
                return bHasVisibleInk;
            }
        }

        /// <summary>
        /// Public property to determine if the overlay should handle mouse events
        /// </summary>
        public bool DisableMouse
        {
            set
            {
                disableMouse = value;
            }
        }

        /// <summary>
        /// Public property to determine whether acetate layer can make the parent overlay resize itself
        /// </summary>
        public bool AllowAcetateToResizeParent
        {
            get
            {
                return _allowAcetateToResizeParent;
            }
            set
            {
                _allowAcetateToResizeParent = value;
            }
        }

        /// <summary>
        /// Configures the overlay based upon overlay options.
        /// </summary>
        /// <param name="opts">The options to adjust the overlay with.</param>
        public void Configure(OverlayOptions opts)
        {
            _configOptions = opts;

            if ((_configOptions & OverlayOptions.DisableSelection) > 0)
            {
                ClearSelection();
            }
        }

        /// <summary>
        /// Removes all stroke adorners, deselecting every group.
        /// </summary>
        public void ClearSelection()
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer != null)
                {
                    foreach (StrokeAdorner adorner in m_StrokeAdornerList)
                    {
                        adorner.Loaded -= new RoutedEventHandler(theStrokeAdorner_Loaded);
                        adorner.StopRecognition();
                        layer.Remove(adorner);
                    }
                }
                m_StrokeAdornerList.Clear();
            }
        }

        /// <summary>
        /// Enables or disables point filtering for new strokes.
        /// </summary>
        public void SetPointFilteringEnabled(bool enablePointFiltering)
        {
            _enablePointFiltering = enablePointFiltering;
        }

        /// <summary>
        /// Forces all following strokes into one group until turned off.
        /// </summary>
        public void ForceGrouping(bool forceGrouping)
        {
            _forceGrouping = forceGrouping;
            if (!forceGrouping)
            {
                _currGroup = null;
            }
        }

        /// <summary>
        /// Selects all strokes.
        /// </summary>
        public void SelectAllStrokes()
        {
            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
            {
                foreach (Group grp in strokesGroup.Values)
                {
                    if (!m_StrokeAdornerList[0].Groups.Contains(grp))
                        m_StrokeAdornerList[0].AddGroup(grp);
                }
                m_StrokeAdornerList[0].InvalidateVisual();
            }
        }

        /// <summary>
        /// This is being used only to display a temporary strokes during the recognition process.
        /// There is no point in changing this method to additionally accept the list of Points.
        /// </summary>
        public void AddStroke(Color color, double penWidth, Boolean isCalligraphic, Boolean isHighlighter, IEnumerable<InkPoint> inkPoints, Matrix matrix,
            DoubleCollection dashArray = null)
        {
            StreamDrawingState sds = _GetStreamState(-6);
            Color rgbColor = System.Windows.Media.Color.FromRgb(color.R, color.G, color.B);

            InkTool tool = new InkTool();
            if (isHighlighter)
            {
                tool = PolylineInkTool.CreateHighlighterForColor(rgbColor);
            }
            else
            {
                tool = new PolylineInkTool(rgbColor, (int)penWidth, isCalligraphic, false);
            }
            // Temporary strokes for recognition use the reserved stream id -6 and replay the
            // points as a full down-move-up sequence.
            PenContactDown(sds, -6, tool, inkPoints.First().PointData);
            foreach (InkPoint point in inkPoints)
            {
                PenContactMove(sds, -6, point.PointData);
            }
            PenContactUp(sds, -6, inkPoints.Last().PointData, false);

            // Opacity and dash pattern are applied after the stroke is finished, since
            // PenContactUp re-adds it to the canvas.
            sds.ActiveStroke.Opacity = color.A/255.0;
            if (sds.ActiveStroke is Ink && dashArray != null)
                (sds.ActiveStroke as Ink).DashArray = dashArray;
            sds.ActiveStroke.ApplyTransform(matrix);
        }

        /// <summary>
        /// Delete all stroke adorners and local strokes from the overlay.
        /// </summary>
        public void ClearAll()
        {
            // The loops run backwards because RemoveStroke and RemoveStrokeAdornerAndItsStrokes
            // remove items from the lists being walked.
            for (int i = m_StrokeAdornerList.Count - 1; i >= 0; --i)
            {
                RemoveStrokeAdornerAndItsStrokes(m_StrokeAdornerList[i]);
            }
            lock (_strokes)
            {
                for (int i = _strokes.Count - 1; i >= 0; --i)
                {
                    RemoveStroke(_strokes[i]);
                }
            }

            strokesGroup.Clear();
            activeGroups.Clear();
            _strokes.Clear();
            Children.Clear();
            // Stroke ids start again at 1 after clearing.
            _nextStrokeIndex = 0;
            CheckAndSendVisibleInkState();
        }

        /// <summary>
        /// Remove all strokes from the display and remove eventhandler from timer.
        /// </summary>
        public void Close()
        {
            if (IntPtr.Size < 8)
            {
                LogAnnotationInfo();
            }
            ClearAll();
            autoGroupTimer.Stop();
            detectFinishInkTimer.Stop();
            if (usageTrackingTimer != null)
            {
                usageTrackingTimer.Stop();
                usageTrackingTimer.Tick -= new EventHandler(OnUsageTrackingTimerEvent);
                usageTrackingTimer = null;
            }

            if (_flickTimer != null)
            {
                _flickTimer.Stop();
                _flickTimer.Tick -= _flickTimer_Tick;
                _flickTimer = null;
            }
        }

        /// <summary>
        /// Logs the information that indicates how many session that user started
        /// </summary>
        private void LogAnnotationInfo()
        {
            if (IntPtr.Size < 8)
            {
                Event evt = new Event(UTEnum.Events.PEN_SESSION_USER_COUNT, UTEnum.Methods.CLOCK_TICK);
                evt.push(UTEnum.Params.PEN_SESSION_USER_COUNT_APP_NAME, OverlayAppName);
                evt.push(UTEnum.Params.PEN_SESSION_USER_COUNT_ANNOTATION_COUNT, m_iUTAnnotationCounterLocal.ToString());
                evt.log();
            }
        }
        /// <summary>
        /// Logs the number of annotations made with each pen type
        /// </summary>
        public static void LogAnnotationPerPenTypeInfo()
        {

            int value = 0;
            // Plain
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Pen, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Pen");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }

            }
            // Calligraphic
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Calligraphic, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Calligraphic");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
            // Creative
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Creative, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Creative");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
            // Magic
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Magic, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Magic");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
            // Highlighter
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Highlighter, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Highlighter");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }

            // Edit
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.TextPen, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "TextPen");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }

            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Crayon, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Crayon");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.Paintbrush, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Paintbrush");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
            if (m_UTAnnotationsPerPenType.TryGetValue(PenTypes.ShapeRecognition, out  value))
            {
                if (value > 0)
                {
                    Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_PER_TOOL, UTEnum.Methods.COUNT);
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_TOOL_TYPE, "Shape");
                    evt1.push(UTEnum.Params.PEN_ANNOTATION_PER_TOOL_COUNT, value.ToString());
                    evt1.log();
                }
            }
        }

        /// <summary>
        /// Used to determine the current group id given by ink parser for a 
        /// specified stroke.
        /// </summary>
        /// <param name="stroke">Stroke whose ink parser group id is required.</param>
        /// <returns>ink parser Group id; returns -1 if group id for
        /// specified stroke is not found.</returns>
        public int GetGroupForStroke(InkBase stroke)
        {
            int intGroupId = -1;

            if (strokesGroup.ContainsKey(stroke))
            {
                intGroupId = strokesGroup[stroke].Id;
            }

            return intGroupId;
        }

        /// <summary>
        /// Used to retrieve the list of all strokes in active overlay 
        /// with each stroke's group Id in ascending order.
        /// </summary>
        public List<int> GetStrokeList()
        {
            List<int> strokesList = new List<int>();

            // Order by ascending order of stroke's group Id.
            var sortedStrokesGroup = from entry in strokesGroup orderby entry.Value.Id ascending select entry;

            foreach (var pair in sortedStrokesGroup)
            {
                strokesList.Add(pair.Key.Id);
            }
            return strokesList;
        }

        /// <summary>
        /// Mouse action happens globally in windows.
        /// Now used to pass to stroke adorner to determine if mouse down shoul cancel main menu's being open.
        /// </summary>
        /// <param name="point"></param>
        public void GlobalMouseDown(Point point, bool bIsActualMouseClick, bool bIsVelleVioToolbarClick = false)
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                m_StrokeAdornerList[0].GlobalMouseDown(point, bIsActualMouseClick, bIsVelleVioToolbarClick);
            }
        }

        /// <summary>
        /// Check if a adorner is undergo textrecognition then stop textrecognition
        /// </summary>
        public void StopTextRecognition()
        {
            if (m_StrokeAdornerList.Count > 0)
            {
                m_StrokeAdornerList[0].StopRecognition();
            }
        }

        /// <summary>
        /// Move ink in horizontal or vertical direction
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void MoveInk(double offsetX, double offsetY)
        {
            Matrix m = new Matrix();
            m.Translate(offsetX, offsetY);
            foreach (InkBase theStroke in Strokes)
            {
                theStroke.ApplyTransform(m);
            }

            // move adornders content too
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                adorner.MoveAdornedStrokes(offsetX, offsetY);
            }
        }

        /// <summary>
        /// Transforms all annotations in an overlay map, allowing it to transform across multiple displays.
        /// </summary>
        public void TransformAnnotations(Matrix mat)
        {
            foreach (InkBase theStroke in Strokes)
            {
                theStroke.ApplyTransform(mat);
            }
        }

        /// <summary>
        /// Moves each stroke's group back inside the page when the browser zoom changes.
        /// </summary>
        public void OnBrowserZoomChanged(double viewportX, double viewportY, double pageWidth, double pageHeight)
        {
            foreach (InkBase theStroke in Strokes)
            {
                Rect bounds = theStroke.GetTransformedBounds();
                double offsetX = 0;
                double offsetY = 0;

                // Each stroke is pushed back so it lies inside 0..pageWidth and 0..pageHeight
                // after adding the viewport offset. For example, with left 10, viewportX -30 and
                // no right overflow, it moves by +20.
                if (bounds.Left + viewportX < 0)
                {
                    offsetX = -bounds.Left - viewportX;
                }
                else if (bounds.Right + viewportX > pageWidth)
                {
                    offsetX = pageWidth - (bounds.Right + viewportX);
                }

                if (bounds.Top + viewportY < 0)
                {
                    offsetY = -bounds.Top - viewportY;
                }
                else if (bounds.Bottom + viewportY > pageHeight)
                {
                    offsetY = pageHeight - (bounds.Bottom + viewportY);
                }

                if (strokesGroup.ContainsKey(theStroke))
                {
                    Group grp = strokesGroup[theStroke];
                    // The offset is computed from one stroke but applied to that stroke's whole
                    // group. MoveSelectedStrokes also skips offsets of 3 px or less.
                    MoveSelectedStrokes(new Point(offsetX, offsetY), grp);
                }
            }
        }

        /// <summary>
        /// Helper function to get stroke by point
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        Group StrokeHitTest(Point point)
        {
            Group grp = null;
            IInputElement inputElement = InputHitTest(point);

            if (inputElement != this)
            {
                foreach (InkBase stroke in _strokes)
                {
                    if (stroke is Stamp)
                    {
                        if (((Stamp)stroke).GetImage() != inputElement)
                        {
                            continue;
                        }
                        // A stamp is matched by its image element; other strokes also need their
                        // own hit-test check.
                        grp = strokesGroup[stroke];
                        break;
                    }

                    foreach (UIElement element in stroke.Element)
                    {
                        if (inputElement == element && stroke.ValidateHitTest(point))
                        {
                            if (!strokesGroup.ContainsKey(stroke))
                            {
                                // A stroke that is hit before it has been given a group is
                                // completed here so it can be selected.
                                CompleteStroke(stroke);
                            }

                            if (!strokesGroup.ContainsKey(stroke))
                            {
                                break;
                            }

                            grp = strokesGroup[stroke];
                            break;
                        }
                    }
                }
            }
            return grp;
        }

        /// <summary>
        /// Handle high resolution input stream tracking (contact up)
        /// </summary>
        protected virtual bool OnContactUp(int hWnd, int contactId, Point pt, Size size)
        {
            Point ptTransform = _ConvertToLocal(hWnd, pt);
            InklayerSBInkEnd(contactId, ptTransform, size);

            return true;
        }

        /// <summary>
        /// Handle high resolution input stream tracking (contact move)
        /// </summary>
        protected virtual bool OnContactMove(int hWnd, int contactId, Point pt, Size size)
        {
            Point ptTransform = _ConvertToLocal(hWnd, pt);
            InklayerSBInkMove(contactId, ptTransform, size);

            return true;
        }
        /// <summary>
        /// Handle high resolution input stream tracking (contact down)
        /// </summary>
        protected bool OnContactDown(int hWnd, int contactId, Point pt, Size size)
        {
            try
            {
                Point ptTransform = _ConvertToLocal(hWnd, pt);
                InklayerSBInkStart(contactId, ptTransform, size);
            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Check for whether all stream drawing actions are completed
        /// </summary>
        private bool ContactShouldBeIgnored()
        {
            foreach (StreamDrawingState sds in _drawingStates.Values)
            {
                if (sds.ContactDown || sds.IsDragging)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perform actions on contact down event
        /// </summary>
        public void InklayerSBInkStart(int contactId, Point point, Size size)
        {
            // While a marquee rectangle is active, every contact except the one that started it is
            // ignored. The same rule applies in the move and end handlers.
            if (m_bMarqueeMode && m_MarqueeSelectionRect != null && contactId != m_MarqueeContactId)
            {
                return;
            }

            StreamDrawingState sds = _GetStreamState(contactId);

            // A contact-down outside the viewport is not drawn. It is replayed as a left
            // mouse-down at the screen point, and the stream proxies its later moves and ups to
            // the mouse. Contact id -8 never starts proxying.
            if (!_viewportManager.InViewPort(point))
            {
                // turn off proxing, VelleVioUserControl is briefly visible when executing shortcut.
                // We'll hide it once more by turning on proxy and then sending a mouse-down which causes VelleVioUserControl to hide.
                point = PointToScreen(point);
                if (ToolChanger != null && contactId != -8)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTDOWN, point);
                    sds.StartProxying();
                }
                return;
            }

            // With no tool source or no tool for the pointer, the contact falls back to the
            // selection tool.
            InkTool inkTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;

            sds.LastValidMove = new Point(point.X, point.Y);

            if (inkTool == null)
            {
                inkTool = new SelectionTool();
            }
            else if ((_configOptions & OverlayOptions.StampTraceOnly) > 0 && inkTool is StampInkTool)
            {
                // In stamp-trace-only mode the stamp tool is replaced by its renderable tool, so
                // the contact draws a trace instead of placing an image.
                inkTool = ((inkTool as StampInkTool) as CustomInkTool).GetRenderableTool(false);
            }
            else if ((_configOptions & OverlayOptions.CustomTraceOnly) > 0 && inkTool is CustomInkTool)
            {
                // Custom tools can't modify stroke state, because otherwise they would include
                // policy for how things are traced.  That's wrong because it shouldn't be up to the
                // individual tools to decide when tracing is suppressed.
                inkTool = (inkTool as CustomInkTool).GetRenderableTool(true);
            }

            if (inkTool != null)
            {
                ToolType contactToolType = inkTool.ToolType;

                switch (contactToolType)
                {
                    case ToolType.Stamp:
                        HandleStampContactDown(sds, inkTool, point);
                        break;
                    case ToolType.Select:
                        StrokeControlButtonType hitType = StrokeAdornerHitTest(point, contactId);
                        // A hit on the recognition result's static area is handled like a hit on
                        // ink, using the first selected group. Any other adorner button only marks
                        // a possible button click, which is resolved on contact-up.
                        if (hitType == StrokeControlButtonType.None || hitType == StrokeControlButtonType.RecognitionResultStaticArea)
                        {
                            Group hitGroup = null;

                            // use first selected group to hittest
                            if (hitType == StrokeControlButtonType.RecognitionResultStaticArea && m_StrokeAdornerList.Count > 0 &&
                                m_StrokeAdornerList[0].Groups.Count > 0)
                            {
                                hitGroup = m_StrokeAdornerList[0].Groups[0];
                            }

                            if (hitGroup == null)
                            {
                                hitGroup = StrokeHitTest(point);
                            }

                            if ((_configOptions & OverlayOptions.SwipeGesturesOnly) > 0)
                            {
                                // Do not track gestures on ink or when a dragging operation is already occurring.
                                if ((hitGroup != null && (_configOptions & OverlayOptions.FullTraceThreshold) > 0) || hitGroup == null)
                                {
                                    if (!ContactShouldBeIgnored())
                                    {
                                        sds.BeginGestureDetect(point);
                                    }
                                }
                            }

                            // A tap on empty space starts the marquee in marquee mode. Otherwise
                            // it switches the stream to the select tool so focus can move to the
                            // window underneath.
                            if (hitGroup == null && hitType != StrokeControlButtonType.RecognitionResultStaticArea)
                            {
                                if (m_bMarqueeMode)
                                {
                                    m_marqueeMsgBox.Close();
                                    // capture contact for marquee selection
                                    m_MarqueeContactId = contactId;
                                    StartMarqueeSelection(point);
                                }
                                else if (ToolChanger != null)
                                {
                                    // proxy selection tool as a mouse event so focus window changes can occur

                                    bool isTransparent = false;
                                    if (parentWindow != null)
                                    {
                                        IntPtr hwnd = new WindowInteropHelper(parentWindow).EnsureHandle();
                                        isTransparent = NativeInterop.GetInstance().GetWindowLong(hwnd, -21) == 4;
                                    }


                                    if (!isTransparent)
                                    {
                                        // TransparentLayer area goes through selection tool
                                        ToolChanger.SetToolForInputStream(contactId, ToolType.Select, 0, new Color(), false);
                                        bool bUseColoredBackground = false;
                                        SolidColorBrush bkBrush = this.Background as SolidColorBrush;
                                        if (bkBrush != null)
                                        {
                                            Color colorBack = bkBrush.Color;
                                            if (colorBack.A != 0)
                                            {
                                                bUseColoredBackground = true;
                                            }
                                        }
                                        // When the background is not fully transparent, the mouse
                                        // is also set to select, because this layer would
                                        // otherwise catch it.
                                        if (bUseColoredBackground)
                                        {
                                            ToolChanger.SetSBSDKTool(InputType.Mouse, ToolType.Select, 0, new Color(), false);
                                        }
                                    }
                                }
                                
                                sds.ToolTypeOfPreviousContact = inkTool.ToolType;
                                return;
                            }

                            // Dragging a hit group starts immediately unless FullTraceThreshold is
                            // set.
                            if ((_configOptions & OverlayOptions.FullTraceThreshold) == 0)
                            {
                                sds.StartDragging(point, hitGroup);
                            }
                        }
                        else
                        {
                            sds.PotentialAdornerClick = true;
                        }

                        break;
                    case ToolType.Erase:
                        EraserAdorner adorner;

                        // create the eraser adorner
                        if (_eraserAdorners.ContainsKey(contactId))
                        {
                            adorner = _eraserAdorners[contactId];
                        }
                        else
                        {
                            adorner = new EraserAdorner(this, contactId);
                            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                            if (layer != null) layer.Add(adorner);
                            _eraserAdorners.Add(contactId, adorner);
                        }

                        ClearSelection();
                        // A contact size from the board overrides the eraser size, but only in
                        // "eraser" mode.
                        if (size != Size.Empty && (inkTool as EraserInkTool).Mode == "eraser")
                        {
                            (inkTool as EraserInkTool).EraserSize = (int)Math.Max(size.Width, size.Height);
                        }
                        // The adorner draws at the tool size divided by DisplayDPI. For example, a
                        // size of 60 at a DisplayDPI of 1.5 gives a 40-unit circle.
                        adorner.EraserWidth = (int)((inkTool as EraserInkTool).EraserSize / DisplayDPI);
                        adorner.CurrentPoint = point;

                        List<InkBase> strokes = sds.StartErasing(_strokes, point, inkTool, DisplayDPI);
                        
                        if (strokes != null)
                        {
                            UpdateInkDisplayElememts(strokes);
                            AddToModifiedStrokes(strokes);
                        }
                        if (IsForTextRecognition)
                            detectFinishInkTimer.IsEnabled = false;
                        
                        break;
                    default:
                        PenContactDown(sds, contactId, inkTool, point);
                        break;
                }
            }
            // Recorded so that the next move or up on this stream can tell that a pen or eraser
            // stroke was just in progress.
            sds.ToolTypeOfPreviousContact = inkTool.ToolType;
        }

        /// <summary>
        /// Perform actions when touch down meets a stamp (or image) tool
        /// </summary>
        private void HandleStampContactDown(StreamDrawingState state, InkTool tool, Point point)
        {
            // Get the Image pointed to by the currently selected StampInkTool
            ImageSource stampToApply = (tool as StampInkTool).ImageSource;
            if (stampToApply != null)
            {
                // When the intkTool is a StampInkTool, we always have access to a TransformedBitmap
                TransformedBitmap image = stampToApply as TransformedBitmap;
                if (image != null)
                {
                    // We add the image to a canvas instead of directly to the overlay, so that we can continue to perform
                    // transformations on it.
                    Image displayImage = new Image();
                    displayImage.Stretch = Stretch.Fill;
                    displayImage.Source = image;
                    displayImage.Width = image.Width;
                    displayImage.Height = image.Height;

                    Point locationToAdd = new Point(point.X - (displayImage.Width/2), point.Y - (displayImage.Height/2));

                    Canvas.SetLeft(displayImage, locationToAdd.X);
                    Canvas.SetTop(displayImage, locationToAdd.Y);
                    Children.Add(displayImage);

                    Stamp stroke = new Stamp(displayImage, locationToAdd.X, locationToAdd.Y);
                    AddStamp(stroke);

                    HandleWindowExpansion(state, point, true);
                }
            }
        }

        /// <summary>
        /// Perform actions when contact down meets a pen
        /// </summary>
        private void PenContactDown(StreamDrawingState state, int contactId, InkTool tool, Point point)
        {
            InkTool tool2 = tool;
            BrushPatternMap pattern = _toolSource.GetPatternMap(contactId);
            if (tool is CustomInkTool)
            {
               tool2 =  (tool as CustomInkTool).GetRenderableTool(false);
            }
            InkBase currentStroke = state.StartDrawing(contactId, tool2, point, _enablePointFiltering, pattern);

            if (currentStroke != null && currentStroke.Element != null)
            {
                // Starting a new stroke drops any selection.
                ClearSelection();
                // Interlocked keeps ids unique even if stroke creation moves off the UI thread.
                // The first stroke gets id 1.
                currentStroke.Id = Interlocked.Increment(ref _nextStrokeIndex);

                _strokes.Add(currentStroke);
                currentStroke.AddToCanvas(this);

                if (InkPointAdded != null)
                {
                    InkPointAdded(this, new InkPointEventArgs(point));
                }
                _IsPenContactDown = true;
                if (IsForTextRecognition && _ResetFinishTimerAfterErase)
                {
                    _ResetFinishTimerAfterErase = false;
                    detectFinishInkTimer.Interval = TimeSpan.FromMilliseconds(700);            
                }
            }
        }

        /// <summary>
        /// Determine "movingDirection"--whether the window should be expanding in any direction and the ratio of that expansion.
        /// This will be based upon a multitude of factors, including the physical proximity of the contact to the edge of the VelleVioLayer as well as oif the contact's relative movement.
        /// </summary>
        /// <param name="points">Input device points, as gathered by StreamDrawingState</param>
        /// <param name="lastPoint">Last point</param>
        /// <param name="allowSingleContactExpansion">Controls if expansion logic should accept just a single point, as we may not care about the contact path (dragging)</param>
        /// <param name="windowExpansionFactor">How fast the window should expand.  This numeric variable will speed up/slow down the expansion speed.  It is based upon how fast the input device is moving.</param>
        /// <returns>Expansion Location</returns>
        private ExpansionRelativeLocation PredictWindowExpansion(Queue<Point> points, Point lastPoint, bool allowSingleContactExpansion, out int windowExpansionFactor)
        {
            // With no queued points and no single-contact expansion there is nothing to measure,
            // so no expansion is requested and the factor is 1.
            if ((points == null || points.Count == 0) && !allowSingleContactExpansion)
            {
                windowExpansionFactor = 1;
                return ExpansionRelativeLocation.None;
            }

            ExpansionRelativeLocation newMoveDirection = ExpansionRelativeLocation.None;

            // With single-contact expansion, the velocity is measured from lastPoint to itself, so
            // it is always zero. Only the edge position then decides the direction.
            Point oldPoint = allowSingleContactExpansion ? lastPoint : points.Peek();

            // Scales the displacement by how full the point queue is. For example, 10 queued
            // points give a multiplier of 0.5, so a 200 px move counts as a velocity of 100.
            double multiplier = points.Count/20.0;
            double xvelocity = (lastPoint.X - oldPoint.X)*multiplier;
            double yvelocity = (lastPoint.Y - oldPoint.Y)*multiplier;

            // East edge band is 20 px from the right. A queue of exactly 2 points also counts as
            // moving east, even with no velocity.
            if (lastPoint.X > ActualWidth - 20) // east
            {
                if ((xvelocity > 0 || points.Count == 2) || allowSingleContactExpansion)
                {
                    newMoveDirection = ExpansionRelativeLocation.NorthEast;
                }
            }
            else if (lastPoint.X < 20 && (xvelocity < 0 || allowSingleContactExpansion)) // west
            {
                newMoveDirection = ExpansionRelativeLocation.NorthWest;
            }

            // The south band is 65 px tall, wider than the 20 px bands used for the other edges.
            if (lastPoint.Y > (ActualHeight - 65)) // south
            {
                if (yvelocity > 0 || allowSingleContactExpansion)
                {
                    // The south direction combines with an east or west result into a diagonal;
                    // otherwise it stays plain South.
                    newMoveDirection = newMoveDirection == ExpansionRelativeLocation.NorthWest ? ExpansionRelativeLocation.SouthWest : newMoveDirection == ExpansionRelativeLocation.NorthEast ? ExpansionRelativeLocation.SouthEast : ExpansionRelativeLocation.South;
                }
            }
            else if(lastPoint.Y < 20 && (yvelocity < 0 || allowSingleContactExpansion)) // north
            {
                // The north direction combines with an east or west result into the
                // "ModeWithYExpansion" variants; otherwise it stays plain North.
                newMoveDirection = newMoveDirection == ExpansionRelativeLocation.NorthWest ? ExpansionRelativeLocation.NorthWestModeWithYExpansion : newMoveDirection == ExpansionRelativeLocation.NorthEast ? ExpansionRelativeLocation.NorthEastModeWithYExpansion : ExpansionRelativeLocation.North;
            }

            windowExpansionFactor = 1;
            if (newMoveDirection != ExpansionRelativeLocation.North && newMoveDirection != ExpansionRelativeLocation.South)
            {
                // Horizontal speed factor: 2 plus one step per 50 units of velocity. For example,
                // an xvelocity of 100 gives 2 + 2 = 4. The result is at least 2, so the zero check
                // below never fires.
                windowExpansionFactor = 2 + (int)(Math.Abs(xvelocity) / 50);
                if (windowExpansionFactor == 0)
                    windowExpansionFactor = 1;
            }

            if (newMoveDirection != ExpansionRelativeLocation.NorthEast && newMoveDirection != ExpansionRelativeLocation.NorthWest)
            {
                // Vertical speed factor: 1 plus one step per 50 units. It replaces the horizontal
                // factor only when it is larger. For example, a yvelocity of 160 gives 4, which
                // beats 2.
                int tmpWindowExpansionFactor = 1 + (int)(Math.Abs(yvelocity) / 50);
                if (tmpWindowExpansionFactor == 0)
                {
                    tmpWindowExpansionFactor = 1;
                }
                else if (tmpWindowExpansionFactor > windowExpansionFactor)
                {
                    windowExpansionFactor = tmpWindowExpansionFactor;
                }
            }

            return newMoveDirection;
        }

        /// <summary>
        /// Handles updating the InkDispla Object if the stroke is not a Stamp. Stamps are being removed from the canvas.
        /// </summary>
        /// <param name="modifiedStrokes"> the list holds those strokes that has been modified.This method works on those strokes</param>
        private void UpdateInkDisplayElememts(List<InkBase> modifiedStrokes)
        {
            List<UIElement> oldElement = null;

            foreach (InkBase stroke in modifiedStrokes)
            {
                // if the stroke is a Stamp(or a image) then we just remove from the canvas
                if (stroke is Stamp)
                {
                    // Erased stamps are only taken off the canvas here. They are removed from the
                    // stroke list in SplitInkAnnotations.
                    stroke.RemoveFromCanvas(this, false);
                    continue;
                }
                // Else; perform ink manipulations and inject the brush back to the Canvas if the brush should be
                oldElement = new List<UIElement>(stroke.Element);
                if (stroke.RedrawPath())
                {
                    // The redrawn stroke keeps its position in the drawing order by reusing the
                    // index of its old first element.
                    int zIndexOfStroke = oldElement != null && oldElement.Count > 0 
                                            ? Children.IndexOf(oldElement.ElementAt<UIElement>(0)) 
                                            : -1;

                    // remove from canvas
                    foreach (UIElement e in oldElement)
                    {
                        Children.Remove(e);
                    }
                    // add to canvas
                    stroke.InsertToCanvas(this, zIndexOfStroke);
                }
            }
        }


        /// <summary>
        /// Make all strokes in a group visually move a certain offset.
        /// </summary>
        private void MoveSelectedStrokes(Point ptOffset, params Group[] groupsToMove)
        {
            if (groupsToMove == null || groupsToMove.Length == 0) return;

            // Offsets of 3 or less are ignored, so small jitter does not move strokes, but the
            // adorner is still redrawn.
            if (ptOffset.GetApproxLength() > 3)
            {
                double offsetX = ptOffset.X;
                double offsetY = ptOffset.Y;

                Rect rcTmp = Rect.Empty;
                foreach (Group g in groupsToMove)
                {
                    // The groups are clamped together by their joint bounds, so a multi-group drag
                    // keeps its layout.
                    if (rcTmp.IsEmpty) rcTmp = g.Bounds;
                    else rcTmp.Union(g.Bounds);
                }

                WillStrokeBeMovedOut(rcTmp, ref offsetX, ref offsetY);
                Matrix m = new Matrix();
                m.Translate(offsetX, offsetY);
                foreach (Group g in groupsToMove)
                {
                    foreach (InkBase s in g.Strokes)
                    {
                        s.ApplyTransform(m);
                    }
                }
            } // End if

            if (m_StrokeAdornerList.Count > 0)
            {
                m_StrokeAdornerList[0].InvalidateVisual();
            }
        }

        /// <summary>
        /// Returns true if the given point lies within the bounds of the control.
        /// </summary>
        public bool InViewPort(Point point)
        {
            if (Double.IsNaN(ActualWidth) ||
                Double.IsNaN(ActualHeight) ||
                ActualHeight == 0 ||
                ActualWidth == 0)
            {
                return false;
            }
            return (point.X < ActualWidth && point.Y < ActualHeight && point.X >= 0 && point.Y >= 0);
        }

        /// <summary>
        /// Handles ContactMove action
        /// </summary>
        public void InklayerSBInkMove(int contactId, Point point, Size size)
        {
            // Capture all points in marquee selection
            if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
            {
                if (contactId != m_MarqueeContactId)
                {
                    return;
                }
            }

            InkTool inkTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;
            StreamDrawingState sds = _GetStreamState(contactId);

            if (inkTool == null)
            {
                inkTool = new SelectionTool();
            }

            if ((_configOptions & OverlayOptions.StampTraceOnly) > 0 && inkTool is StampInkTool)
            {
                inkTool = ((inkTool as StampInkTool) as CustomInkTool).GetRenderableTool(false);
            }
            else if (inkTool.ToolType == ToolType.Custom && inkTool is CustomInkTool)
            {
                inkTool = (inkTool as CustomInkTool).GetRenderableTool(false);
            }

            if (sds.ProxyingStreamToMouse)
            {
                // Forward stylus data to mouse filter
                point = PointToScreen(point);
                if (ToolChanger != null)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_MOVE, point);
                }
                return;
            }

            if (!_viewportManager.InViewPort(point))
            {
                ToolType contactToolType = inkTool.ToolType;
                if (contactToolType == ToolType.Pen || contactToolType == ToolType.Highlighter || contactToolType == ToolType.Erase)
                {
                    // Pen, highlighter and eraser contacts that leave the viewport are ended here
                    // with a NaN point. PenContactUp then falls back to the stroke's last recorded
                    // point.
                    InklayerSBInkEnd(contactId, new Point(double.NaN, double.NaN), Size.Empty);
                }
            }
            sds.LastValidMove = new Point(point.X, point.Y);

            switch (inkTool.ToolType)
            {
                case ToolType.Select:
                    // These cases result from adding a pen stroke immediately followed-by a Selection stroke (a touch and then a tap).
                    if (sds.ToolTypeOfPreviousContact == ToolType.Pen || sds.ToolTypeOfPreviousContact == ToolType.Highlighter)
                    {
                        PenContactMove(sds, contactId, point);
                        return;
                    }

                    // Need to track adorner button click that may turn into scroll
                    if (sds.PotentialAdornerClick)
                    {
                        if (StrokeAdornerHitTest(point, contactId) == StrokeControlButtonType.None)
                        {
                            sds.PotentialAdornerClick = false;
                        }
                    }
                    else if (sds.IsDragging)
                    {
                        // continue drag
                        Point ptOffset = sds.ContinueDragging(point);
                        // Drags of zero offset, or drags with OverlayNoDrag set, leave the strokes
                        // in place.
                        if ((ptOffset.X != 0 || ptOffset.Y != 0) && (_configOptions & OverlayOptions.OverlayNoDrag) == 0)
                        {
                            // Dragging a selected group moves the whole selection with it;
                            // dragging an unselected group moves only that group.
                            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(sds.DraggingGroup))
                            {
                                MoveSelectedStrokes(ptOffset, m_StrokeAdornerList[0].Groups.ToArray());
                            }
                            else
                            {
                                MoveSelectedStrokes(ptOffset, sds.DraggingGroup );
                            }
                        }
                    }
                    else if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
                    {
                        Rect rc = UpdateDragSelectionRect(m_StartPt, point);
                        m_bStrokeSelected = CheckStrokesIntersects(rc);
                    }
                    else
                    {
                        // track gestures
                        sds.GestureContinue(point);
                    }

                    break;
                case ToolType.Pen:
                case ToolType.Highlighter:
                case ToolType.Custom:
                    // A stream that was erasing ignores pen moves after a tool switch. Its erase
                    // is finished on contact-up.
                    if (sds.ToolTypeOfPreviousContact == ToolType.Erase)
                    {
                        return;
                    }

                    PenContactMove(sds, contactId, point);

                    break;
                case ToolType.Erase:
                    // These cases result from adding a pen stroke immediately followed-by a Erase stroke (a touch and then a tap).
                    if (sds.ToolTypeOfPreviousContact == ToolType.Pen || sds.ToolTypeOfPreviousContact == ToolType.Highlighter)
                    {
                        PenContactMove(sds, contactId, point);
                        return;
                    }

                    if (sds.ContactDown)
                    {
                        // update adorner
                        if (_eraserAdorners.ContainsKey(contactId))
                        {
                            EraserAdorner adorner = _eraserAdorners[contactId];
                            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                            if (adorner != null && layer != null)
                            {
                                adorner.CurrentPoint = point;
                                // the adorner must be cleared before starting erasing, if we have not yet met this condition, don't show it
                                adorner.ErasingStarted = sds.EraserThresholdMet;
                                if (size != Size.Empty && (inkTool as EraserInkTool).Mode == "eraser")
                                {
                                    adorner.EraserWidth = (int)(Math.Max(size.Width, size.Height) / DisplayDPI);
                                }
                                layer.Update(this);
                            }
                        }
                        // Points collected before the threshold is met are queued. Once
                        // CanStartEraser passes, all queued points are applied in one batch.
                        if (!sds.EraserThresholdMet)
                        {
                            if (sds.CanStartEraser(point))
                            {
                                bool finished = false;
                                while (!finished)
                                {
                                    List<InkBase> removedStroke = sds.ApplyPendingEraserPoint(out finished);
                                    if (removedStroke != null)
                                    {
                                        UpdateInkDisplayElememts(removedStroke);
                                        AddToModifiedStrokes(removedStroke);
                                    }
                                }
                            }
                        }
                        else
                        {
                            Size eraserSize = new Size();
                            // The tool's size is used unless the board reports a contact size in
                            // "eraser" mode. If both are zero, the contact size is used as-is.
                            if (size == Size.Empty || (inkTool as EraserInkTool).Mode != "eraser")
                            {
                                int eraserSizeInt = (inkTool as EraserInkTool).EraserSize;
                                eraserSize.Width = eraserSizeInt;
                                eraserSize.Height = eraserSizeInt;
                            }
                            if (eraserSize.Width == 0 && eraserSize.Height == 0)
                            {
                                eraserSize.Width = size.Width;
                                eraserSize.Height = size.Height;
                            }
                            List<InkBase> strokes = sds.ContinueErasing(point, eraserSize, DisplayDPI);
                            if (strokes != null)
                            {
                                UpdateInkDisplayElememts(strokes);
                                AddToModifiedStrokes(strokes);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            sds.ToolTypeOfPreviousContact = inkTool.ToolType;

        }
        /// <summary>
        /// Calculates whether the features requiring expansion need to take place.  If so, authorization is requested from the VelleVioLayer containing window.
        /// </summary>
        private void HandleWindowExpansion(StreamDrawingState state, Point point, bool allowSingleContactExpansion = false)
        {

            if (_allowAcetateToResizeParent)
            {
                int expandFactor;
                ExpansionRelativeLocation moveDirection = PredictWindowExpansion(state.MostRecentPoints, point, allowSingleContactExpansion, out expandFactor);

                // The event fires only when a subscriber exists and the direction survives
                // ShouldPreventExpansion. A None direction is always suppressed.
                if (OverlayWindowResizeNeeded != null && !ShouldPreventExpansion(state, ref moveDirection))
                {
                    OverlayWindowResizeNeeded(this, new ParentWindowResizeNeededEventArgs(moveDirection, expandFactor));
					// Tells the stream state that an expansion was requested for this contact.
					state.IsUntransformedPointNeeded = true;
                }
            }
        }

        /// <summary>
        /// Perform actions on contact moves to a new position when contact is pen
        /// </summary>
        private void PenContactMove(StreamDrawingState state, int contactId, Point point)
        {
            bool reDraw = false;
            if (state.ContinueAction(contactId, point, out reDraw))
            {
                HandleWindowExpansion(state, point);
            }

            if (reDraw)
            {
                if (state.ActiveStroke != null && state.ActiveStroke.Element != null)
                {
                    state.ActiveStroke.AddToCanvas(this);
                }
            }

            if (InkPointAdded != null)
            {
                InkPointAdded(this, new InkPointEventArgs(point));
            }
        }

        /// <summary>
        /// Determines whether preventing window expansion is possible or not.
        /// This method is also responsible for translating window expansion requests.  
        /// If a contact should be expanding in a certain direction, but we need to prevent it due to the StreamDrawingState information, then we attempt
        /// to translate the direction into something that makes sense.
        /// </summary>
        /// <param name="state">Contact state</param>
        /// <param name="movingDirection">Move direction</param>
        /// <returns>true if the window expansion should be prevented, false otherwise</returns>
        private bool ShouldPreventExpansion(StreamDrawingState state, ref ExpansionRelativeLocation movingDirection)
        {
            if (movingDirection == ExpansionRelativeLocation.None)
            {
                return true;
            }
            // PreventMoveDueToExpansion is set while the batched stylus points of one event are
            // being replayed. During that time any request that would grow west or north is
            // dropped or reduced to its east or south part.
            if (state.PreventMoveDueToExpansion)
            {
                switch (movingDirection)
                {
                    case ExpansionRelativeLocation.NorthWest:
                    case ExpansionRelativeLocation.North:
                    case ExpansionRelativeLocation.NorthWestModeWithYExpansion:
                        return true;
                    case ExpansionRelativeLocation.SouthWest:
                        // SouthWest loses its west part and becomes South.
                        movingDirection = ExpansionRelativeLocation.South;
                        return false;
                    case ExpansionRelativeLocation.NorthEastModeWithYExpansion:
                        // NorthEastModeWithYExpansion loses its north part and becomes plain
                        // NorthEast.
                        movingDirection = ExpansionRelativeLocation.NorthEast;
                        return false;
                }
            }
            return false;
        }

        private void AddToModifiedStrokes(IEnumerable<InkBase> strokes)
        {
            if (strokes == null)
                return;
            foreach(InkBase i in strokes)
                _modifiedStrokes.Add(i);
        }

        /// <summary>
        /// Check if any stroke Adorner's button has been hit
        /// </summary>
        /// <param name="point"></param>
        /// <returns>Type of button that are hit by the point</returns>
        private StrokeControlButtonType StrokeAdornerButtonAction(Point point)
        {
            foreach (StrokeAdorner adorner in m_StrokeAdornerList)
            {
                StrokeControlButtonType hitType = adorner.AdornerButtonsHitTest(TranslatePoint(point, adorner));
                if (hitType == StrokeControlButtonType.InsertAsText)
                {
                    adorner.OnInsertStrokesAsText(InsertAsTextOptionType.UserTapOnInsertAsText);
                    return StrokeControlButtonType.InsertAsText;
                }
                if (hitType == StrokeControlButtonType.Delete)
                {
                    adorner.OnDeleteStrokes();
                    return StrokeControlButtonType.Delete;
                }

                if ( hitType == StrokeControlButtonType.Cut)
                {
                    adorner.OnCutStrokes();
                    return StrokeControlButtonType.Cut;
                }

                if (hitType == StrokeControlButtonType.SelectMultiple)
                {
                    adorner.BeginMarqueeSelect();
                    return StrokeControlButtonType.SelectMultiple;
                }

                if (hitType == StrokeControlButtonType.ContextMenu)
                {
                    BeginMarqueeSelect();
                    return StrokeControlButtonType.ContextMenu;
                }

                if (hitType == StrokeControlButtonType.RecognitionResultDynamicArea)
                {
                    adorner.ClickContextMenuHandle();
                    return StrokeControlButtonType.RecognitionResultDynamicArea;
                }

                if (hitType == StrokeControlButtonType.RecognitionResultStaticArea)
                {
                    // isolate from any pass-through from _resultButton
                    return StrokeControlButtonType.RecognitionResultStaticArea;
                }
            }
            return StrokeControlButtonType.None;
        }

        private void TapDetected(GestureInfo info)
        {
            GestureInfo matchGesture = null;
            lock (_pendingTapGestures)
            {
                foreach (GestureInfo gesture in _pendingTapGestures)
                {
                    // look for a match (regular tap)
                    if (info.PtEnd.Timestamp.Subtract(gesture.PtEnd.Timestamp).TotalMilliseconds < 200 &&
                        Math.Abs(gesture.PtEnd.Point.Y - info.PtEnd.Point.Y) < 1.5 * _boardPixelDensity &&
                        Math.Abs(gesture.PtEnd.Point.X - info.PtEnd.Point.X) < 1.5 * _boardPixelDensity)
                    {
                        // Removing from the list inside the foreach is followed directly by break,
                        // so the enumeration never continues after the change.
                        _pendingTapGestures.Remove(gesture);
                        matchGesture = new GestureInfo { GestureType = GestureType.DoubleSingleTap, PtStart = gesture.PtStart, PtEnd = info.PtEnd };
                        break;
                    }
                    // look for a match (long tap)
                    else if (info.PtEnd.Timestamp.Subtract(gesture.PtEnd.Timestamp).TotalMilliseconds < 800 &&
                        Math.Abs(gesture.PtEnd.Point.Y - info.PtEnd.Point.Y) < 7 * _boardPixelDensity &&
                        Math.Abs(gesture.PtEnd.Point.X - info.PtEnd.Point.X) < 50 * _boardPixelDensity) // make this a wide domain since its a single sided pen width fudge fraction applied later
                    {
                        _pendingTapGestures.Remove(gesture);
                        matchGesture = new GestureInfo { GestureType = GestureType.DoubleLongSingleTap, PtStart = gesture.PtEnd, PtEnd = info.PtEnd };
                        break;
                    }
                }
                if (matchGesture != null)
                {
                    if (SingleTouchGesture != null)
                    {
                        SingleTouchGesture(this, new GestureEventArgs(matchGesture.GestureType, matchGesture.PtStart.Point, matchGesture.PtEnd.Point));
                    }
                }
                else // add initial single tap to pending list
                {
                    // An unmatched tap waits in the pending list. The gesture timer raises it as a
                    // plain tap after 800 ms.
                    _pendingTapGestures.Add(info);
                }
            }

            // The 20 ms timer runs only while a tap is pending.
            _gestureDetectTimer.IsEnabled = _pendingTapGestures.Count > 0;
        }

        private DispatcherTimer _gestureDetectTimer;

        /// <summary>
        /// After try to convert two single tap into one double tap, the unmatched touch gesture needs to be sent.
        /// </summary>
        private void _gestureDetectTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            lock (_pendingTapGestures)
            {
                for (int i = 0; i < _pendingTapGestures.Count; ++i)
                {
                    GestureInfo gesture = _pendingTapGestures[i];
                    // Pending taps older than 800 ms are raised as themselves. The index is
                    // stepped back because the list shrank.
                    if (now.Subtract(gesture.PtEnd.Timestamp).TotalMilliseconds > 800)
                    {
                        _pendingTapGestures.Remove(gesture);
                        if (SingleTouchGesture != null)
                        {
                            SingleTouchGesture(this, new GestureEventArgs(gesture.GestureType, gesture.PtStart.Point, gesture.PtEnd.Point));
                        }
                        --i;
                    }
                }
            }
            _gestureDetectTimer.IsEnabled = _pendingTapGestures.Count > 0;
        }

        /// <summary>
        /// Handles ContactUp action
        /// </summary>
        public void InklayerSBInkEnd(int contactId, Point point, Size size)
        {
            // Capture all points in marquee selection
            if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
            {
                if (contactId != m_MarqueeContactId)
                {
                    return;
                }
            }

            InkTool inkTool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;
            StreamDrawingState sds = _GetStreamState(contactId);

            if (sds.ProxyingStreamToMouse)
            {
                // Forward stylus data to mouse filter
                point = PointToScreen(point);
                System.Drawing.Point drPoint = new System.Drawing.Point((int)point.X, (int)point.Y);
                if (ToolChanger != null)
                {
                    ToolChanger.SendMouseInput(SendInputUtils.MouseEventFlags.MOUSEEVENTF_LEFTUP, drPoint);
                }
                sds.FinishProxying();
                return;
            }


            // Work out whether the point is NaN before clamping. InklayerSBInkMove passes (NaN,
            // NaN) to end a stroke that left the viewport. Clamping does not change NaN, because
            // every comparison with NaN is false.
            var ptUp = (double.IsNaN(point.X) || double.IsNaN(point.Y));

            // Clamp the up point to 0..Width and 0..Height so an ended stroke never lands outside
            // the canvas. When Width or Height is NaN (auto-sized), only the lower bound of 0 is
            // applied.
            if (!Double.IsNaN(this.Width) && point.X >= this.Width)
            {
                point.X = this.Width;
            }
            else if (point.X < 0)
            {
                point.X = 0;
            }

            if (!Double.IsNaN(this.Height) && point.Y >= this.Height)
            {
                point.Y = this.Height;
            }
            else if (point.Y < 0)
            {
                point.Y = 0;
            }


            if (inkTool == null)
            {
                inkTool = new SelectionTool();
            }

            if ((_configOptions & OverlayOptions.StampTraceOnly) > 0 && inkTool is StampInkTool)
            {
                inkTool = ((inkTool as StampInkTool) as CustomInkTool).GetRenderableTool(false);
            }
            else if (inkTool.ToolType == ToolType.Custom && inkTool is CustomInkTool)
            {
                inkTool = (inkTool as CustomInkTool).GetRenderableTool(false);
            }

            ToolType contactToolType = inkTool.ToolType;

            switch (contactToolType)
            {
                case ToolType.Select:
                    if (sds.ToolTypeOfPreviousContact == ToolType.Pen || sds.ToolTypeOfPreviousContact == ToolType.Highlighter)
                    {
                        PenContactUp(sds, contactId, point);
                        return;
                    }

                    StrokeControlButtonType hitType = StrokeAdornerHitTest(point, contactId);
                    // An adorner button fires only if the contact both started and ended on a
                    // button. PotentialAdornerClick is cleared when a move leaves the buttons.
                    if (sds.PotentialAdornerClick && hitType != StrokeControlButtonType.None && hitType != StrokeControlButtonType.RecognitionResultStaticArea)
                    {
                        StrokeAdornerButtonAction(point);
                        sds.PotentialAdornerClick = false;
                    }
                    else if (sds.IsDragging)
                    {
                        // get rid of jitter
                        if ((_configOptions & OverlayOptions.OverlayNoDrag) == 0)
                        {
                            // One last drag step with the up point, so the final position matches
                            // where the finger lifted.
                            Point pt = sds.ContinueDragging(point);

                            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(sds.DraggingGroup))
                            {
                                MoveSelectedStrokes(pt, m_StrokeAdornerList[0].Groups.ToArray());
                            }
                            else
                            {
                                MoveSelectedStrokes(pt, sds.DraggingGroup);
                            }
                        }

                        FlickData flick;
                        // A drag that StopDragging does not turn into a flick counts as a tap on
                        // the group and toggles its selection.
                        if (!sds.StopDragging(point, out flick))
                        {
                            // add appropriate group to selection
                            if ((_configOptions & OverlayOptions.DisableSelection) == 0)
                            {
                                ToggleGroupSelection(sds.DraggingGroup);
                            }
                        }
                        else if (EnableFlicks && flick != null &&  (_configOptions & OverlayOptions.OverlayNoDrag) == 0)
                        {
                            // add entire selection group to flick -- it should all follow the inertia
                            Group firstFlickingGrp = flick.FlickingGroups[0];
                            if (m_StrokeAdornerList.Count > 0 &&
                                m_StrokeAdornerList[0].Groups.Contains(firstFlickingGrp))
                            {
                                foreach (Group grp in m_StrokeAdornerList[0].Groups)
                                {
                                    if (!flick.FlickingGroups.Contains(grp))
                                        flick.FlickingGroups.Add(grp);
                                }
                            }

                            AddFlick(flick);
                        }
                    }
                    else if (m_bMarqueeMode && m_MarqueeSelectionRect != null)
                    {
                        // end marquee selection
                        m_bMarqueeMode = false;
                        this.Background = m_preBKSolidColorBrush; // resume history background
                        this.Children.Remove(m_MarqueeSelectionRect);
                        m_MarqueeSelectionRect = null;
                        m_MarqueeContactId = 0;

                        //undo selection if no stroke is selected
                        if (!m_bStrokeSelected)
                        {
                            // When the marquee selected nothing, the groups that were selected
                            // before the marquee began are restored.
                            foreach (Group grp in m_startSelectionGroup)
                            {
                                ToggleGroupSelection(grp, false);
                            }
                        }

                    }
                    else if (_viewportManager.InViewPort(point) && sds.ContactDown)
                    {
                        GestureInfo gestureInfo = sds.GestureEnd(point);
                        if (gestureInfo != null && SingleTouchGesture != null)
                        {
                            // A single tap is held back to see whether a second tap follows. Other
                            // gestures are raised immediately.
                            if (gestureInfo.GestureType == GestureType.Touch) // match a possible double tap
                            {
                                TapDetected(gestureInfo);
                            }
                            else
                            {
                                SingleTouchGesture(this, new GestureEventArgs(gestureInfo.GestureType, gestureInfo.PtStart.Point, gestureInfo.PtEnd.Point));
                            }
                        }
                    }

                    break;
                case ToolType.Pen:
                case ToolType.Highlighter:
                case ToolType.Custom:

                    if (sds.ToolTypeOfPreviousContact == ToolType.Erase)
                    {
                        if (sds.ContactDown)
                        {
                            if (_eraserAdorners.ContainsKey(contactId))
                            {
                                Adorner adorner = _eraserAdorners[contactId];
                                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                                if (adorner != null && layer != null)
                                {
                                    layer.Remove(adorner);
                                }
                            }

                            // A circle-tap erase is checked before EndErasing, while this stream's
                            // eraser path is still available.
                            IEnumerable<InkBase> removedStroke = CheckAndDoEraseWithCircleTap(sds, point);
                            if (removedStroke != null)
                            {
                                AddToModifiedStrokes(removedStroke);
                            }

                            _eraserAdorners.Remove(contactId);

                            List<InkBase> strokes = sds.EndErasing(point, size, DisplayDPI);
                            if (strokes != null)
                            {
                                AddToModifiedStrokes(strokes);
                            }

                            // Every stroke touched during this erase is split into its remaining
                            // pieces once, on contact-up.
                            SplitInkAnnotations(_modifiedStrokes);
                            _modifiedStrokes.Clear();
                            CheckAndSendVisibleInkState();
                        }
                    }
                    else
                    {
                        PenContactUp(sds, contactId, point, ptUp);
                    }

                    break;
                case ToolType.Erase:

                    if (sds.ToolTypeOfPreviousContact == ToolType.Pen || sds.ToolTypeOfPreviousContact == ToolType.Highlighter)
                    {
                        PenContactUp(sds, contactId, point);
                        return;
                    }

                    if (sds.ContactDown)
                    {
                        if (_eraserAdorners.ContainsKey(contactId))
                        {
                            Adorner adorner = _eraserAdorners[contactId];
                            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                            if (adorner != null && layer != null)
                            {
                                layer.Remove(adorner);
                            }
                        }

                        IEnumerable<InkBase> removedStroke = CheckAndDoEraseWithCircleTap(sds, point);
                        if (removedStroke != null)
                        {
                            AddToModifiedStrokes(removedStroke);
                        }

                        _eraserAdorners.Remove(contactId);

                        List<InkBase> strokes = sds.EndErasing(point, size, DisplayDPI);
                        if (strokes != null)
                        {
                            AddToModifiedStrokes(strokes);
                        }

                        SplitInkAnnotations(_modifiedStrokes);
                        _modifiedStrokes.Clear();

                        if (IsForTextRecognition)
                        {
                            // After an erase, finish-ink waits 3 s instead of 0.7 s. The interval
                            // goes back to 0.7 s on the next timer fire or pen-down.
                            detectFinishInkTimer.Interval = new TimeSpan(0, 0, 0, 3);
                            _ResetFinishTimerAfterErase = true;
                        }

                        CheckAndSendVisibleInkState();
                    }
                    break;
                default:
                    break;
            }

            sds.ToolTypeOfPreviousContact = inkTool.ToolType;

            // Counted for every contact-up, whatever the tool. Only polyline and non-stamp custom
            // tools add to a count.
            AddUsageTrackingData(inkTool);
        }
        /// <summary>
        /// This subroutine adds one to the UsageTracking item that tracks which types of annotations are in use.
        /// </summary>
        /// <param name="tool">Parameter that is an identifier for delineating the different types of annotations</param>
        public void AddUsageTrackingData(InkTool tool)
        {
            if (tool is PolylineInkTool)
            {
                PolylineInkTool pit = tool as PolylineInkTool;
                if (pit.IsEditingPen)
                {
                    m_UTAnnotationsPerPenType[PenTypes.TextPen] = m_UTAnnotationsPerPenType[PenTypes.TextPen] + 1;
                }
                else if (pit.IsHighlighter)
                {
                    m_UTAnnotationsPerPenType[PenTypes.Highlighter] = m_UTAnnotationsPerPenType[PenTypes.Highlighter] + 1;
                }
                else if (pit.IsMagicPen)
                {
                    m_UTAnnotationsPerPenType[PenTypes.Magic] = m_UTAnnotationsPerPenType[PenTypes.Magic] + 1;
                }
                else if (pit.IsShapeRecognitionPen)
                {
                    m_UTAnnotationsPerPenType[PenTypes.ShapeRecognition] = m_UTAnnotationsPerPenType[PenTypes.ShapeRecognition] + 1;
                }
                else if (pit.CalligraphicInk)
                {
                    m_UTAnnotationsPerPenType[PenTypes.Calligraphic] = m_UTAnnotationsPerPenType[PenTypes.Calligraphic] + 1;
                }
                else if (pit.IsPlainPen())
                {
                    m_UTAnnotationsPerPenType[PenTypes.Pen] = m_UTAnnotationsPerPenType[PenTypes.Pen] + 1;
                }
            }
            else if (tool is CustomInkTool)
            {
                CustomInkTool cit = tool as CustomInkTool;
                if (!(cit is StampInkTool))
                {
                    if (cit.IsPaintbrush)
                    {
                        m_UTAnnotationsPerPenType[PenTypes.Paintbrush] = m_UTAnnotationsPerPenType[PenTypes.Paintbrush] + 1;
                    }
                    else if (cit.IsCrayon)
                    {
                        m_UTAnnotationsPerPenType[PenTypes.Crayon] = m_UTAnnotationsPerPenType[PenTypes.Crayon] + 1;
                    }
                    else if (cit.IsCreativePen)
                    {
                        m_UTAnnotationsPerPenType[PenTypes.Creative] = m_UTAnnotationsPerPenType[PenTypes.Creative] + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Perform pen continue action
        /// </summary>
        void PenContactUp(StreamDrawingState state, int contactId, Point point, bool bPointIsInvalid = false)
        {
            Point ptCurr = point;

            if (state != null && state.ContactDown)
            {
                InkBase crtStroke = state.ActiveStroke;
                if (crtStroke != null)
                {
                    // The up point is NaN when the stroke was ended by leaving the viewport, so
                    // the last point already on the stroke is used instead.
                    if (bPointIsInvalid)
                    {
                        ptCurr = crtStroke.Points[crtStroke.Points.Count - 1].PointData;
                    }

                    // The stroke is taken off the canvas before EndAction and put back after
                    // CompleteStroke. This way its final element set replaces the one drawn during
                    // the move.
                    crtStroke.RemoveFromCanvas(this, true);
                }

                // EndAction has to run before CompleteStroke. CompleteStroke skips strokes whose
                // Points are empty, so the final point must already be recorded.
                state.EndAction(contactId, ptCurr);
                
                if (crtStroke != null)
                {
                    CompleteStroke(crtStroke);

                    if (crtStroke.IsTemporary)
                    {
                        crtStroke.TemporaryAnnotationShouldBeRemoved += new EventHandler(theStroke_TemporaryAnnotationShouldBeRemoved);
                    }
                    if (crtStroke.ActionOnCompleted)
                    {
                        crtStroke.AnnotationCompletedActionRequired += new EventHandler(theStroke_AnnotationCompletedActionRequired);
                    }

                    crtStroke.AddToCanvas(this);
                }
                // Both usage counters go up once per contact-up while the contact is down, even
                // when no stroke was created. The static counter is reset every hour; the local
                // counter is only logged on Close.
                ++m_iUTAnnotationCounter;
                ++m_iUTAnnotationCounterLocal;

                if (_allowAcetateToResizeParent)
                {
                    int expandFactor;
                    ExpansionRelativeLocation moveDirection = PredictWindowExpansion(state.MostRecentPoints, point, false, out expandFactor);
                    if (moveDirection != ExpansionRelativeLocation.None && OverlayWindowResizeNeeded != null)
                    {
                        OverlayWindowResizeNeeded(this, new ParentWindowResizeNeededEventArgs(moveDirection, expandFactor));
                    }
                }

                if (InkPointAdded != null)
                {
                    InkPointAdded(this, new InkPointEventArgs(point));
                }
                _IsPenContactDown = false;
                // Starting point for the finish-ink timeout. OnFinishInkTimerEvent compares the
                // time since this moment with FinishInkTimeoutLen.
                _lastPenUpTime = DateTime.Now;

                InkTool tool = _toolSource != null ? _toolSource.GetToolForPointerId(contactId) : null;
                // The tool is read again here rather than reusing the caller's tool. Shape
                // conversion only runs in a 32-bit process.
                if (tool != null && tool.PenType == PenTypes.ShapeRecognition)
                {
                    if (IntPtr.Size < 8)
                    {
                        AddConvertedShape(crtStroke);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a ShapeInk converted from the given InkBase.
        /// </summary>
        /// <param name="theStroke">InkBase used to construct ShapeInk</param>
        private void AddConvertedShape(InkBase theStroke)
        {
            List<InkBase> iStroke = new List<InkBase>();
            iStroke.Add(theStroke);

            dynamic result = HWRUtils.GetInstance().RecognizeShapeFromStrokes(iStroke);

            if (result == null)
            {
                return;
            }

            ShapeInk shape = new ShapeInk(theStroke.Color, theStroke.PenWidth, result);
            _strokes.Add(shape);
            shape.AddToCanvas(this);
            theStroke.RemoveFromCanvas(this, true);
            _strokes.Remove(theStroke);
        }

        /// <summary>
        /// handle TemporaryAnnotationShouldBeRemoved event triggered by a temporary stroke
        /// </summary>
        private void theStroke_TemporaryAnnotationShouldBeRemoved(object sender, EventArgs e)
        {
            InkBase theStroke = sender as InkBase;
            if (theStroke != null)
            {
                RemoveStroke(theStroke);                  
                CheckAndSendVisibleInkState();
            }
        }

        /// <summary>
        /// handle AnnotationCompletedActionRequired event triggered by a completed stroke
        /// </summary>
	    private void theStroke_AnnotationCompletedActionRequired(object sender, EventArgs e)
        {
            InkBase theStroke = sender as InkBase;

            if (theStroke != null)
            {
                theStroke.PerformCompletedAction(this);
                theStroke.AnnotationCompletedActionRequired -= new EventHandler(theStroke_AnnotationCompletedActionRequired);
            }
        }

        /// <summary>
        /// Helper function to replace a stroke with a list of strokes in its group.
        /// </summary>
        private void ReplaceStrokeInGroup(InkBase theStroke, List<InkBase> theStrokes)
        {
            if (strokesGroup.ContainsKey(theStroke))
            {
                Group grp = strokesGroup[theStroke];
                strokesGroup.Remove(theStroke);
                foreach (InkBase s in theStrokes)
                {
                    strokesGroup.Add(s, grp);
                }
                grp.Replace(theStroke, theStrokes);
            }
        }

        /// <summary>
        /// If an annotation is modified then its ink data should be split into multiple annotations
        /// </summary>
        /// <param name="modifiedStrokes">Strokes that in the modified strokes list</param>
        private void SplitInkAnnotations(HashSet<InkBase> modifiedStrokes)
        {

            foreach (InkBase theStroke in modifiedStrokes)
            {
                // remove Stamps of any kind from the canvas
                if (theStroke is Stamp)
                {
                    RemoveStroke(theStroke);
                    continue;
                }

                List<InkBase> theStrokes = theStroke.SplitAnnotation();

                foreach (InkBase s in theStrokes)
                {
                    // Split pieces get fresh ids and are inserted at the original's z-order before
                    // the original is removed.
                    s.Id = Interlocked.Increment(ref _nextStrokeIndex);
                    InsertStrokeElement(theStroke, s);
                }

                // The pieces take over the original's group before it is removed, otherwise they
                // would lose their grouping.
                ReplaceStrokeInGroup(theStroke, theStrokes);
                RemoveStroke(theStroke);
                AddStrokes(theStrokes);
            }
        }

        /// <summary>
        /// Inserts the stroke into the panel in the correct z-order.
        /// </summary>
        /// <param name="stroke"></param>
        private void InsertStrokeElement(InkBase stroke, InkBase strokeToInsert)
        {
            if (strokeToInsert != null)
            {
                var element = (stroke != null ? stroke.Element : null);
                // The new element is inserted at the index of the original's first element, or
                // appended when there is none (-1).
                var index = (element != null ? Children.IndexOf(element.ElementAt<UIElement>(0)) : -1);
                strokeToInsert.InsertToCanvas(this, index);
            }
        }

        /// <summary>
        /// Used to add a list of strokes to the internal stroke list without caring about groups
        /// </summary>
        /// <param name="newStrokes">stroke list</param>
        private void AddStrokes(List<InkBase> newStrokes)
        {
            foreach (var stroke in newStrokes)
            {
                // Pieces that were erased completely (no points) are dropped.
                if (stroke.Points.Count > 0)
                {
                    _strokes.Add(stroke);
                }
            }
        }
        /// <summary>
        /// Check if any stroke will be moved out of canvas, update its location so it won't be moved out of canvas
        /// </summary>
        /// <returns>result to determine if stroke will be (1) moved out; or (2) flicked out</returns>
        public bool WillStrokeBeMovedOut(Rect rcStroke, ref double dx, ref double dy)
        {
            bool bHasBeenMovedOut = false;

            // check if moved out left bound
            if (rcStroke.Left + dx < 0 && rcStroke.Left + dx > -3 ) 
            {
                bHasBeenMovedOut = true;
                dx = (rcStroke.Left >= 0) ? 0 : dx;
            }

            // check if moved out top bound
            if (rcStroke.Top + dy < 0 && rcStroke.Top + dy > -3) 
            {
                bHasBeenMovedOut = true;
                dy = (rcStroke.Top >= 0) ? 0 : dy;
            }

            return bHasBeenMovedOut;
        }

        /// <summary>
        /// Remove a stroke from the drawn page.
        /// </summary>
        public void RemoveStroke(InkBase stroke)
        {
            if (stroke == null) return;

            ClearSelection();

            stroke.TemporaryAnnotationShouldBeRemoved -= new EventHandler(theStroke_TemporaryAnnotationShouldBeRemoved);

            lock (_strokes)
            {
                _strokes.Remove(stroke);
                stroke.RemoveFromCanvas(this, false);
            }
            strokesGroup.Remove(stroke);
        }

        /// <summary>
        /// Remove stroke adorner from adorner layer
        /// </summary>
        /// <param name="theAdorner">stroke adorner to be removed from adorner layer</param>
        void RemoveStrokeAdorner(StrokeAdorner theAdorner)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
            {
                theAdorner.Loaded -= new RoutedEventHandler(theStrokeAdorner_Loaded);
                theAdorner.StopRecognition();
                layer.Remove(theAdorner);
            }
            m_StrokeAdornerList.Remove(theAdorner);
        }

        /// <summary>
        /// Destroy stroke adorner and remove its content (strokes) from canvas
        /// </summary>
        /// <param name="theAdorner">stroke adorner to be removed from adorner layer along with its content (strokes)</param>
        public void RemoveStrokeAdornerAndItsStrokes(StrokeAdorner theAdorner)
        {
            if (theAdorner == null)
                return;

            if (theAdorner.Groups.Count == 0)
                return;

            foreach (Group grp in theAdorner.Groups)
            {
                foreach (InkBase stroke in grp.Strokes)
                {
                    strokesGroup.Remove(stroke);
                    RemoveStroke(stroke);
                }
            }
            RemoveStrokeAdorner(theAdorner);
            CheckAndSendVisibleInkState();
        }

        /// <summary>
        /// Event handler for for usage tracking timer event
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnUsageTrackingTimerEvent(Object source, EventArgs e)
        {
            if (IntPtr.Size < 8)
            {
                Event evt1 = new Event(UTEnum.Events.PEN_ANNOTATION_FREQUENCY, UTEnum.Methods.CLOCK_TICK);
                evt1.push(UTEnum.Params.NB_MINUTES_SINCE_LAST_MEASURE, "60");
                evt1.push(UTEnum.Params.ANNOTATION_COUNT, m_iUTAnnotationCounter.ToString());
                evt1.push(UTEnum.Params.PEN_ANNOTATION_SELECTION_COUNT, m_iUTAnnotationSelectionCounter.ToString());

                evt1.log();
                LogAnnotationPerPenTypeInfo();
            }
            m_iUTAnnotationCounter = 0;
            // The counters are reset after every tick, also in 64-bit processes where nothing is
            // logged.
            m_iUTAnnotationSelectionCounter = 0;
        }


        /// <summary>
        /// Transform strokes when overlay window is expanding/contracting to keep its size compliant with its content
        /// </summary>
        /// <param name="moveDirection">enum informing which corner the window is expanding</param>
        /// <param name="diff">expansion amount</param>
        public void TransformStrokes(ExpansionRelativeLocation moveDirection, double diff)
        {
            if (moveDirection == ExpansionRelativeLocation.NorthWest || moveDirection == ExpansionRelativeLocation.SouthWest || moveDirection == ExpansionRelativeLocation.NorthWestModeWithYExpansion)
            {
                // Growing west shifts every stroke right by diff so the ink keeps its place on
                // screen. maxX tracks the total shift.
                Matrix m = new Matrix(1, 0, 0, 1, diff, 0);
                foreach (InkBase theStroke in Strokes)
                {
                    theStroke.ApplyTransform(m);
                }
                maxX += diff;
            }

            if (moveDirection == ExpansionRelativeLocation.North || moveDirection == ExpansionRelativeLocation.NorthWestModeWithYExpansion || moveDirection == ExpansionRelativeLocation.NorthEastModeWithYExpansion)
            {
                // Growing north shifts every stroke down by diff. maxY tracks the total shift.
                Matrix m = new Matrix(1, 0, 0, 1, 0, diff);
                foreach (InkBase theStroke in Strokes)
                {
                    theStroke.ApplyTransform(m);
                }
                maxY += diff;
            }

            // move adonders content too
            if (m_StrokeAdornerList != null && m_StrokeAdornerList.Count > 0)
            {
                m_StrokeAdornerList[0].InvalidateVisual();
            }
        }

        /// <summary>
        /// Returns the global location of where the MaxPoint has been is the client area for strokes
        /// </summary>
        /// <returns></returns>
        public Point InklayerMaxPoint()
        {

            // maxX and maxY only build up the west and north shifts, so this is the screen
            // position of that total.
            return PointToScreen(new Point(maxX, maxY));
        }
        /// <summary>
        /// This timer evaluates the physics of bound drag-overs, animating and expanding upon the strokes
        /// when drag and flicking is requested.
        /// </summary>
        private void _flickTimer_Tick(object sender, EventArgs e)
        {
            List<FlickData> removeIt = new List<FlickData>();

            lock (_flicks)
            {
                // Width is used when it is set, and ActualWidth otherwise. This rectangle bounds
                // the flick.
                Rect rcCanvas = new Rect(0, 0, Width, Height);
                // sometimes Width is NAN, so we use the actual width
                if (Double.IsNaN(rcCanvas.Width) || Double.IsNaN(rcCanvas.Height))
                {
                    rcCanvas = new Rect(0, 0, ActualWidth, ActualHeight);
                }

                foreach (FlickData flick in _flicks)
                {
                    Rect groupRc = flick.TransformedBounds;
                    Point oldPos = groupRc.TopLeft;
                    bool keepGoing;
                    Point newLoc = flick.GetNextPoint(groupRc, rcCanvas, out keepGoing);

                    // Each tick moves the groups by the change in their top-left corner, as given
                    // by the flick.
                    MoveSelectedStrokes(new Point(newLoc.X - oldPos.X, newLoc.Y - oldPos.Y), flick.FlickingGroups.ToArray());

                    if (!keepGoing)
                    {
                        removeIt.Add(flick);
                    }
                }

                foreach (FlickData rFlick in removeIt)
                {
                    _flicks.Remove(rFlick);
                }

                if (_flicks.Count == 0)
                {
                    _flickTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Adds and starts a flick timer.  This flick timer will apply inertia to dragover.
        /// </summary>
        internal void AddFlick(FlickData flickData)
        {
            // The timer is started before the flick is added. Both happen on the UI thread, so the
            // first tick already sees the new flick.
            if (!_flickTimer.IsEnabled)
                _flickTimer.Start();
            lock (_flicks)
            {
                _flicks.Add(flickData);
            }
        }

        /// <summary>
        /// Calculates scalar distance squared between 2 points
        /// </summary>
        /// <param name="firstPoint">First point</param>
        /// <param name="secondPoint">Second point</param> 
        private double DistanceBetweenPoints(Point firstPoint, Point secondPoint)
        {
            // Returns the squared distance, without the square root. For example, (0,0) to (3,4)
            // gives 25.
            return Math.Pow(firstPoint.X - secondPoint.X, 2.0) + Math.Pow(firstPoint.Y - secondPoint.Y, 2.0);
        }

        /// <summary>
        /// Checks if a potential erase stroke should be considered as a tap (circle erase)
        /// </summary>
        /// <param name="points">The path of the potential circle erase stroke</param>
        /// <returns>true if it's a tap, false otherwise</returns>
        private bool IsTapGesture(List<Point> points)
        {
            bool result = false;
            // More than 40 points is treated as a slow circle, not a tap.
            if (points.Count > 40)
            {
                return false; // slow circle erase
            }

            double maxDistance = 0;
            double distance = 0;

            for (int i = 1; i < points.Count; ++i)
            {
                distance = DistanceBetweenPoints(points[i - 1], points[i]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                }
            }

            // The distances are squared, so 100 means any step longer than 10 px makes this a move
            // rather than a tap.
            if (maxDistance > 100)
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Check and execute a circle erase.
        /// This method first checks if the current erasing stroke is a tap,
        /// if it's true then iterates its iterator and check if it's a tap when its erase path
        /// is inside the potential circle erase stroke's path, if it's also a tap, then excute
        /// a tap erase on current erase stroke.
        /// </summary>
        /// <param name="sds">The StreamDrawingState of the input device which draws the current erase stroke</param>
        /// <returns>IEnumerable type of removed strokes</returns>
        private IEnumerable<InkBase> CheckAndDoEraseWithCircleTap(StreamDrawingState sds, Point lastPoint)
        {
            if (sds.EraserTool == null)
            {
                return null;
            }

            if (!IsTapGesture(sds.EraserPath))
            {
                return null;
            }

            foreach (StreamDrawingState tempSds in _drawingStates.Values)
            {
                if (tempSds.EraserTool != null)
                {
                    List<Point> previousEraserPoints = tempSds.PreviousEraserPath;
                    if (previousEraserPoints != null && previousEraserPoints.Count > 1)
                    {
                        PathGeometry previousErasePath = CreateEraserPathGeometry(previousEraserPoints);
                        // A tap that lands inside another stream's earlier eraser loop erases both
                        // along that loop's chord and everything in the enclosed region. That
                        // earlier path is then consumed.
                        if (previousErasePath != null && previousErasePath.FillContains(lastPoint))
                        {
                            List<InkBase> removedByMoveEraser = EraserTool.MoveErase(_strokes, previousEraserPoints[0], previousEraserPoints[previousEraserPoints.Count - 1], sds.EraserTool.Radius);
                            List<InkBase> removedStrokesByRegionEraser = EraseStrokesByRegion(previousEraserPoints);

                            tempSds.PreviousEraserPath = null;
                            return removedStrokesByRegionEraser.Concat(removedByMoveEraser);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Process region erasing.
        /// </summary>
        /// <param name="previousEraserPoints">Eraser path.</param>
        private List<InkBase> EraseStrokesByRegion(List<Point> previousEraserPoints)
        {
            List<InkBase> removedStrokes = new List<InkBase>();

            foreach (InkBase s in _strokes)
            {
                if (s.IsEraseable)
                {
                    Matrix invertMatrixForStroke = s.Matrix;
                    // The eraser loop is mapped into each stroke's untransformed space, because
                    // the stroke points are stored before their matrix is applied.
                    invertMatrixForStroke.Invert();

                    Point[] transformedPoints = previousEraserPoints.ToArray();
                    invertMatrixForStroke.Transform(transformedPoints);

                    PathGeometry transformedGeometry = CreateEraserPathGeometry(new List<Point>(transformedPoints));
                    if (EraseByRegion.Erase(s.Points, s.GetBounds(), transformedGeometry).IsModified)
                    {
                        removedStrokes.Add(s);
                    }
                }
            }
            return removedStrokes;
        }

        /// <summary>
        /// Create eraser path geometry
        /// </summary>
        /// <param name="points">Erase tool's moving trace.</param>
        private PathGeometry CreateEraserPathGeometry(List<Point> points)
        {
            if (points.Count > 0)
            {
                PathGeometry erasePath = new PathGeometry();
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = points[0];
                PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
                for (int i = 1; i < points.Count; i++)
                {
                    // The segments are added unstroked; only the fill area is used for hit
                    // testing.
                    LineSegment segment = new LineSegment(points[i], false);
                    pathSegmentCollection.Add(segment);
                }
                pathFigure.Segments = pathSegmentCollection;
                PathFigureCollection figures = new PathFigureCollection();
                figures.Add(pathFigure);
                erasePath.Figures = figures;

                return erasePath;
            }
            return null;
        }

        private void CheckAndSendVisibleInkState()
        {
            // include ink count
            if (Strokes.Count() > 0 && !bHasVisibleInk)
            {
                bHasVisibleInk = true;
            }
            else if (_strokes.Count == 0 && bHasVisibleInk)
            {
                bHasVisibleInk = false;
            }

            if (VisibleInkStateChanged != null)
            {
                VisibleInkStateChanged(this, new VisibleInkStateChangedEventArgs(bHasVisibleInk));
            }

            autoGroupTimer.IsEnabled = bHasVisibleInk;
            detectFinishInkTimer.IsEnabled = bHasVisibleInk;
        }

        /// <summary>
        /// Create monitor window to provide recognition-stopping mechanism
        /// </summary>
        public void TextRecognitionIsDone()
        {
            ClearMonitorWindowList();
            if (BoardInfo.GetInstance().HasAttachedHIDBoard())
            {
                foreach (ScreenInfo screen in ScreenInfo.AllScreens)
                {
                    MonitorWindow stopTextRecognitionWindow = new MonitorWindow(DPIUtils.MultiplyByDPI(screen.Bounds));
                    stopTextRecognitionWindow.MonitorWindowMouseDown += new MonitorWindowMouseDownHandler(HandleMonitorWindowMouseDown);
                    stopTextRecognitionWindow.Show();
                    SetMonitorWindowToTopmost(stopTextRecognitionWindow);
                    monitorWindowList.Add(stopTextRecognitionWindow);
                    IntPtr handle = new WindowInteropHelper(stopTextRecognitionWindow).Handle;

                    // Keyed by screen name; a duplicate name would throw, so the list is cleared
                    // at the start.
                    _mapMonitorWindowToDisplay.Add(screen.Name, handle);
                }
            }
        }

        /// <summary>
        /// Set monitor window to topmost except WPF window; exception - pen window'd always be on the top
        /// </summary>
        private void SetMonitorWindowToTopmost(MonitorWindow window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            Rect rcWin = window.WindowRec;
            int top = (int)rcWin.Top;
            int left = (int)rcWin.Left;
            int width = (int)rcWin.Width;
            int height = (int)rcWin.Height;

            NativeInteropDefinitions.SetWindowPosFlags flags = NativeInteropDefinitions.SetWindowPosFlags.SWP_NOACTIVATE
                                                    | NativeInteropDefinitions.SetWindowPosFlags.SWP_SHOWWINDOW;
            // HWND_TOPMOST
            NativeInterop.GetInstance().SetWindowPos(handle, new IntPtr(-1), left, top, width, height, flags);
        }

        /// <summary>
        /// Monitor window mouse down handler
        /// </summary>
        internal void HandleMonitorWindowMouseDown(Object sender, MonitorWindowMouseDownEventArgs e)
        {
            ClearMonitorWindowList();
            // The click that dismisses the monitor windows is forwarded to the same screen point.
            SendInputUtils.DoSendLeftClick(e.ScreenPoint.PointToDrawingPoint());
        }

        /// <summary>
        /// Clear all monitor windows created for text recoginition
        /// </summary>
        public void ClearMonitorWindowList()
        {
            lock (monitorWindowList)
            {
                if (monitorWindowList.Count > 0)
                {
                    foreach (MonitorWindow window in monitorWindowList)
                    {
                        window.MonitorWindowMouseDown -= new MonitorWindowMouseDownHandler(HandleMonitorWindowMouseDown);
                        window.Hide();
                        window.Close();
                    }
                    monitorWindowList.Clear();
                }
            }
            _mapMonitorWindowToDisplay.Clear();
        }

        /// <summary>
        /// Get monitor window handle for given Display Name
        /// </summary>
        public static IntPtr GetMonitorWindowHandleForDisplay(string monitorName)
        {
            if (_mapMonitorWindowToDisplay != null &&
                _mapMonitorWindowToDisplay.ContainsKey(monitorName))
            {
                return _mapMonitorWindowToDisplay[monitorName];
            }
            return IntPtr.Zero;
        }
        public static Dictionary<string, IntPtr> _mapMonitorWindowToDisplay = new Dictionary<string, IntPtr>();

        #region Marquee selection methods
       
        private Point m_StartPt = new Point(0, 0);

        private List<Group> m_startSelectionGroup = new List<Group>();

        /// <summary>
        /// Stop decreasing opacity , disable hittest and change cursor to crosshair for marquee selection
        /// </summary>
        public void BeginMarqueeSelect()
        {
            // Does nothing until the parent window is loaded; parentWindow is assumed to be set.
            if (!parentWindow.IsLoaded)
                return;

            m_bMarqueeMode = true;
            m_preBKSolidColorBrush = (SolidColorBrush)this.Background;
            SolidColorBrush colorBrush = new SolidColorBrush(Colors.Black);
            colorBrush.Opacity = 0.2;
            this.Background = colorBrush;
            
            // show marquee hint
            Rect pWindow = new Rect(parentWindow.Left, parentWindow.Top, parentWindow.Width, parentWindow.Height);
            m_marqueeMsgBox = new MarqueeBubble(pWindow);
            m_marqueeMsgBox.Show();
            m_marqueeMsgBox.MarqueeModeCancelled += new MarqueeCancelledHandler(marqueeBubble_MarqueeModeCancelled);

            // cache prev group if any
            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
            {
                // This keeps a reference to the adorner's own group list, not a copy.
                m_startSelectionGroup = m_StrokeAdornerList[0].Groups;
            }

            ClearSelection();
        }

        /// <summary>
        /// End marquee mode when the X button in message box is clicked
        /// </summary>
        private void marqueeBubble_MarqueeModeCancelled(object sender, EventArgs e)
        {
            m_bMarqueeMode = false;
            this.Background = m_preBKSolidColorBrush; // resume history background

            if (m_marqueeMsgBox.IsLoaded)
                m_marqueeMsgBox.MarqueeModeCancelled -= new MarqueeCancelledHandler(marqueeBubble_MarqueeModeCancelled);
        }

        /// <summary>
        /// Setup selection rect and its properties according to given point
        /// </summary>
        /// <param name="startPt">start point of selection rect</param>
        private void StartMarqueeSelection(Point startPt)
        {
            // move canvas background slightly for marquee selection
            SolidColorBrush backbrush = new SolidColorBrush(Color.FromArgb(0x01, 0xff, 0xff, 0xff));
            // A nearly transparent background, so the canvas receives hits across the whole
            // marquee area.
            this.Background = backbrush;
            
            m_MarqueeSelectionRect = new Border();
            SolidColorBrush fillBrush = new SolidColorBrush(Colors.LightBlue);
            fillBrush.Opacity = .5;
            m_MarqueeSelectionRect.Background = fillBrush;
            m_MarqueeSelectionRect.BorderBrush = Brushes.Blue;
            m_MarqueeSelectionRect.BorderThickness = new Thickness(1);
            Canvas.SetLeft(m_MarqueeSelectionRect, startPt.X);
            Canvas.SetTop(m_MarqueeSelectionRect, startPt.Y);
            this.Children.Add(m_MarqueeSelectionRect);
            m_StartPt = startPt;
        }

        /// <summary>
        /// Update marquee selection rect
        /// </summary>
        /// <param name="startPt">start Point of selection rect</param>
        /// <param name="currentPt">Current point of selection rect</param>
        private Rect UpdateDragSelectionRect(Point startPt, Point currentPt)
        {
            double x;
            double y;

            if (currentPt.X > startPt.X)
            {
                x = startPt.X;
            }
            else
            {
                x = currentPt.X;
            }

            if (currentPt.Y > startPt.Y)
            {
                y = startPt.Y;
            }
            else
            {
                y = currentPt.Y;
            }

            var w = Math.Abs(currentPt.X - startPt.X);
            var h = Math.Abs(currentPt.Y - startPt.Y);

            Canvas.SetLeft(m_MarqueeSelectionRect, x);
            Canvas.SetTop(m_MarqueeSelectionRect, y);
            m_MarqueeSelectionRect.Width = w;
            m_MarqueeSelectionRect.Height = h;

            return new Rect(x, y, w, h);
        }

        /// <summary>
        /// Check and toggle group selection for strokes intersecting with selection rect
        /// </summary>
        /// <param name="selectionRect">Selection rect</param>
        /// <returns>Indicating if any stroke is intersected with selection rect</returns>
        bool CheckStrokesIntersects(Rect selectionRect)
        {
            bool bResult = false;

            foreach (Group g in strokesGroup.Values)
            {
                Rect strokesRect = g.TransformedBounds;
                Rect rcIntersect = Rect.Intersect(selectionRect, strokesRect);
                if (!rcIntersect.IsEmpty)
                {
                    double intersetArea = rcIntersect.Width * rcIntersect.Height;
                    double StrokeArea = strokesRect.Width * strokesRect.Height;
                    // A group is selected when the marquee covers more than a third of its bounds.
                    // For example, a 90 x 60 group (5400) needs more than 1800 of overlap; below
                    // that it is deselected.
                    if (intersetArea > StrokeArea / 3)
                    {
                        ToggleGroupSelection(g, false);
                    }
                    else if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Contains(g))
                    {
                        DeselectGroup(g);
                    }
                } // End if
            } // End foreach

            if (m_StrokeAdornerList.Count > 0 && m_StrokeAdornerList[0].Groups.Count > 0)
                bResult = true;

            return bResult;
        }

        #endregion // End of marquee methods

        /// <summary>
        /// Clear marquee mode when mode switched
        /// </summary>
        public void ClearMarqueeMode()
        {
            if (m_bMarqueeMode)
            {
                if (m_marqueeMsgBox.IsLoaded)
                {
                    marqueeBubble_MarqueeModeCancelled(this, EventArgs.Empty);
                    m_marqueeMsgBox.Close();
                }
            }
        }

        /// <summary>
        /// Check if any listeners are stored for a spotlight magnifier trigger event
        /// </summary>
        /// <returns></returns>
        public bool HasSpotlightMagnifierListener()
        {
            return SpotlightMagnifierTriggered != null;
        }

        /// <summary>
        /// Triggers off the event for anyone subscribed, passing through all parameters
        /// required to host the Spotlight/Magnifier
        /// </summary>
        public void RaiseSpotlightMagnifierTriggered(
            bool isSpotlight,
            int displayNum, 
            Rect rcTargetScreen,
            Color? penColor)
        {
            if (SpotlightMagnifierTriggered != null)
            {
                SpotlightMagnifierTriggeredEventArgs e =
                            new SpotlightMagnifierTriggeredEventArgs(
                                isSpotlight,
                                displayNum,
                                rcTargetScreen,
                                penColor);

                SpotlightMagnifierTriggered(this, e);
            }
        }
        #endregion //Private Methods

        #region Events

        /// <summary>
        /// This event is fired when the visible ink state changes (has ink/no visible ink)
        /// </summary>
        public event VisibleInkStateChangeHandler VisibleInkStateChanged;

        /// <summary>
        /// This event is fired when the ink layer has a grouping of ink together (timeout has been reached)
        /// </summary>
        internal event GroupCompleteHandler Group;

        /// <summary>
        /// This event signals ink completion
        /// </summary>
        public event GroupCompleteHandler InkFinished;

        internal event StrokeHandler Stroke;

        public event StrokeHandler TheFirstStroke;

        /// <summary>
        /// This event is sent when the desktop sends a gesture
        /// </summary>
        internal event GestureHandler SingleTouchGesture;

        // Need this event to track the points being added
        public InkPointHandler InkPointAdded;

        // event that is fired when a spotlight or magnifier is triggered by
        // a tap corner, double tap center
        public event SpotlightMagnifierTriggeredHandler SpotlightMagnifierTriggered;

        // event that is fired when ink approaches the edges of the window
        public event ParentWindowResizeNeededHandler OverlayWindowResizeNeeded;
        #endregion //Events
    }
}
