using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Ink from a flat nib held at 45 degrees: each segment is filled as the parallelogram the nib
    /// sweeps, so strokes are broad in one direction and thin across it.
    /// </summary>
    public class CalligraphicInk : Ink
    {
        private Point? _last;

        public CalligraphicInk(Color color, double penWidth)
            : base(color, penWidth)
        {
        }

        /// <summary>
        /// Half the nib: from the nib's centre to its upper-right end.
        /// </summary>
        private Vector Nib
        {
            get { return new Vector(_penWidth / 2 * 0.7071, -_penWidth / 2 * 0.7071); }
        }

        protected override bool AppendPoint(InkPoint point, bool startFigure)
        {
            int elements = _uiElements.Count;
            PathGeometry geometry = Geometry;
            if (_uiElements.Count != elements)
            {
                // The new Path is filled; its outline only closes hairline gaps between segments.
                Path path = (Path)_uiElements[_uiElements.Count - 1];
                path.Fill = path.Stroke;
                path.StrokeThickness = 1;
            }
            Point p = point.PointData;
            Point from = (startFigure || _last == null) ? p : _last.Value;
            PathFigure figure = new PathFigure();
            figure.StartPoint = from + Nib;
            figure.IsClosed = true;
            figure.Segments.Add(new PolyLineSegment(new[] { p + Nib, p - Nib, from - Nib }, true));
            geometry.Figures.Add(figure);
            _last = p;
            return _uiElements.Count != elements;
        }

        public override InkBase NewInk()
        {
            CalligraphicInk ink = new CalligraphicInk(_color, _penWidth);
            ink.Opacity = _opacity;
            return ink;
        }
    }
}
