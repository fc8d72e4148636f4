using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VellaNia
{
    /// <summary>
    /// Three-colour ink: for every figure the base creates, three Paths share one geometry, navy at
    /// full width, yellow at 0.8 and red at 0.5, drawn in that order so the thinnest lies on top.
    /// For width 10 this gives a navy rim of 1 per side, a yellow band of 1.5 per side and a red
    /// core of 5.
    /// </summary>
    public class CreativeRedBlueYellowInk : Ink
    {
        public CreativeRedBlueYellowInk(double penWidth)
            : base(Colors.Navy, penWidth)
        {
        }

        /// <summary>
        /// The color and penWidth arguments are ignored; the fixed colours and the _penWidth field
        /// are used.
        /// </summary>
        protected override Path InitializePath(Color color, double penWidth, out PathFigure figure, bool bUseOpacity = true)
        {
            figure = new PathFigure();
            PathGeometry g = new PathGeometry();
            g.Figures.Add(figure);

            Path path = new Path();
            path.Stroke = new SolidColorBrush(Colors.Navy);
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeThickness = _penWidth;
            path.Data = g;
            path.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(path);
            Path bluePath = path;

            path = new Path();
            path.Stroke = new SolidColorBrush(Colors.Yellow);
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeThickness = _penWidth * 0.8;
            path.Data = g;
            path.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(path);

            path = new Path();
            path.Stroke = new SolidColorBrush(Colors.Red);
            path.StrokeStartLineCap = PenLineCap.Round;
            path.StrokeEndLineCap = PenLineCap.Round;
            path.StrokeLineJoin = PenLineJoin.Round;
            path.StrokeThickness = _penWidth * 0.5;
            path.Data = g;
            path.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(path);

            // The navy Path is returned. All three Paths share g, so points added through the
            // figure appear in all of them.
            return bluePath;
        }
        #region virtual function implementations ...

        public override InkBase NewInk()
        {
            return new CreativeRedBlueYellowInk(_penWidth);
        }
        #endregion //... virtual function implementations
    }
}
