using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace libAttachments2
{
    /// <summary>
    /// Adorner for GridViewColumnHeader Thumb
    /// </summary>
    public class GridViewThumbAdorner : Adorner
    {
        private readonly Line _visualLine;
        private readonly double _x1Offset;
        private readonly double _y1Offset;
        private readonly double _x2Offset;
        private readonly double _y2Offset;

        public GridViewThumbAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _x1Offset = 1; //2-pixel line: -1 to left, +1 to right
            _y1Offset = -1; //1-pixel line: -1 to top
            _x2Offset = 1; //2-pixel line: -1 to left, +1 to right
            _y2Offset = 0; //1-pixel line: -1 to top, +1 to bottom

            _visualLine = new Line
            {
                Stroke = (SolidColorBrush)new BrushConverter().ConvertFrom("#DCDCDC"),
                StrokeThickness = 2,
                IsHitTestVisible = false,
                X1 = _x1Offset, Y1 = _y1Offset, X2 = _x2Offset // Y2 set in ArrangeOverride
            };
            // The line is registered as a visual child so the adorner layer renders it.
            AddVisualChild(_visualLine);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // There is exactly one child, so 0 is the only valid index.
            if (index < 0 || index >= VisualChildrenCount) throw new ArgumentOutOfRangeException();

            return _visualLine;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _visualLine.Y1 = _y1Offset;
            // Y2 is recomputed on every arrange so the divider spans the header's current height.
            _visualLine.Y2 = finalSize.Height + _y2Offset;

            var size = new Size(finalSize.Width + _x2Offset, finalSize.Height + _y2Offset);
            // Centres the stroke horizontally. For example, a width of 100 and a thickness of 2
            // put the left edge at 49.
            _visualLine.Arrange(new Rect(new Point((finalSize.Width - _visualLine.StrokeThickness) / 2, _y1Offset), size));

            return size;
        }
    }
}
