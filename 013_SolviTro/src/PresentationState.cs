using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using SBSDKUtilities;
using DraveZo;
using DraveZo.SBSDK;
using SMARTInkSDK;

namespace SolviTro
{
    /// <summary>
    /// A class to collect state about a given presentation in progress.  This class tries to take advantage of all the presentation-specific information we
    /// have to decide how best to present annotations and UI for a given presentation.
    /// </summary>
    class PresentationState : PPTInfoProvider
    {
        #region subtype definitions
        internal struct PresentationGeometry
        {
            internal Rect Rect;
            internal double Scale;
            internal Point TopLeft;
            internal Rect WindowRect;
        }

        public delegate void ActionRequestHandler(PresentationState state, string requestType, params object[] args);

        public delegate void PageAdvanceHandler(PresentationState state, SwipeData.SwipeDirection direction);

        public delegate void PresentationStateEventHandler(PresentationState state);

        public delegate void PresentationWindowTouchHandler(PresentationState state, double x, double y);

        public delegate Shape AnnotationInjectionHandler(PresentationState state, Line line, int slideIndex);

        public delegate void EraseAtPointHandler(PresentationState state, Point ptClient);

        public delegate void SlideChangedHandler(PresentationState state, int beforeChangeIndex);

        #endregion subtype definitions

        #region Constructor
        internal PresentationState(SlideShowWindow slideShowWindow, bool bIsOffice2007, bool bIsOffice2013, bool readingMode, bool hasAttachedBoard, int boardId) : base(slideShowWindow, boardId)
        {
            // Constructs the full annotating state: geometry is computed before the visuals are
            // built, because the toolbar is placed from _geometry.Rect once the visuals load.
            long ticks = DateTime.Now.Ticks;
            ReadingMode = readingMode;
            _presentation = slideShowWindow.Presentation;
            _geometry = new PresentationGeometry();
            _drawing = new PresentationDrawing();
            CalculatePresentationWindowLocation();
            _visuals = new PresentationVisuals(new IntPtr(slideShowWindow.HWND), bIsOffice2007, bIsOffice2013, readingMode, hasAttachedBoard, boardId);
            _visuals.Loaded += _visuals_Loaded;
            setupSlideShowMatchingTimer();
        }

        /// <summary>
        /// Lightweight form with presentation mode integration off: no geometry, visuals or timer
        /// are created, so Visuals and the timer stay null.
        /// </summary>
        internal PresentationState(SlideShowWindow slideShowWindow, int boardId) : base(slideShowWindow, boardId)
        {
            _presentationModeIntegrationEnabled = false;
            _presentation = slideShowWindow.Presentation;
        }
        #endregion Constructor

        #region Internal Properties
        internal bool PresentationModeIntegrationEnabled
        {
            get
            {
                return _presentationModeIntegrationEnabled;
            }
        }

        internal Presentation Presentation
        {
            get
            {
                return _presentation;
            }
        }

        internal PresentationVisuals Visuals
        {
            get
            {
                return _visuals;
            }
        }

        internal PresentationGeometry Geometry
        {
            get
            {
                return _geometry;
            }
        }

        internal PresentationDrawing Drawing
        {
            get
            {
                return _drawing;
            }
        }
        #endregion Public Properties

        #region Internal Events

        internal event PresentationStateEventHandler NextButtonClicked;
        internal event PresentationStateEventHandler PreviousButtonClicked;
        internal event ActionRequestHandler ActionRequested;
        internal event PresentationStateEventHandler DismissContextMenu;
        internal event PresentationWindowTouchHandler PresentationWindowTouched;
        internal event PageAdvanceHandler OnPageAdvance;
        internal event AnnotationInjectionHandler InjectAnnotation;
        internal event SlideChangedHandler SlideChanged;
        internal event PresentationStateEventHandler CheckSlideTransition;
        #endregion Internal Events

        #region Internal Methods

        internal void SetInkingEnabled(bool bEnable)
        {
            _visuals.SetInkingEnabled(bEnable);
        }

        #endregion Interalfaces methods

        #region Internal Properties
        internal EraseAtPointHandler EraseHandler
        {
            set
            {
                _eraseHandler = value;
            }
        }

