using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Base annotation holding ink points in local coordinates, a matrix to the parent space, the
    /// WPF elements that draw it and its bounding rectangle.
    /// </summary>
    public class InkBase
    {
        public enum CapStyle
        {
            None,
            Start,
            End
        }

        public event EventHandler TemporaryAnnotationShouldBeRemoved;
        public event EventHandler AnnotationCompletedActionRequired;

        public bool IsActiveStroke { get; set; }
        public bool NeedSplit { get; set; }
        protected Color _color;
        protected double _penWidth;
        //A Matrix always converts local coordinate space into parent (global) coordinate space. 
        protected List<InkPoint> _points = new List<InkPoint>();
        protected double _opacity = 1;
        /// <summary>
        /// Local-to-parent transform; _matrixInverted mirrors it only while it is invertible.
        /// </summary>
        protected Matrix _matrix = Matrix.Identity;
        protected Matrix _matrixInverted = Matrix.Identity;
        
        protected DateTime _timeStamp;
        protected bool _temporary;
        protected bool _hasActionOnCompleted;

        public List<InkPoint> Points { get { return _points; } }
        /// <summary>
        /// Points mapped into parent space; a new array is built on each read, so cache it when
        /// indexing in a loop.
        /// </summary>
        public Point[] TransformedPoints { get { return _matrix.Transform(_points); } }

        public DateTime TimeStamp { get { return _timeStamp; } }
        public Color Color { get { return _color; } }
        public double PenWidth { get { return _penWidth; } }

        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; UpdateOpacity(); }
        }
        /// <summary>
        /// Only Path elements take the opacity; other element types keep their own.
        /// </summary>
        protected void UpdateOpacity()
        {
            foreach (var e in Element)
            {
                if (e is Path)
                {
                    (e as Path).Opacity = _opacity;
                }
            }
        }

        private int _id = -1;
        protected List<UIElement> _uiElements = new List<UIElement>();
        public IEnumerable<UIElement> Element { get { return _uiElements; } }
        /// <summary>
        /// Bounding box of the untransformed points; Rect.Empty until the first point arrives.
        /// </summary>
        protected Rect _originalRect = Rect.Empty;

        protected bool _eraseable = true;
        protected bool _groupable = true;
        
        public int Id { get { return _id; } set { _id = value; } }
        public virtual Matrix Matrix
        {
            get { return _matrix; }
            set {
                _matrix = value;
                // A singular matrix (e.g. a zero scale) leaves the previous inverse in place, so
                // MatrixInverse can go stale.
                if (_matrix.HasInverse)
                {
                    _matrixInverted = _matrix;
                    _matrixInverted.Invert();
                }
            }
        }
        public Matrix MatrixInverse { get { return _matrixInverted; } }

        internal virtual bool ValidateHitTest(Point pt)
        {
            return true;
        }

        /// <summary>
        /// Pads the local bounds by half the pen width on each side and keeps at least 1 unit in
        /// each direction. Example: rect (10,10,40,20) with pen 4 gives (8,8,44,24).
        /// </summary>
        public virtual Rect GetBounds()
        {
            double width = _originalRect.Width + _penWidth;
            if (width <= 0)
            {
                width = 1;
            }
            double height = _originalRect.Height + _penWidth;
            if (height <= 0)
            {
                height = 1;
            }
            return new Rect(_originalRect.X - _penWidth / 2, _originalRect.Y - _penWidth / 2, width, height);
        }

        /// <summary>
        /// Transforms only two corners, so under a rotation or a flip the width or height can come
        /// out wrong or negative.
        /// </summary>
        public virtual Rect GetTransformedBounds()
        {
            Point topLeft = _matrix.Transform(new Point(_originalRect.Left, _originalRect.Top));
            Point bottomRight = _matrix.Transform(new Point(_originalRect.Right, _originalRect.Bottom));
            return new Rect(topLeft.X - _penWidth / 2, topLeft.Y - _penWidth / 2,
                            bottomRight.X - topLeft.X + _penWidth, bottomRight.Y - topLeft.Y + _penWidth);
        }

        public virtual void RemoveFromCanvas(Canvas canvas, bool preserveData = false)
        {
            foreach (var uiElement in _uiElements)
            {
                canvas.Children.Remove(uiElement);
            }
        }

        public virtual void AddToCanvas(Canvas canvas)
        {
            if (canvas != null)
            {
                foreach (var uiElement in _uiElements)
                {
                    if (!canvas.Children.Contains(uiElement))
                    {
                        canvas.Children.Add(uiElement);
                    }
                }
            }
        }

        /// <summary>
        /// Inserting in reverse at one index leaves the elements in their original order; an index
        /// outside the child range appends instead.
        /// </summary>
        public virtual void InsertToCanvas(Canvas canvas, int index)
        {
            if (canvas != null)
            {
                if (index >= 0 && index < canvas.Children.Count)
                {
                    foreach (var uiElement in Enumerable.Reverse(_uiElements))
                    {
                        if (!canvas.Children.Contains(uiElement))
                        {
                            canvas.Children.Insert(index, uiElement);
                        }
                    }
                }
                else
                {
                    AddToCanvas(canvas);
                }
            }
        }

        public InkBase(Color color, double penWidth)
        {
            _color = color;
            _penWidth = penWidth;
            _timeStamp = DateTime.Now;
            IsActiveStroke = false;
            NeedSplit = false;
        }

        /// <summary>
        /// Skips a point equal to the previous one and grows the bounds to at least 1x1. Always
        /// returns false here.
        /// </summary>
        public virtual bool AddPoint(InkPoint point)
        {
            IsActiveStroke = true;
            if (_points.Count == 0)
            {
                // The first point starts the bounds as a 1x1 box at that point.
                _originalRect = new Rect(point.X, point.Y, 1, 1);
            }
            else
            {
                InkPoint prevPoint = _points[_points.Count - 1];
                if ((prevPoint.X == point.X) && (prevPoint.Y == point.Y))
                {
                    return false;
                }
            }
            
            // Right and bottom are taken before X and Y move, because changing X or Y would shift
            // Right and Bottom.
            double right = Math.Max(_originalRect.Right, point.X);
            double bottom = Math.Max(_originalRect.Bottom, point.Y);

            _originalRect.X = Math.Min(_originalRect.X, point.X);
            _originalRect.Y = Math.Min(_originalRect.Y, point.Y);
            _originalRect.Width = Math.Max(right - _originalRect.X, 1);
            _originalRect.Height = Math.Max(bottom - _originalRect.Y, 1);

            _points.Add(point);
            
            return false;
        }

        /// <summary>
        /// Clears the link on the last point so splitting and drawing treat it as a stroke end.
        /// </summary>
        public virtual bool CompleteStroke(InkPoint point)
        {
            IsActiveStroke = false;
            if (_points.Count > 0)
            {
                InkPoint p = _points[_points.Count - 1];
                p.IsConnectedToNext = false;
                // InkPoint is written back because a modified copy of a struct does not change the
                // list item.
                _points[_points.Count - 1] = p;
            }
            return false;
        }

        /// <summary>
        /// Replaces the matrix; ApplyTransform below multiplies onto it instead.
        /// </summary>
        public virtual void Transform(Matrix mat)
        {
            Matrix = mat;

            foreach (var uiElement in _uiElements)
            {
                uiElement.RenderTransform = new MatrixTransform(mat);
            }
        }

        /// <summary>
        /// this function multiplies matrix, as opposed to setting it like Transform above.
        /// </summary>
        /// <param name="mat">matrix to be applied</param>
        public virtual void ApplyTransform(Matrix mat)
        {
            Matrix = Matrix.Multiply(_matrix, mat);
            
            foreach (var uiElement in _uiElements)
            {
                uiElement.RenderTransform = new MatrixTransform(_matrix);
            }
        }

        public virtual bool RedrawPath()
        {
            return false;
        }

        /// <summary>
        /// Cuts the stroke at every point whose IsConnectedToNext is false. Pieces left empty are
        /// dropped and each piece takes this ink's matrix.
        /// </summary>
        public virtual List<InkBase> SplitAnnotation()
        {
            List<InkBase> splittedInks = new List<InkBase>();

            //Create the minimum number of split ink strokes, based on ink points
            InkBase split = this.NewInk();
            split.SetLineCap(CapStyle.Start, this);
            splittedInks.Add(split);
            foreach (InkPoint p in _points)
            {
                split.AddPoint(p);
                if (!p.IsConnectedToNext)
                {
                    // Last point must be the real end of the stroke
                    if (_points[_points.Count - 1] == p)
                        split.SetLineCap(CapStyle.End, this);

                    split.CompleteStroke(p);
                    split = this.NewInk();
                    splittedInks.Add(split);
                }
            }
            if (_points.Count > 0)
                split.CompleteStroke(_points[_points.Count - 1]);

            List<InkBase> result = new List<InkBase>();
            // Copy valid splits and dispose invalid ones
            foreach (InkBase s in splittedInks)
            {
                if (s.Points.Count != 0)
                    result.Add(s);
            }

            foreach(InkBase ink in result)
            {
                ink.Transform(Matrix);
            }

            return result;
        }

        public virtual InkBase NewInk()
        {
            return new InkBase(_color, _penWidth);
        }

        public virtual void SetLineCap(CapStyle style, InkBase inkBase)
        {
            // Nothing to do here
        }

        public virtual Stroke ToStroke()
        {
            var drawingAttributes = new DrawingAttributes();
            drawingAttributes.Width = _penWidth;
            drawingAttributes.Height = _penWidth;
            // Opacity 0..1 is scaled to an alpha byte, e.g. 0.5 gives 127 after the cast
            // truncates.
            drawingAttributes.Color = Color.FromArgb((byte)(_opacity * 255), _color.R, _color.G, _color.B);

            // Stroke points are in parent space, since the matrix is baked in.
            var points = _matrix.Transform(_points);
            var stylusPoints = new StylusPointCollection();
            if (points != null)
            {
                foreach (Point p in points)
                {
                    stylusPoints.Add(new StylusPoint(p.X, p.Y));
                }
            }

            return new Stroke(stylusPoints, drawingAttributes);
        }

        /// <summary>
        /// Builds a round-capped Path with an empty figure, registers it in _uiElements and hands
        /// back the figure so the caller can fill it.
        /// </summary>
        protected virtual Path InitializePath(Color color, double penWidth, out PathFigure figure, bool bUseOpacity = true)
        {
            Path path = new Path();
            path.Stroke = new SolidColorBrush(color);
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeThickness = penWidth;
            path.Opacity = bUseOpacity ? this._opacity : 1;

            figure = new PathFigure();
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            path.Data = geometry;
            path.RenderTransform = new MatrixTransform(this._matrix);
            _uiElements.Add(path);
            return path;
        }

        /// <summary>
        /// This method detects whether a stroke is actually a single dot or not.
        /// If it is, create another stroke around it (DOT_WIDTH = 30 is unit in ink-point x-y corrdinates)
        /// such that the small dot will not disappear upon Cloud operations where in the Ink Slate the ink is rendered
        /// as paths after download.
        /// </summary>
        /// <returns></returns>
        protected bool AddClickHelper()
        {
            if(this.Points.Count > 0)
            {
                PathFigure fig = null;
                // Alpha 1 of 255 keeps the helper nearly invisible while still hit-testable.
                Color clickHelperColor = Color.FromArgb(1, this.Color.R, this.Color.G, this.Color.B);
                //regardless of transparency adjustments, or (resolution-dependent) line width of main ink
                //using a specific 30 unit width helps make this hover-detection ink invisble and consistent
                InitializePath(clickHelperColor, 30, out fig);
                // The polyline repeats the first point after StartPoint, which only adds a
                // zero-length segment.
                fig.StartPoint = this.Points[0].PointData;
                PolyLineSegment pp = new PolyLineSegment(this.Points.ToPointArray(), true);
                fig.Segments.Add(pp);
                return true;
            }
            return false;
        }

        #region Finish Strokes

        /// <summary>
        /// Does the current timestamp - this ink's timestamp exceed the provided timeout
        /// (the strokes might evaporate it has been long enough)
        /// </summary>
        /// <param name="timeoutTime"></param>
        /// <returns></returns>
        public bool ShouldFinishStroke(int timeoutTime)
        {
            // Measured from construction, not from the last point added.
            TimeSpan ts = DateTime.Now.Subtract(_timeStamp);
            return ts.TotalMilliseconds > timeoutTime;
        }

        #endregion
        public bool IsEraseable
        {
            // A stroke still being drawn can never be erased.
            get { return !IsActiveStroke && _eraseable; }
        }

        public bool IsGroupable
        {
            get { return _groupable; }
        }

        public bool IsTemporary
        {
            get {return _temporary;}
        }

        public bool ActionOnCompleted
        {
            get { return _hasActionOnCompleted; }
        }

        //Perform some action upon completion of a stroke, e.g. recognise
        public virtual void PerformCompletedAction(IInkLayer layer)
        {
        }

        protected void RaiseTemporaryAnnotationShouldBeRemoved()
        {
            if (TemporaryAnnotationShouldBeRemoved != null)
            {
                TemporaryAnnotationShouldBeRemoved(this, EventArgs.Empty);
            }
        }

        protected void RaiseAnnotationCompletedActionRequired()
        {
            if (AnnotationCompletedActionRequired != null)
            {
                AnnotationCompletedActionRequired(this, EventArgs.Empty);
            }
        }
    }
}
