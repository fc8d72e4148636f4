using VellaNia.Creative;
using DraveZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VellaNia
{
    /// <summary>
    /// Ink drawn as pieces of at most SplitThreshhold points, each a CreativePenFrameworkElement
    /// filled with a clone of the brush pattern, optionally backed by two Paths sharing one
    /// geometry: a full-width stroke in the primary colour and a 0.9-width stroke in the secondary
    /// colour.
    /// </summary>
    public class CreativeInk : InkBase
    {
        /// <summary>
        /// Point budget per rendered piece; a live stroke starts a new piece once the current one
        /// holds this many points, and redraw and split cut runs at the same count.
        /// </summary>
        private const int SplitThreshhold = 1000;

        private const string BGR_PATH_NAME = "BGR";
        private const string SECONDARY_PATH_NAME = "SECONDARY";

        private long _timestamp_prev_p0 = System.DateTime.Now.Ticks;


        private CreativePenFrameworkElement _fwElement;

        // Render a background color behind the ink using Paths.
        PathFigure _activeFigure;
        PolyLineSegment _activeSegment;
        private bool _strokeStarted;
        protected bool _shouldHaveClickHelper;
        protected Brush _fillBrush;

        bool _hasBackgroundColor;
        Color _secondaryPenColor;

        /// <summary>
        /// The background Paths are created only when color differs from default(Color), which is
        /// transparent black with all channels zero.
        /// </summary>
        public CreativeInk(Color color, double penWidth, Brush brushPattern)
            : base(color, penWidth)
        {
            // The pattern is cloned so each ink owns its brush.
            _fillBrush = brushPattern.Clone();
            if (color != default(Color))
            {
                _hasBackgroundColor = true;
            }
        }

        /// <summary>
        /// Setting this recolours every already-created Path named SECONDARY; pieces created later
        /// read the field directly.
        /// </summary>
        public Color SecondaryPenColor
        {
            get
            {
                return _secondaryPenColor;
            }

            set
            {
                _secondaryPenColor = value;

                // Update the pen color circle
                foreach (UIElement u in _uiElements)
                {
                    if (u is System.Windows.Shapes.Path)
                    {
                        if (SECONDARY_PATH_NAME.Equals(((System.Windows.Shapes.Path)u).Name))
                        {
                            ((System.Windows.Shapes.Path)u).Stroke = new SolidColorBrush(_secondaryPenColor);
                        }
                    }
                }
            }
        }
        #region virtual function implementation
        /// <summary>
        /// Order matters: the background Path is added first, then the secondary Path, then the
        /// pattern element, so the pattern draws on top. Both Paths share geometry g, so points
        /// added to _activeSegment show in both.
        /// </summary>
        void InitializeNewStroke(InkPoint point)
        {
            // Background color:
            if (_hasBackgroundColor)
            {
                _activeFigure = new PathFigure();
                _activeFigure.StartPoint = point.PointData;
                _activeSegment = new PolyLineSegment();
                _activeFigure.Segments.Add(_activeSegment);

                PathGeometry g = new PathGeometry();
                g.Figures.Add(_activeFigure);

                Path path = new Path();
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeLineJoin = PenLineJoin.Round;
                path.StrokeThickness = _penWidth;
                path.Stroke = new SolidColorBrush(_color);
                path.Name = BGR_PATH_NAME;
                path.Data = g;
                path.RenderTransform = new MatrixTransform(_matrix);
                _uiElements.Add(path);


                // Secondary color
                path = new Path();
                path.Name = SECONDARY_PATH_NAME;
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeLineJoin = PenLineJoin.Round;
                // The secondary stroke is 90% of the width, leaving a thin rim of the primary
                // colour visible on each side, e.g. width 10 leaves 0.5 per side.
                path.StrokeThickness = _penWidth * 0.9d;
                path.Stroke = new SolidColorBrush(_secondaryPenColor);
                path.Data = g;
                path.RenderTransform = new MatrixTransform(_matrix);
                _uiElements.Add(path);
            }

            _fwElement = new CreativePenFrameworkElement(point, _penWidth, _fillBrush);
            _fwElement.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(_fwElement);
        }

        /// <summary>
        /// Builds a piece from stored points. The pattern element is created first because the
        /// figure's start point and segment points come from it. It is added to _uiElements last so
        /// it stays on top of the Paths.
        /// </summary>
        void InitializeNewStroke(List<InkPoint> points)
        {
            _fwElement = new CreativePenFrameworkElement(points, _penWidth, _fillBrush);
            _fwElement.RenderTransform = new MatrixTransform(_matrix);

            // Background color:
            if (_hasBackgroundColor)
            {
                _activeFigure = new PathFigure();
                _activeFigure.StartPoint = _fwElement.StartPoint.PointData;
                _activeSegment = new PolyLineSegment();
                _activeFigure.Segments.Add(_activeSegment);

                foreach (InkPoint p in _fwElement.Points)
                {
                    _activeSegment.Points.Add(p.PointData);
                }

                PathGeometry g = new PathGeometry();
                g.Figures.Add(_activeFigure);

                Path path = new Path();
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeLineJoin = PenLineJoin.Round;
                path.StrokeThickness = _penWidth;
                path.Stroke = new SolidColorBrush(_color);
                path.Name = BGR_PATH_NAME;
                path.Data = g;
                path.RenderTransform = new MatrixTransform(_matrix);
                _uiElements.Add(path);


                // Secondary color
                path = new Path();
                path.Name = SECONDARY_PATH_NAME;
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeLineJoin = PenLineJoin.Round;
                path.StrokeThickness = _penWidth * 0.9d;
                path.Stroke = new SolidColorBrush(_secondaryPenColor);
                path.Data = g;
                path.RenderTransform = new MatrixTransform(_matrix);
                _uiElements.Add(path);
            }
            _uiElements.Add(_fwElement);
        }




        /// <summary>
        /// Returns true only when this point began a new piece, so the caller can record a start
        /// time.
        /// </summary>
        public override bool AddPoint(InkPoint point)
        {
            // Add the point to our collection
            base.AddPoint(point);

            bool recordStrokeStartAnnotationPoint = false;
            // A new piece begins on the first point or once the current piece reaches
            // SplitThreshhold points. The old piece stays in _uiElements, and its background
            // figure is no longer extended.
            if (!_strokeStarted || ShouldSplitStroke())
            {
                _strokeStarted = true;
                InitializeNewStroke(point);
                // The element returns a point for the background polyline, or null when no
                // background point should be added for this input.
                Point? splitPoint = _fwElement.AddPoint(point);
                // _activeSegment stays null when there is no background colour, so only the
                // pattern is extended.
                if (_activeSegment != null && splitPoint != null)
                {
                    _activeSegment.Points.Add(splitPoint.Value);
                }

                // We need to record a start time if this is a new annotation
                recordStrokeStartAnnotationPoint = true;
            }
            else
            {
                Point? splitPoint = _fwElement.AddPoint(point);
                if (_activeSegment != null && splitPoint != null)
                {
                    _activeSegment.Points.Add(splitPoint.Value);
                }
            }
            return recordStrokeStartAnnotationPoint;
        }

        /// <summary>
        /// _points is rebuilt from the points held by every pattern piece, so it reflects what the
        /// pieces kept rather than the raw input sequence.
        /// </summary>
        public override bool CompleteStroke(InkPoint point)
        {
            base.CompleteStroke(point);

            _points = new List<InkPoint>();
            foreach (UIElement u in _uiElements)
            {
                if (u is CreativePenFrameworkElement)
                {
                    _points.AddRange((u as CreativePenFrameworkElement).Points);
                }
            }
            // When the click helper is not wanted, an empty stroke reports false.
            if (_shouldHaveClickHelper)
            {
                return AddClickHelper();
            }
            else
            {
                return Points.Count > 0;
            }
        }
        #endregion // virtual function implementation

        #region private methods
        /// <summary>
        /// True when no piece exists yet or the current one is full, e.g. after 1000 points the
        /// 1001st starts a new piece.
        /// </summary>
        private bool ShouldSplitStroke()
        {
            if (_fwElement == null)
            {
                return true;
            }
            else if (_fwElement != null && _fwElement.PointCount >= SplitThreshhold)
            {
                return true;
            }
            else return false;
        }

        private int ClearPathElements(List<UIElement> uiElements)
        {
            if (uiElements != null)
            {
                int numElements = uiElements != null ? uiElements.Count : 0;
                uiElements.Clear();
                return numElements;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Rebuilds every visual from Points. The method returns false without rebuilding when
        /// nothing is currently shown.
        /// </summary>
        public override bool RedrawPath()
        {
            int start = Environment.TickCount;
            // An empty element list means nothing is on screen, so nothing is rebuilt.
            if (_uiElements.Count == 0) 
            { 
                return false; 
            }

            // First clear out existing path elements (not Storyboards) from the _uiElements list
            ClearPathElements(_uiElements);

            // We want to avoid adding strokes that are too long to render, so chop them into 
            // acceptable lengths.
            List<InkPoint> tempPointList = null;
            int pointCount = Points.Count;
            for (int i = 0; i < pointCount; i++)
            {
                // Render a new framework piece if we are at the end of our allotted render point count
                // or if we experience a pen-up event (unless we are in hover strokes, which need to be handled like single strokes)
                if (tempPointList == null || tempPointList.Count >= SplitThreshhold || (i != 0 && !Points[i - 1].IsConnectedToNext))
                {
                    // Initialize the new framework
                    if (tempPointList != null)
                    {
                        // Pieces are built one run behind: each run is flushed when the next one
                        // starts, and the last run is flushed after the loop.
                        InitializeNewStroke(tempPointList);
                    }

                    tempPointList = new List<InkPoint>();
                    _strokeStarted = true;
                    tempPointList.Add(Points[i]);
                }
                else
                {
                    tempPointList.Add(Points[i]);
                }
            }

            // Flush out any left-over segments
            if (tempPointList != null)
            {
                InitializeNewStroke(tempPointList);
            }
            return true;
        }

        /// <summary>
        /// Splits this ink into separate CreativeInk objects along the same boundaries as
        /// RedrawPath. Each result keeps the colour, pattern and secondary colour, and receives
        /// this ink's Matrix.
        /// </summary>
        public override List<InkBase> SplitAnnotation()
        {
            int start = Environment.TickCount;

            List<InkBase> results = new List<InkBase>();
            // The first ink is added before any points exist. If there are no points it stays
            // empty and is removed below, giving an empty list.
            CreativeInk splitInk = NewInk() as CreativeInk;
            results.Add(splitInk);

            // We want to avoid adding strokes that are too long to render, so chop them into 
            // acceptable lengths.
            List<InkPoint> tempPointList = null;
            int pointCount = Points.Count;
            for (int i = 0; i < pointCount; i++)
            {
                // Render a new framework piece if we are at the end of our allotted render point count
                // or if we experience a pen-up event (unless we are in hover strokes, which need to be handled like single strokes)
                if (tempPointList == null || tempPointList.Count >= SplitThreshhold || (i != 0 && !Points[i - 1].IsConnectedToNext))
                {
                    // Initialize the new framework
                    if (tempPointList != null && tempPointList.Count > 0)
                    {
                        // Start a new points list
                        splitInk.InitWithPoints(tempPointList);
                        // A fresh ink is started only after the previous one was filled, so each
                        // result holds exactly one run.
                        splitInk = NewInk() as CreativeInk;
                        results.Add(splitInk);
                    }

                    tempPointList = new List<InkPoint>();
                    tempPointList.Add(Points[i]);
                }
                else
                {
                    tempPointList.Add(Points[i]);
                }
            }

            // Flush out any left-over segments
            if (tempPointList != null && tempPointList.Count > 0)
            {
                splitInk.InitWithPoints(tempPointList);
            }

            // Remove any that have no points in them
            for (int i = results.Count - 1; i >= 0; i--)
            {
                if (results[i].Points.Count == 0)
                {
                    results.RemoveAt(i);
                }
                else
                {
                    results[i].Transform(Matrix);
                }
            }

            return results;
        }

        public override InkBase NewInk()
        {
            return new CreativeInk(_color, _penWidth, _fillBrush)
            {
                SecondaryPenColor = _secondaryPenColor
            };
        }
        #endregion // private methods
        // protected methods

        protected void InitWithPoints(List<DraveZo.InkPoint> pts)
        {
            foreach (DraveZo.InkPoint pt in pts)
            {
                base.AddPoint(pt);
            }

            InitializeNewStroke(pts);
            base.CompleteStroke(pts.Last());
        }

        public override void ApplyTransform(Matrix mat)
        {
            base.ApplyTransform(mat);
        }

        public override void Transform(Matrix mat)
        {
            base.Transform(mat);
        }
    }
}
