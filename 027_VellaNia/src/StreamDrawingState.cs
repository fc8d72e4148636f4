using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DraveZo;
using VellaNia.Events;
using VellaNia.Tools;

namespace VellaNia
{
    /// <summary>
    /// Keeps per-contact input state: the active tool and stroke, the eraser path, drag info,
    /// gesture detection and mouse proxying.
    /// </summary>
    public class StreamDrawingState
    {
        /// <summary>
        /// Negative ids keep mouse and SDK input apart from real touch contact ids.
        /// </summary>
        public const int MouseContactId = -5;
        public const int SDKContactId = -6;

        /// <summary>
        /// Board units per inch; the gesture detector scales its distance thresholds by it.
        /// </summary>
        private double _boardPixelDensity = GestureData.DefaultBoardPixelDensity;
        private bool _contactDown;
        private Point _lastValidMove = new Point(0, 0);
        private ITool _activeTool;
        private InkBase _activeStroke;

        private EraserTool _eraserTool;
        private HighlighterTool _highlighterTool;
        private int _lastEraserPointIndex = -1;
        public List<Point> EraserPath { get; set; }
        public List<Point> PreviousEraserPath { get; set; }
        public EraserTool EraserTool { get { return _eraserTool; } }

        internal HighlighterTool HighlighterTool
        {
            get
            {
                return _highlighterTool;
            }
            set
            {
                _highlighterTool = value;
            }
        }

        //stores the points of the last 20 positions the pen was at
        const int _recordPointsCount = 20;
        internal Queue<Point> MostRecentPoints { get { return _mostRecentPoints; } }
        protected Queue<Point> _mostRecentPoints;

        private bool _isUntransformedPointNeeded = false;
        public bool IsUntransformedPointNeeded { get { return _isUntransformedPointNeeded; } set { _isUntransformedPointNeeded = value; } }

        internal TouchAndHoldGestureDetector _touchHoldDetector;
        private GestureData _gestureData;
        private DragInfo _dragInfo;
        private bool _eraserThresholdMet;

        private bool _potentialAdornerClick = false;

        private bool _proxyingStreamToMouse = false;

        internal InkBase ActiveStroke { get { return _activeStroke; } }

        internal bool ContactDown { get { return _contactDown; } }

        internal double BoardPixelDensity
        {
            set
            {
                // Zero falls back to the default so thresholds never collapse to zero.
                _boardPixelDensity = value != 0 ? value : GestureData.DefaultBoardPixelDensity;
                if (_touchHoldDetector != null)
                {
                    _touchHoldDetector.SetBoardPixelDensity(_boardPixelDensity);
                }
            }
        }

        internal bool PreventMoveDueToExpansion { get; set; }
        internal ToolType ToolTypeOfPreviousContact { get; set; }

        internal StreamDrawingState(GestureHandler gestureHandler, HighlighterTool highlighter=null)
        {
            if (gestureHandler != null)
            {
                _touchHoldDetector = new TouchAndHoldGestureDetector(gestureHandler , _boardPixelDensity);
            }

            _mostRecentPoints = new Queue<Point>(_recordPointsCount);
            _highlighterTool = highlighter != null ? highlighter : new HighlighterTool();
        }

        /// <summary>
        /// Returns null, and leaves the contact up, when the tool type has no ink tool.
        /// </summary>
        internal InkBase StartDrawing(int pointerId, InkTool tool, Point ptStart, bool enablePointFiltering = true, DraveZo.BrushPattern.BrushPatternMap map = null)
        {
            _activeTool = _CreateTool(tool);

            if (_activeTool != null)
            {
                _contactDown = true;
                _activeTool.SetBrushPatternMap(map);
                _activeTool.Init(pointerId, tool, new InkPoint(ptStart), enablePointFiltering);
                _activeStroke = _activeTool.GetStroke(pointerId);
                return _activeStroke;
            }

            return null;
        }

        internal bool ContinueAction(int pointerId, Point ptNext, out bool elementCountChanged)
        {
            elementCountChanged = false;

            if (_mostRecentPoints != null)
            {
                // Keeps at most 20 recent points, dropping the oldest first.
                if (_mostRecentPoints.Count >= _recordPointsCount)
                {
                    _mostRecentPoints.Dequeue();
                }
                _mostRecentPoints.Enqueue(ptNext);
            }

            if (_contactDown && _activeTool != null)
            {
                if (_isUntransformedPointNeeded)
                {
                    // Make sure ptNext is in the parent (global) coordinate space
                    Matrix global = _activeTool.GetStroke(pointerId).Matrix;
                    global.Invert();
                    ptNext = global.Transform(ptNext);
                }
                elementCountChanged = _activeTool.AddPoint(pointerId, new InkPoint(ptNext));
                return true;
            }
            return false;
        }

