using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using DraveZo;

namespace VellaNia.Creative
{
    /// <summary>
    /// Creative pen framework element.
    /// </summary>
    internal class CreativePenFrameworkElement : FrameworkElement
    {
        /// <summary>
        /// Constructor for creating an ink line on a pen down.
        /// </summary>
        internal CreativePenFrameworkElement(InkPoint point, double penWidth, Brush imageBrush)
        {
            // The tiled image visual places copies of the brush image one pen width apart along
            // the stroke.
            _pointCount = 1;
            _startPoint = point;

            // On pen-down the visual renders nothing until a second point is accepted.
            _vis = new CreativeTiledImageVisual(point, penWidth, imageBrush);
            AddVisualChild(_vis);
        }

        /// <summary>
        /// Constructor for creating an ink line by adding multiple points.
        /// </summary>
        internal CreativePenFrameworkElement(List<InkPoint> processedPoints, double penWidth, Brush imageBrush)
        {
            _vis = new CreativeTiledImageVisual(processedPoints, penWidth, imageBrush);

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
        internal Point? AddPoint(InkPoint point)
        {
            // The count goes up even when the visual rejects the point and returns null.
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
        private CreativeTiledImageVisual _vis;
    }
}
