using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Pen ink drawn as one Path: a polyline figure for each connected run of points, optionally
    /// dashed, with optional markers (arrow heads, circles, squares...) at the line's start and end.
    /// </summary>
    public class Ink : InkBase
    {
        public enum MarkerStyle
        {
            None,
            NONE = None,
            Arrow,
            ArrowBegin,
            ArrowEnd,
            OpenArrow,
            StealthArrow,
            Circle,
            Diamond,
            Spot,
            Square,
            Straight
        }

        /// <summary>
        /// Dots and very short strokes get an almost invisible wide helper path, so they can still
        /// be hit; subclasses that draw differently turn it off.
        /// </summary>
        protected bool _shouldHaveClickHelper = true;

        private DoubleCollection _dashArray;
        private PathGeometry _geometry;
        private PolyLineSegment _segment;

        public Ink(Color color, double penWidth)
            : base(color, penWidth)
        {
        }

        /// <summary>
        /// Dash and gap lengths in pen widths; null draws a solid line. Setting it restyles the
        /// paths already drawn.
        /// </summary>
        public DoubleCollection DashArray
        {
            get { return _dashArray; }
            set
            {
                _dashArray = value;
                foreach (Path path in _uiElements.OfType<Path>())
                {
                    path.StrokeDashArray = _dashArray;
                }
            }
        }

        public List<double> DashArrayList
        {
            get { return _dashArray == null ? null : new List<double>(_dashArray); }
        }

        public MarkerStyle MarkerStart { get; set; }
        public MarkerStyle MarkerEnd { get; set; }

        /// <summary>
        /// Reads a marker name as the tool XML writes it, bare ("ArrowEnd") or as a reference
        /// ("url(#ArrowEnd3)"), in any case; anything else is None.
        /// </summary>
        public static MarkerStyle StringToMarkerStyle(string marker)
        {
            if (string.IsNullOrEmpty(marker))
                return MarkerStyle.None;
            string name = marker.Trim();
            if (name.StartsWith("url(#", StringComparison.OrdinalIgnoreCase) && name.EndsWith(")"))
                name = name.Substring(5, name.Length - 6);
            name = name.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            MarkerStyle style;
            if (Enum.TryParse(name, true, out style) && Enum.IsDefined(typeof(MarkerStyle), style))
                return style;
            return MarkerStyle.None;
        }

        /// <summary>
        /// True when the point made a new element (the first point creates the Path).
        /// </summary>
        public override bool AddPoint(InkPoint point)
        {
            int count = _points.Count;
            base.AddPoint(point);
            if (_points.Count == count)
                return false;
            return AppendPoint(point, count == 0 || !_points[count - 1].IsConnectedToNext);
        }

        public override bool CompleteStroke(InkPoint point)
        {
            base.CompleteStroke(point);
            DrawMarkers();
            if (_shouldHaveClickHelper)
            {
                return AddClickHelper();
            }
            return Points.Count > 0;
        }

        /// <summary>
        /// Rebuilds the figures from Points (after erasing changed them); false when nothing is
        /// shown.
        /// </summary>
        public override bool RedrawPath()
        {
            if (_uiElements.Count == 0)
            {
                return false;
            }

            ClearPathElements(_uiElements);
            if (_uiElements.Count == 0)
            {
                _geometry = null;
            }
            for (int i = 0; i < _points.Count; i++)
            {
                AppendPoint(_points[i], i == 0 || !_points[i - 1].IsConnectedToNext);
            }
            DrawMarkers();
            if (_shouldHaveClickHelper && _uiElements.Count > 0 && Points.Count > 0)
            {
                AddClickHelper();
            }
            return true;
        }

        /// <summary>
        /// Takes the Paths out of the element list; returns how many there were.
        /// </summary>
        protected virtual int ClearPathElements(List<UIElement> uiElements)
        {
            int count = uiElements.Count;
            uiElements.Clear();
            return count;
        }

        public override InkBase NewInk()
        {
            Ink ink = new Ink(_color, _penWidth);
            ink.DashArray = _dashArray;
            ink.Opacity = _opacity;
            return ink;
        }

        /// <summary>
        /// A piece split off this ink keeps the start marker if it begins the line and the end
        /// marker if it ends it.
        /// </summary>
        public override void SetLineCap(CapStyle style, InkBase inkBase)
        {
            Ink source = inkBase as Ink;
            if (source == null)
                return;
            if (style == CapStyle.Start)
                MarkerStart = source.MarkerStart;
            else if (style == CapStyle.End)
                MarkerEnd = source.MarkerEnd;
        }

        /// <summary>
        /// The geometry of this ink's Path, creating the Path on first use.
        /// </summary>
        protected PathGeometry Geometry
        {
            get
            {
                if (_geometry == null)
                {
                    PathFigure figure;
                    Path path = InitializePath(_color, _penWidth, out figure);
                    path.StrokeDashArray = _dashArray;
                    _geometry = (PathGeometry)path.Data;
                    _geometry.Figures.Remove(figure);
                }
                return _geometry;
            }
        }

        /// <summary>
        /// Draws one more point: it starts a new figure, or extends the current one. True when
        /// the Path was created for it.
        /// </summary>
        protected virtual bool AppendPoint(InkPoint point, bool startFigure)
        {
            bool created = _geometry == null;
            if (startFigure || _segment == null)
            {
                PathFigure figure = new PathFigure();
                figure.StartPoint = point.PointData;
                figure.IsFilled = false;
                _segment = new PolyLineSegment();
                figure.Segments.Add(_segment);
                Geometry.Figures.Add(figure);
            }
            else
            {
                _segment.Points.Add(point.PointData);
            }
            return created;
        }

        private void DrawMarkers()
        {
            int n = _points.Count;
            if (n < 2)
                return;
            AddMarker(MarkerStart, _points[0].PointData, _points[1].PointData);
            AddMarker(MarkerEnd, _points[n - 1].PointData, _points[n - 2].PointData);
        }

        /// <summary>
        /// Draws the marker at tip, facing away from the neighbouring point; its size is three pen
        /// widths.
        /// </summary>
        private void AddMarker(MarkerStyle style, Point tip, Point neighbour)
        {
            if (style == MarkerStyle.None)
                return;
            Vector dir = tip - neighbour;
            if (dir.Length == 0)
                return;
            dir.Normalize();
            Vector side = new Vector(-dir.Y, dir.X);
            double size = 3 * _penWidth;
            Point[] outline;
            bool closed = true;
            switch (style)
            {
                case MarkerStyle.Circle:
                case MarkerStyle.Spot:
                    outline = new Point[16];
                    for (int i = 0; i < outline.Length; i++)
                    {
                        double a = 2 * Math.PI * i / outline.Length;
                        outline[i] = tip + (size / 2) * (Math.Cos(a) * dir + Math.Sin(a) * side);
                    }
                    break;
                case MarkerStyle.Square:
                    outline = new[] { tip + size / 2 * (dir + side), tip + size / 2 * (dir - side), tip - size / 2 * (dir + side), tip - size / 2 * (dir - side) };
                    break;
                case MarkerStyle.Diamond:
                    outline = new[] { tip + size / 2 * dir, tip + size / 2 * side, tip - size / 2 * dir, tip - size / 2 * side };
                    break;
                case MarkerStyle.Straight:
                    outline = new[] { tip + size / 2 * side, tip - size / 2 * side };
                    closed = false;
                    break;
                default:
                    // The arrow styles: two barbs back from the tip.
                    outline = new[] { tip - size * dir + size / 2 * side, tip, tip - size * dir - size / 2 * side };
                    closed = style != MarkerStyle.OpenArrow;
                    break;
            }
            PathFigure figure = new PathFigure();
            figure.StartPoint = outline[0];
            figure.IsClosed = closed;
            figure.IsFilled = false;
            figure.Segments.Add(new PolyLineSegment(outline.Skip(1), true));
            Geometry.Figures.Add(figure);
        }
    }
}