        internal bool EndAction(int pointerId, Point ptEnd)
        {
            _mostRecentPoints.Clear();

            if (_contactDown && _activeTool != null)
            {
                if (_isUntransformedPointNeeded)
                {
                    // Make sure ptEnd is in the parent (global) coordinate space
                    Matrix global = _activeTool.GetStroke(pointerId).Matrix;
                    global.Invert();
                    ptEnd = global.Transform(ptEnd);
                    // The flag resets at the end of each stroke, so it has to be set again for
                    // every stroke that needs it.
                    _isUntransformedPointNeeded = false;
                }

                _contactDown = false;

                return _activeTool.Finish(pointerId, new InkPoint(ptEnd));
            }

            _contactDown = false;
            return false;
        }

        #region multi-touch gesture
        internal void BeginGestureDetect(Point pt)
        {
            if (_touchHoldDetector == null )
                return;

            _contactDown = true;

            _proxyingStreamToMouse = false;

            _gestureData = new GestureData(pt, _boardPixelDensity);
            _touchHoldDetector.onTouchStart(pt);
        }

        internal void GestureContinue(Point pt)
        {
            if (_touchHoldDetector == null)
                return;

            if (_gestureData != null)
            {
                _gestureData.AddPoint(pt);
                _touchHoldDetector.onTouchMove(pt);
            }
        }

        internal GestureInfo GestureEnd(Point pt)
        {
            if (_touchHoldDetector == null)
                return null;

            GestureInfo data = null;

            if (_gestureData != null)
            {
                data = _gestureData.EndPoint(pt);

                _touchHoldDetector.onTouchEnd(pt);
            }

            _contactDown = false;
            _activeStroke = null;

            return data;
        }
        #endregion

        #region Drawing

        /// <summary>
        /// A pen with fading gives a magic pen; a highlighter reuses the shared instance; any other
        /// type gives null.
        /// </summary>
        private ITool _CreateTool(InkTool toolProps)
        {
            ITool tool = null;

            if (toolProps != null)
            {
                ToolType toolType = toolProps.ToolType;
                switch (toolType)
                {
                    case ToolType.Pen:
                        {
                            PolylineInkTool polylineInkTool = toolProps as PolylineInkTool;
                            if (polylineInkTool != null && polylineInkTool.FadeEnabled)
                            {
                                return new MagicPenInkTool();
                            }
                        }

                        return new BaseInkTool();
                    case ToolType.Highlighter:
                        return _highlighterTool;
                    case ToolType.CreativePen:
                        if (toolProps as CustomInkTool != null)
                        {
                            return new CreativePenInkTool();
                        }
                        break;
                }
            }
            return tool;
        }
        #endregion

        #region Dragging
        internal bool IsDragging
        {
            get
            {
                return (_contactDown &&
                        _dragInfo != null &&
                        _dragInfo._isDragging);
            }
        }

        internal Group DraggingGroup
        {
            get
            {
                if (_dragInfo == null)
                    return null;
                return _dragInfo._group;
            }
        }

        internal void StartDragging(Point pt, Group group)
        {
            _contactDown = true;
            _proxyingStreamToMouse = false;
            _dragInfo = new DragInfo(group, pt);
            _dragInfo._group = group;
            _dragInfo._isDragging = true;
        }

        internal Point ContinueDragging(Point pt)
        {
            // An origin offset means no movement while no drag is running.
            if (_dragInfo == null || !_dragInfo._isDragging)
                return new Point();

            return _dragInfo.GetOffsetForDragLocation(pt);
        }

        internal bool StopDragging(Point pt, out FlickData flickData)
        {
            flickData = null;
            // True only when the group actually moved, and only then is flick data produced.
            bool retVal = _dragInfo != null && _dragInfo._didDrag;
            _contactDown = false;

            if (retVal)
            {
                flickData = _dragInfo.GetFlickInfo();
            }

            if (_dragInfo != null)
            {
                _dragInfo._isDragging = false;
            }
            return retVal;
        }
        #endregion
        public Point LastValidMove
        {
            get { return _lastValidMove; }
            set
            {
                _lastValidMove.X = value.X;
                _lastValidMove.Y = value.Y;
            }
        }
        #region Erasing
        internal bool EraserThresholdMet
        {
            get { return _eraserThresholdMet; }
        }