        /// <summary>
        /// Hwnd of PPT parent.
        /// in case of reading mode PPT always launch ppt slide show in separate process then taskbar window is not connected to 
        /// board window. As per windows spec, in that case child window not able to focus. Due to it board does not showup on 
        /// focusing on tasbar. In this case board communicates with PPT and get hwnd of parent which is lauched in separate PPT process. 
        /// We make board window a child of parent process window. Which solves our windows spec issue and board is always able to focus 
        /// if user is clicking on taskbar task.
        /// </summary>
        internal int HWNDParent
        {
            get
            {
                return _hwndParent;
            }
            set
            {
                _hwndParent = value;
            }
        }

        internal List<SMARTInkSDK.Stroke> PreviousAnnotations
        {
            get
            {
                return _previousAnnotations;
            }
            set
            {
                _previousAnnotations = value;
            }
        }
        #endregion Internal Properties

        #region Internal methods

        void _visuals_Loaded(object sender, EventArgs e)
        {
            // The Loaded event can fire more than once; the flag keeps ToolChanged from being
            // subscribed twice.
            if (!bVisLoaded)
            {
                bVisLoaded = true;
                _visuals.SetToolBarLocation(_geometry.Rect, (SlideShowWindow.IsFullScreen == MsoTriState.msoTrue));
                _visuals.ToolChanged += _visuals_ToolChanged;
            }
        }

        internal void Reset()
        {
            // Only undoes what _visuals_Loaded set up, so calling Reset twice is harmless; the
            // timer is stopped either way.
            if (bVisLoaded)
            {
                bVisLoaded = false;
                _visuals.ToolChanged -= _visuals_ToolChanged;
                _visuals.Reset();
                Drawing.Annotations.Clear();
                Drawing.SlideShapeAnimation.Clear();
            }
            // The lightweight constructor never creates the timer, so there is nothing to stop
            // in that case.
            if (m_stateMatchingTimer != null)
                m_stateMatchingTimer.Stop();
        }


        /// <summary>
        /// Sets flag  so that needed inking plugin controls the gestures detection.
        /// </summary>
        /// <param name="bIsFirstTouch">True if this is the first touch of gesture.</param>
        internal void SetPointerActivationFirstTouchFlag(bool bIsFirstTouch)
        {
        }

        #endregion Internal methods

        #region Private Methods
        private void PPT_ActionRequested(string requestType, params object[] args)
        {
            if (ActionRequested != null)
                ActionRequested(this, requestType, args);
        }

        private void Handler_DismissContextMenu()
        {
            if (DismissContextMenu != null)
                DismissContextMenu(this);
        }

        private void Handler_PresentationWindowTouched(double x, double y)
        {
            if (PresentationWindowTouched != null)
                PresentationWindowTouched(this, x, y);
        }

        private void Handler_OnPageAdvance(SwipeData.SwipeDirection direction)
        {
            if (OnPageAdvance != null)
                OnPageAdvance(this, direction);
        }

        private void Handler_ActivateSlideShow()
        {
            try
            {
                SlideShowWindow.Activate();
            }
            catch (Exception)
            {
            }
        }

        private void Handler_InjectAnnotation(Line line, int slideIndex)
        {
            if (InjectAnnotation != null)
                InjectAnnotation(this, line, slideIndex);
        }

        private void EraseAtPoint(Point ptClient)
        {
            if (_eraseHandler != null)
                _eraseHandler(this, ptClient);
        }

        private void PPT_SlideChanged(int beforeChangeIndex)
        {
            if (SlideChanged != null)
                SlideChanged(this, beforeChangeIndex);
        }

        private void Handler_CheckSlideTransition()
        {
            if (CheckSlideTransition != null)
                CheckSlideTransition(this);
        }

