using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DraveZo;
using DraveZo.BrushPattern;

namespace VellaNia.Creative
{
    /// <summary>
    /// Brush pattern pen framework element
    /// </summary>
    internal class BrushPatternPenFrameworkElement : FrameworkElement
    {
        /// <summary>
        /// Constructor for creating an ink line on a pen down.
        /// </summary>
        internal BrushPatternPenFrameworkElement(BrushPatternMap map, PatternID id, InkPoint point,
            double penWidth, Color c)
        {
            // A pen-down stroke begins with exactly one point, which is also the start point.
            _pointCount = 1;
            _startPoint = point;

            _vis = new BrushPatternVisual(map, id, point, penWidth, c);
            _brushColor = c;

            // The visual must be registered as a child so that layout and hit testing reach it
            // through GetVisualChild.
            AddVisualChild(_vis);
        }

        /// <summary>
        /// Constructor for creating an ink line by adding multiple points.
        /// </summary>
        internal BrushPatternPenFrameworkElement(BrushPatternMap map, PatternID id, List<InkPoint> processedPoints, double penWidth, Color c)
        {
            _vis = new BrushPatternVisual(map, id, processedPoints, penWidth, c);

            // An empty or null point list leaves the count at zero and the start point at its
            // default value.
            if (_vis.Points != null && _vis.Points.Count > 0)
            {
                _pointCount = _vis.Points.Count;
                _startPoint = _vis.Points[0];
            }

            AddVisualChild(_vis);
        }

        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns></returns>
        internal InkPoint? AddPoint(InkPoint point)
        {
            // The count goes up for every input point, even when the visual adds no stamp or adds
            // several, so it can differ from Points.Count.
            _pointCount++;
            return _vis.AddPoint(point);
        }

        /// <summary>
        /// Gets the point count.
        /// </summary>
        /// <value>The point count.</value>
        public int PointCount
        {
            get { return _pointCount; }
        }

        /// <summary>
        /// Gets the start point.
        /// </summary>
        /// <value>The start point.</value>
        public InkPoint StartPoint
        {
            get { return _startPoint; }
        }

        /// <summary>
        /// Get the point list
        /// </summary>
        public List<InkPoint> Points
        {
            get
            {
                return _vis.Points;
            }
        }

        /// <summary>
        /// This element always owns exactly one visual, so any index maps to it.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _vis;
        }

        private int _pointCount;
        private InkPoint _startPoint;
        private BrushPatternVisual _vis;
        private Color _brushColor;
    }
}