        internal List<InkBase> StartErasing(List<InkBase> strokes, Point ptStart, InkTool tool, double displayDPI)
        {
            _eraserThresholdMet = false;
            _lastEraserPointIndex = -1;
            EraserPath = new List<Point>();
            EraserPath.Add(ptStart);
            // Eraser size is divided by DPI and halved into an integer radius, e.g. 96 at DPI 2
            // gives 24.
            int radius = (int)((tool as EraserInkTool).EraserSize / displayDPI / 2.0);
            _eraserTool = new EraserTool(strokes, radius);
            // The threshold was just cleared, so this call never erases; points are held until
            // CanStartEraser and ApplyPendingEraserPoint replay them.
            if (_eraserTool != null)
            {
                _contactDown = true;

                if (_eraserThresholdMet)
                {
                    return _eraserTool.EraserStart(new InkPoint(ptStart));
                }
            }
            return null;
        }

        internal bool CanStartEraser(Point ptNext)
        {
            EraserPath.Add(ptNext);
            // Erasing starts only after the contact moves more than 20 units from where it began.
            if (PointHelper.GetDistance(EraserPath.First(), ptNext) > 20.0)
                _eraserThresholdMet = true;
            return _eraserThresholdMet;
        }

        /// <summary>
        /// Replays one stored eraser point per call; index 0 starts the eraser and complete is set
        /// once the path runs out.
        /// </summary>
        internal List<InkBase> ApplyPendingEraserPoint(out bool complete)
        {
            complete = false;
            _lastEraserPointIndex++;

            if (_lastEraserPointIndex >= EraserPath.Count)
            {
                complete = true;
                return null;
            }

            if (_lastEraserPointIndex == 0)
            {
                return _eraserTool.EraserStart(new InkPoint(EraserPath[0]));
            }
            else
            {
                return _eraserTool.EraserMove(new InkPoint(EraserPath[_lastEraserPointIndex]), _eraserTool.Radius);
            }
        }

        internal List<InkBase> ContinueErasing(Point point, Size size, double displayDPI)
        {
            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);

                int radius = _eraserTool.Radius;
                // A contact size means a finger, so the radius follows the contact size instead of
                // the tool setting.
                if ((size != Size.Empty))
                {
                    //calculating the radius based on size is finger based erasing 
                    //trying to mimic the physical eraser.
                    radius = (int)(Math.Max(size.Width, size.Height) / displayDPI / 2.0);
                }
                return _eraserTool.EraserMove(new InkPoint(point), radius);
            }
            return null;
        }

        internal List<InkBase> EndErasing(Point point, Size size, double displayDPI)
        {
            if (_contactDown && _eraserTool != null)
            {
                EraserPath.Add(point);

                // Keeps a copy of the finished path for later use.
                PreviousEraserPath = new List<Point>(EraserPath);

                _contactDown = false;

                int radius = _eraserTool.Radius;
                if (size != Size.Empty)
                {
                    //calculating the radius based on size is finger based erasing 
                    //trying to mimic the physical eraser.
                    radius = (int)(Math.Max(size.Width, size.Height) / displayDPI / 2.0);
                }

                return _eraserTool.EraserEnd(new InkPoint(point), radius);
            }
            return null;
        }
        #endregion

        #region Mouse/Stylus Noise Filter
        internal bool PotentialAdornerClick
        {
            get { return _potentialAdornerClick; }
            set 
            { 
                _potentialAdornerClick = value;
                // While a possible adorner click is pending the contact counts as down without
                // drawing; clearing it also drops the active stroke.
                if (_potentialAdornerClick == true)
                {
                    _contactDown = true;
                    _proxyingStreamToMouse = false;
                }
                else if (_potentialAdornerClick == false)
                {
                    _contactDown = false;
                    _activeStroke = null;
                }
            }
        }

        internal void StartProxying()
        {
            _contactDown = true;
            _proxyingStreamToMouse = true;
        }

        internal void FinishProxying()
        {
            _contactDown = false;
            _activeStroke = null;
            _proxyingStreamToMouse = false;
        }

        internal bool ProxyingStreamToMouse { get { return _proxyingStreamToMouse; } }
        #endregion
    }
}
