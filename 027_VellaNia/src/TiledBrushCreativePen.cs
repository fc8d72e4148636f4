using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VellaNia
{
    /// <summary>
    /// Creative pen that paints its strokes with a tiled brush over a background outline
    /// </summary>
    public class TiledBrushCreativePen : Ink
    {
        /// <summary>
        /// Paths carrying this name keep their own solid stroke and are skipped whenever the tile
        /// brush is applied.
        /// </summary>
        private const string BGR_PATH_NAME = "BGR";
        private Brush _tileBrush;

        public TiledBrushCreativePen(double width, Brush tileBrush)
            : base(Colors.Blue, width)
        {
            // This pen draws without the click helper the base ink can use.
            _shouldHaveClickHelper = false;
            SetTileBrush(tileBrush);
        }

        /// <summary>
        /// Apply the tile brush to every path except the background one
        /// </summary>
        private void SetTileBrush(Brush brush)
        {
            _tileBrush = brush;
            // Only paths already in _uiElements are restyled; paths created later take _tileBrush
            // in InitializePath, so the brush must be stored first.
            foreach (UIElement element in _uiElements)
            {
                Path path = element as Path;
                if (path != null && !BGR_PATH_NAME.Equals(path.Name))
                {
                    path.Stroke = _tileBrush;
                }
            }
        }

        /// <summary>
        /// Create the background path and the tiled foreground path sharing the same geometry
        /// </summary>
        protected override Path InitializePath(Color color, double penWidth, out PathFigure figure, bool bUseOpacity = true)
        {
            figure = new PathFigure();
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            // The background path is added before the tiled path, so for each stroke it sits lower
            // in the element list and draws underneath.
            Path backgroundPath = new Path();
            backgroundPath.StrokeStartLineCap = PenLineCap.Round;
            backgroundPath.StrokeEndLineCap = PenLineCap.Round;
            backgroundPath.StrokeLineJoin = PenLineJoin.Round;
            backgroundPath.StrokeThickness = _penWidth;
            backgroundPath.Stroke = Brushes.Blue;
            backgroundPath.Name = BGR_PATH_NAME;
            // Both paths share one geometry, so points added to the returned figure show in both
            // outlines at once.
            backgroundPath.Data = geometry;
            backgroundPath.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(backgroundPath);

            Path tiledPath = new Path();
            tiledPath.StrokeStartLineCap = PenLineCap.Round;
            tiledPath.StrokeEndLineCap = PenLineCap.Round;
            tiledPath.StrokeLineJoin = PenLineJoin.Round;
            // The tiled stroke is 80% of the pen width, so a band of the background stroke stays
            // visible on each side; a 10 wide pen gives an 8 wide tiled stroke.
            tiledPath.StrokeThickness = _penWidth * 0.8;
            tiledPath.Stroke = _tileBrush;
            tiledPath.Data = geometry;
            tiledPath.RenderTransform = new MatrixTransform(_matrix);
            _uiElements.Add(tiledPath);

            // Callers get the tiled path; the background path is reached only through _uiElements.
            return tiledPath;
        }

        /// <summary>
        /// Clear the figures of all paths, returning the figure count of the first one
        /// </summary>
        protected override int ClearPathElements(List<UIElement> uiElements)
        {
            int figureCount = 0;
            for (int index = 0; index < uiElements.Count; index++)
            {
                // The loop is bounded by the argument's count but reads from _uiElements, and
                // every entry is assumed to be a Path.
                PathGeometry geometry = (_uiElements[index] as Path).Data as PathGeometry;
                if (geometry != null)
                {
                    // Both paths share one geometry, so only the first entry's figure count is
                    // returned.
                    if (index == 0)
                    {
                        figureCount = geometry.Figures.Count;
                    }
                    geometry.Figures.Clear();
                }
            }
            return figureCount;
        }

        public override InkBase NewInk()
        {
            // The new pen copies width and brush but not any drawn figures.
            return new TiledBrushCreativePen(_penWidth, _tileBrush);
        }
    }
}