        /// <summary>
        /// Mirrors the selected ink tool onto the slide show pointer.
        /// </summary>
        /// <param name="boardId">Current board Id</param>
        /// <param name="pointerId">Current pointer Id.</param>
        /// <param name="tool">Current tool.</param>
        /// <param name="inputTypes">Input types the tool applies to.</param>
        void _visuals_ToolChanged(int boardId, int pointerId, InkTool tool,params InputType[] inputTypes)
        {
            if (_presentation != null)
            {
                try
                {
                    PpSlideShowPointerType pointerType = PpSlideShowPointerType.ppSlideShowPointerArrow;
                    System.Windows.Media.Color color = System.Windows.Media.Colors.Black;
                    switch (tool.ToolType)
                    {
                        case ToolType.Erase:
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerEraser;
                            break;
                        case ToolType.Highlighter:
                            PolylineInkTool highlighterInkTool = tool as PolylineInkTool;
                            // Highlighter keeps the pen RGB but forces alpha to 90 out of 255, so
                            // the pointer draws partly transparent.
                            color = System.Windows.Media.Color.FromArgb(((byte)90), highlighterInkTool.PenColor.R, highlighterInkTool.PenColor.G, highlighterInkTool.PenColor.B);
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                            break;
                        case ToolType.Pen:
                            color = (tool as PolylineInkTool).PenColor;
                            pointerType = PpSlideShowPointerType.ppSlideShowPointerPen;
                            break;
                    }

                    // The eraser sets only the pointer type; colour is applied only for pen-type
                    // pointers, and the default arrow keeps black unused.
                    _presentation.SlideShowWindow.View.PointerType = pointerType;
                    if (pointerType == PpSlideShowPointerType.ppSlideShowPointerPen)
                    {
                        System.Drawing.Color highlightColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
                        // Win32 colour packs R, G and B into an int and drops alpha, so the slide
                        // show pointer gets the colour but not the transparency.
                        _presentation.SlideShowWindow.View.PointerColor.RGB = System.Drawing.ColorTranslator.ToWin32(highlightColor);
                    }
                }                
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets the rectangle for the presentation.
        /// </summary>
        /// <returns>Presentation rectangle.</returns>
        public override Rect GetPresentationRect()
        {
            return _geometry.Rect;
        }        

        internal void UpdateLocation()
        {
            Rect old = _geometry.Rect;
            // The geometry struct is copied here, so previousGeometry keeps the old rectangle and
            // scale after _geometry is recalculated below.
            var previousGeometry = Geometry;

            Rect newLocation = CalculatePresentationWindowLocation();
            _geometry.Rect = newLocation;
 
            if (Visuals != null && Visuals.Acetate != null && Visuals.Acetate.IsVisible)
            {
                var loc = Geometry;

                if (!(loc.Rect.IsEmpty))
                {
                    // A zero width means there was no earlier layout, so there are no annotations
                    // to rescale yet.
                    if (old.Width != 0)
                    {
                        //* We transform the geometry rather than use AcetateLayer's ability to scale. This is because
                        //* we reset the annotations when the ppt page changes 
                        Visuals.TransformAnnotationsForGeometry(previousGeometry, _geometry);
                    }

                    //* Due to not using SD's ability to scale the correct position resulting here since presentation window 
                    //* size is not same as screen size. Has been worked for annotation on slide but current geometry requires to move 
                    //* to cover floating window, ink tool etc.
                    Visuals.Acetate.SetWindowPosition((int)(_geometry.Rect.Left / PowerPointGeometry.dpiX),
                                                    (int)(_geometry.Rect.Top / PowerPointGeometry.dpiY),
                                                    (int)(_geometry.Rect.Width / PowerPointGeometry.dpiX),
                                                    (int)(_geometry.Rect.Height / PowerPointGeometry.dpiY),
                                                    false);
                    Visuals.UpdateSBSDKScaling();
                }
            }
        }

        internal void UpdateOnDisplayChange()
        {
            UpdateLocation();
            if (Visuals != null)
            {
                Visuals.UpdateBoardsOnDisplayChange();
            }
        }

        /// <summary>
        /// To Re-transformation in case of ppt during presentation time do is not on dpi 96. 
        /// In this case SD scaling works with dpi 96 but end resolution adusted by SD considering dpi changes.
        /// To fix this issue added workaround, fix will be based on dpi in rather than hard coding. 
        /// </summary>
        /// <param name="pts"> Poins to reform as Read from scxml</param>
        /// <returns></returns>
        internal System.Collections.Generic.List<System.Windows.Point> RetransformPoints(System.Collections.Generic.List<System.Windows.Point> pts)
        {
            // 96 is the default left if the DPI lookup leaves the values unchanged.
            uint dpix = 96; 
            uint dpiy = 96;
            
            DPIUtils.GetDPIForCurrentDisplayForWindow(new IntPtr(SlideShowWindow.HWND), out dpix, out dpiy);
            
            double xPercentage = ((double)dpix) / 96;
            double yPercentage = ((double)dpiy) / 96;
            System.Collections.Generic.List<Point> pointList = new System.Collections.Generic.List<System.Windows.Point>();
            foreach (Point point in pts)
            {
                // Scales up by DPI/96; at 144 DPI a point at 100,100 becomes 150,150.
                // TransformPoints is the inverse.
                pointList.Add(new System.Windows.Point(point.X*xPercentage , point.Y*yPercentage ));
            }
            return pointList;
        }

        internal System.Collections.Generic.List<System.Windows.Point> TransformPoints(System.Windows.Media.PointCollection pts)
        {
            uint dpix = 96; 
            uint dpiy = 96;

            DPIUtils.GetDPIForCurrentDisplayForWindow(new IntPtr(SlideShowWindow.HWND), out dpix, out dpiy);
            
            double xPercentage = ((double)dpix) / 96;
            double yPercentage = ((double)dpiy) / 96;
            System.Collections.Generic.List<Point> pointList = new System.Collections.Generic.List<System.Windows.Point>();
            foreach(Point point in pts)
            {
                // Divides by DPI/96, undoing RetransformPoints: at 144 DPI, 150,150 becomes
                // 100,100.
                pointList.Add(new System.Windows.Point(point.X/xPercentage ,point.Y/yPercentage ));
            }
            return pointList;
        }

        internal Rect CalculatePresentationWindowLocation()
        {
            uint x, y;
            DPIUtils.GetDPIForCurrentDisplayForWindow(new System.IntPtr(SlideShowWindow.HWND), out x, out y);

            Rect newRect = NativeInteropHelpers.GetWindowRectEx(new IntPtr(SlideShowWindow.HWND), null);
            // WindowRect always holds the outer window bounds; the presentation rectangle may
            // switch to the client area below.
            _geometry.WindowRect = newRect;

            # region Calculating presentation rectangle
            // Out of full screen, the client area is used so the title bar and borders are left
            // out of the slide area.
            if ((int)SlideShowWindow.IsFullScreen == 0)
            {
                // window mode
                newRect = NativeInteropHelpers.GetClientRectEx(new IntPtr(SlideShowWindow.HWND), null);
            }            
            #endregion Calculating presentation rectangle

            # region Geometry calculation
            // Calculate geometry as we did in Acetate
            float pxWidth = (float)PowerPointGeometry.PointsToPixelsX(SlideShowWindow.Presentation.PageSetup.SlideWidth) * ((float)x / 96.0f);
            float pxHeight = (float)PowerPointGeometry.PointsToPixelsY(SlideShowWindow.Presentation.PageSetup.SlideHeight) * ((float)y / 96.0f);    // since PPT window is invoked on primary monitor, its dpi is considered to calculate presentation rect.
            float winWidth = (float)newRect.Width;
            float winHeight = (float)newRect.Height;


            // A zero height gives a ratio of 1 instead of dividing by zero.
            float winRatio = (winHeight != 0) ? winWidth / winHeight : 1;

            float pxRatio = (pxHeight != 0) ? pxWidth / pxHeight : 1;

            _geometry.Rect = new Rect(newRect.Left, newRect.Top, (double)winWidth, (double)winHeight);
            // The slide is fitted inside the window with equal bars on two sides. Example:
            // 1600x900 window, 1280x720 slide, both 16:9, so the else branch gives width 1600,
            // scale 1.25 and offset 0.
            if (pxRatio > winRatio)
            {
                float newHeight = (pxRatio != 0) ? winWidth / pxRatio : pxHeight;
                _geometry.Scale = (pxHeight != 0F) ? newHeight / pxHeight : 1;
                // The bar offset is divided by the DPI factor so TopLeft is in 96-DPI units; at
                // 144 DPI a 120 px bar becomes 80.
                float y0 = (winHeight - newHeight) / 2 / ((float)x / 96.0f);
                _geometry.TopLeft = new Point(0, (double)y0);
            }
            else
            {
                float newWidth = (pxRatio != 0) ? winHeight * pxRatio : pxWidth;
                _geometry.Scale = (pxWidth != 0F) ? newWidth / pxWidth : 1;
                float x0 = (winWidth - newWidth) / 2 / ((float)x / 96.0f);
                _geometry.TopLeft = new Point((double)x0, 0);
            }
            # endregion Geometry calculation
            return newRect;
        }

        #region Slide Show Matching Timer
        public bool ReadingMode { get; set; }

        /// <summary>
        /// Setup a timer to match the slideShow state, i.e. detect when slide show terminates
        /// or when the user does some action within the slide show
        /// The resolution is at `100' ms
        /// </summary>
        private void setupSlideShowMatchingTimer()
        {
            m_stateMatchingTimer = new System.Windows.Threading.DispatcherTimer();
            m_stateMatchingTimer.Tick += new EventHandler(m_stateMatchingTimer_Tick);
            // TimeSpan ticks are 100 ns, so 1,000,000 ticks is a 100 ms interval.
            m_stateMatchingTimer.Interval = new System.TimeSpan(1000000 * 100 / 100);
            // Starts at 1 so a show that opens on slide 1 does not raise a slide change on the
            // first tick.
            m_currentSlideIndex = 1;
            m_stateMatchingTimer.IsEnabled = true;
        }

        void m_stateMatchingTimer_Tick(object sender, EventArgs e)
        {
            int clickIndex = 0;
            int slideIndex = GetCurrentSlideIndex(out clickIndex);
            // -5 ends polling for good; the timer stops only when someone is listening to
            // ActionRequested, otherwise it keeps polling.
            if (slideIndex == -5 && ActionRequested != null)
            {
                PPT_ActionRequested("SlideShowTerminated");
                m_stateMatchingTimer.Stop();
            }
            else if ((m_currentSlideIndex != slideIndex && m_currentSlideIndex != 0) || m_currentSlideClickIndex != clickIndex)
            {
                _bSendEndSlideNotification = false;
                SetInkingEnabled(true);
                if (m_currentSlideIndex != slideIndex && SlideChanged != null)
                    PPT_SlideChanged(m_currentSlideIndex);
                RefreshData();
            }
            else if (m_currentSlideIndex == 0 && slideIndex == -1)
            {
                //this SetInkingEnabled call is added to disable inking when user press next button in last slide of the ppt.
                SetInkingEnabled(false);
                // The flag makes sure the end-of-show SlideChanged, with -1, is raised only once
                // until a real change clears it.
                if (!_bSendEndSlideNotification && SlideChanged != null)
                {
                    _bSendEndSlideNotification = true;
                    PPT_SlideChanged(slideIndex);
                }
            }
        }

        public void RefreshData()
        {
            int clickIndex = 0;
            int slideIndex = GetCurrentSlideIndex(out clickIndex);
            try
            {
                int slideCount = GetSlideCount();
                if (slideIndex == -1)
                {
                    // When the show is finished (-1), the stored index becomes 0 so later ticks
                    // reach the end-of-show branch.
                    slideIndex = 0;
                }
                m_currentSlideIndex = slideIndex;
                m_currentSlideClickIndex = clickIndex;
            }
            catch (Exception)
            {

            }
        }
        #endregion Slide Show Matching Timer
        #endregion Private Methods

        #region member variables
        private int m_currentSlideIndex = -1;
        private int m_currentSlideClickIndex = -1;
        private PresentationGeometry _geometry;
        private PresentationVisuals _visuals;
        private PresentationDrawing _drawing;
        private EraseAtPointHandler _eraseHandler;        
        private bool _presentationModeIntegrationEnabled = true;
        private Presentation _presentation;
        private List<SMARTInkSDK.Stroke> _previousAnnotations;
        private System.Windows.Threading.DispatcherTimer m_stateMatchingTimer;
        private int _hwndParent;
        private bool bVisLoaded = false;
        private bool _bSendEndSlideNotification = false;
        #endregion member variables
    }

    /// <summary>
    /// Presentation Drawing state has all est related to annotation in ppt presentation.
    /// </summary>
    internal class PresentationDrawing
    {
        /// <summary>
        /// Keyed by slide id; both dictionaries are cleared in Reset.
        /// </summary>
        internal Dictionary<int /*SlideId*/, List<ShapeLineData>> Annotations = new Dictionary<int, List<ShapeLineData>>();
        internal Dictionary<int, List<int>> SlideShapeAnimation = new Dictionary<int, List<int>>();

    }

    class ShapeLineData
    {
        internal Line line;
        internal Shape shape;
        internal System.Drawing.Rectangle bounds = System.Drawing.Rectangle.Empty;
    }

    internal class PowerPointGeometry
    {
        /// <summary>
        /// Screen scale factors, 1 meaning 96 DPI, until Init sets them.
        /// </summary>
        static internal float dpiX = 1;
        static internal float dpiY = 1;

        static internal void Init(double dpix, double dpiy)
        {
            dpiX = (float)dpix;
            dpiY = (float)dpiy;
        }

        static internal float PixelsToScaledPointsX(double value, double presentationScale)
        {
            // A scale within .003 of zero is treated as 1 to avoid dividing by it.
            return PixelsToPointsX(value / (nearf(presentationScale, 0) ? 1 : presentationScale));
        }

        static internal float PixelsToScaledPointsY(double value, double presentationScale)
        {
            return PixelsToPointsY(value / (nearf(presentationScale, 0) ? 1 : presentationScale));
        }

        static internal float PixelsToPointsX(double value)
        {
            // 72 points per inch at 96 × dpiX pixels per inch; at factor 1, 96 px is 72 points.
            return ((float)value) * 72F / (dpiX * 96f);
        }

        static internal float PixelsToPointsY(double value)
        {
            return ((float)value) * 72F / (dpiY * 96f);
        }

        static internal double ScaledPointsToPixelsX(float value, double presentationScale)
        {
            return PointsToPixelsX(value) * (nearf(presentationScale, 0) ? 1 : presentationScale);
        }

        static internal double ScaledPointsToPixelsY(float value, double presentationScale)
        {
            return PointsToPixelsY(value) * (nearf(presentationScale, 0) ? 1 : presentationScale);
        }

        static internal double PointsToPixelsX(float value)
        {
            // Inverse of PixelsToPointsX: at factor 1.5, 72 points is 144 px.
            return (double)value * dpiX * 96f / 72F;
        }

        static internal double PointsToPixelsY(float value)
        {
            return (double)value * dpiY * 96f / 72F;
        }

        static internal bool nearf(double x1, double x2)
        {
            return (Math.Abs(x1 - x2) < .003);
        }
    }

    internal class PresentationToolSource : IToolSource
    {
        /// <summary>
        /// Negative keys stand for input kinds so they cannot collide with real board or pointer
        /// ids.
        /// </summary>
        private const int HIDTypeFinger = -6;
        private const int HIDTypeStylus = -7;
        private const int HIDTypeEraser = -8;

        private Dictionary<int, InkTool> _toolMap = new Dictionary<int, InkTool>();
        private bool _bIsInkingAllowed = true;

        public PresentationToolSource()
        {
            _toolMap[HIDTypeStylus] = new PolylineInkTool(System.Windows.Media.Colors.Red, 3, false, false);
            _toolMap[HIDTypeFinger] = new SelectionTool();
            _toolMap[HIDTypeEraser] = new EraserInkTool();
        }

        internal void helper_PointerTypeChanged(int boardId, int pointerId, InkTool tool,params InputType[] inputTypes)
        {
            Trace.WriteLine(string.Format("Presentation tool change {0}, {1}, {2}", boardId, pointerId, tool.CreationXML));
            // One tool is stored under the board id, the pointer id and every input type listed,
            // so a lookup by any of them finds it.
            _toolMap[boardId] = tool;
            _toolMap[pointerId] = tool;
            if (inputTypes.Contains(InputType.Eraser))
            {
                _toolMap[HIDTypeEraser] = tool;
            }
            if (inputTypes.Contains(InputType.Finger))
            {
                _toolMap[HIDTypeFinger] = tool;
            }

            if (inputTypes.Contains(InputType.Pen))
            {
                _toolMap[HIDTypeStylus] = tool;
            }
        }

        public bool IsInkingAllowed
        {
            get
            {
                return _bIsInkingAllowed;
            }
            set
            {
                _bIsInkingAllowed = value; 
            }
        }
        public InkTool GetToolForPointerId(int pointerId)
        {
            //if it is disabled by board then we should return selection tool. This nullifies whatever is the tool plugin decides as per user setting.
            if (!_bIsInkingAllowed)
            {
                // A new selection tool is returned on each call while inking is off, overriding
                // any mapped tool.
                return new SelectionTool();
            }

            if (_toolMap.ContainsKey(pointerId)) return _toolMap[pointerId];
            // Null for an id that was never mapped.
            return null;
        }

        public DraveZo.BrushPattern.BrushPatternMap GetPatternMap(int pointerId)
        {
            return null;
        }
    }
}
