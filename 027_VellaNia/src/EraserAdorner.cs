using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VellaNia
{
    public class EraserAdorner : Adorner
    {
        public EraserAdorner(UIElement adornedElement, int id) :
                base(adornedElement)
        {
            pointID = id;
        }

        public Point CurrentPoint
        {
            get { return currentPoint; }
            set { currentPoint = value; }
        }

        public int PointID
        {
            get { return pointID; }
            set { pointID = value; }
        }

        public int EraserWidth
        {
            get { return eraserWidth; }
            set { eraserWidth = value; }
        }

        public bool ErasingStarted { get; set; }

        /// <summary>
        /// Called by WPF whenever the adorner is invalidated; changing CurrentPoint, EraserWidth or
        /// ErasingStarted does not redraw the cursor by itself.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            SolidColorBrush renderBrush = new SolidColorBrush(Colors.White);
            // The fill fades from 0.85 to 0.4 once erasing starts, so the ink under the cursor
            // shows through while it is removed.
            renderBrush.Opacity = this.ErasingStarted ? 0.4 : 0.85;
            Pen renderPen = new Pen(new SolidColorBrush(Colors.Black), 1.5);

            // EraserWidth is an int, so the halving is integer division: a width of 25 gives a
            // radius of 12, not 12.5.
            drawingContext.DrawEllipse(renderBrush, renderPen, currentPoint, eraserWidth / 2, eraserWidth / 2);
        }

        Point currentPoint;
        int eraserWidth;
        int pointID;
    }
}
