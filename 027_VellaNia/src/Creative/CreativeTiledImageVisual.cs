using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DraveZo;

namespace VellaNia.Creative
{
    /// <summary>
    /// Creative tiled image visual
    /// </summary>
    internal class CreativeTiledImageVisual : DrawingVisual
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        internal CreativeTiledImageVisual(InkPoint inkPoint,  double penWidth, Brush imageBrush)
        {
            // The half width keeps any fraction, but the cached bitmap in InitImageCache truncates
            // the pen width to whole pixels.
            _halfWidth = penWidth / 2.0;
            _imageBrush = imageBrush;            
            _ptLast = inkPoint.PointData;

            InitImageCache();
        }

        /// <summary>
        /// Constructor for strokes deserialized from XML stream.
        /// </summary>
        internal CreativeTiledImageVisual(List<InkPoint> processedPoints,  double penWidth, Brush imageBrush)
        {
            _halfWidth = penWidth / 2.0;
            _imageBrush = imageBrush;
            // Throws if processedPoints is empty; the list is stored by reference and then trimmed
            // in place.
            _ptLast = processedPoints[0].PointData;
            _processedPoints = processedPoints;

            InitImageCache();

            // Trimming happens before the first render so that dropped end tiles are never drawn.
            CheckFirstAndLastPoint();

            RenderVisual(penWidth);
        }

        #region public members

        /// <summary>
        /// Add a subsequent point, render as necessary
        /// </summary>
        /// <param name="pt"></param>
        internal Point? AddPoint(InkPoint pt)
        {
            double diameter = _halfWidth * 2.0;
            int prevCount = _processedPoints.Count;

            Point newPointData = pt.PointData;
            if (prevCount == 0)
            {//The first point is always under the acetate layer or painter cursor, not process its distance.
                _processedPoints.Add(pt);
                _ptLast = newPointData;
            }
            else
            {
                // Moves shorter than one tile width are ignored, so tiles never overlap.
                if (prevCount != 0 && PointHelper.GetDistance(_ptLast, newPointData) < diameter)
                {
                    return null;
                }
                		
                // The last tile serves as both the circle centre and the line start, so the line
                // runs from the last tile to the new point.
                Point? point = FindNextPoint(diameter,  _ptLast,  _ptLast, newPointData);

                if (!point.HasValue)
                {
                    return null;
                }

                _ptLast = point.Value;
                // The stored tile carries pattern index 0; only its position and timestamp matter
                // here.
                _processedPoints.Add(new InkPoint(_ptLast.X, _ptLast.Y, pt.Timestamp, 0));
            }

            // Did we add any points?
            if (_processedPoints.Count != prevCount)
                RenderVisual(diameter);

            return new Point(_ptLast.X, _ptLast.Y);
        }

        /// <summary>
        /// Get the point list
        /// </summary>
        internal List<InkPoint> Points
        {
            get
            {
                return _processedPoints;
            }
        }

        /// <summary>
        /// Finds the point on the line through ptPrev and ptCurrent that lies penWidth away from
        /// ptLastImage, and picks the one nearer ptCurrent. A vertical line (equal X values) has
        /// no slope, so its two points are found on x = ptPrev.X directly.
        /// </summary>
        public static Point? FindNextPoint(double penWidth, Point ptLastImage, Point ptPrev, Point ptCurrent)
        {
            if (ptPrev.X == ptCurrent.X)
            {
                double dx = ptPrev.X - ptLastImage.X;
                if (penWidth * penWidth < dx * dx)
                {
                    return null;
                }
                double dy = Math.Sqrt(penWidth * penWidth - dx * dx);
                Point above = new Point(ptPrev.X, ptLastImage.Y - dy);
                Point below = new Point(ptPrev.X, ptLastImage.Y + dy);
                return PointHelper.GetDistance(above, ptCurrent) < PointHelper.GetDistance(below, ptCurrent) ? above : below;
            }

            double ptDrawX = ptLastImage.X;
            double ptDrawY        = ptLastImage.Y;
            double m              = (ptCurrent.Y-ptPrev.Y) / (ptCurrent.X-ptPrev.X);
            double b              = ptCurrent.Y - m * ptCurrent.X;
            // The line y = m*x + b is put into the circle equation, which gives a*x^2 +
            // quadraticB*x + quadraticC = 0.
            double a              = m * m + 1;
            double quadraticB     = 2 * b * m - 2 * ptDrawX - 2 * ptDrawY * m;
            double quadraticC     = ptDrawX * ptDrawX + b * b + ptDrawY * ptDrawY -
                     2 * b * ptDrawY - penWidth * penWidth;

            double r1, r2;
            if (SolveQuadratic(a, quadraticB, quadraticC, out r1, out r2))
            {
                if(r1 == r2)
                {
                    return new Point(r1, m * r1 + b);
                }
                else
                {
                    Point P1 = new Point(r1, m * r1 + b);
                    Point P2 = new Point(r2, m * r2 + b);
                    if (PointHelper.GetDistance(P1, ptCurrent) <
                        PointHelper.GetDistance(P2, ptCurrent))
                        return P1;
                    else
                        return P2;
                }
            }

            return null;
        }

        #endregion

        #region private members

        private void InitImageCache()
        {
            // The brush is drawn once into a bitmap of pen width by pen width at 96 DPI; each tile
            // then reuses that bitmap.
            double penWidth = _halfWidth * 2;  
            DrawingVisual vis = new DrawingVisual();
            DrawingContext dc = vis.RenderOpen();
   
            dc.DrawRectangle(_imageBrush, null, new Rect(0, 0, penWidth, penWidth));
            dc.Close();

            _cachedBmp = new RenderTargetBitmap((int)(penWidth), (int)(penWidth), 96d, 96d, PixelFormats.Pbgra32);
            _cachedBmp.Render(vis);
            // A frozen bitmap can no longer be changed and can be shared for drawing without extra
            // copies.
            if (_cachedBmp.CanFreeze)
                _cachedBmp.Freeze();
        }

        /// <summary>
        /// Render the tiled drawing stored in _processedPoints
        /// </summary>
        private void RenderVisual(double penWidth)
        {
            using (DrawingContext dc = RenderOpen())
            {
                foreach (InkPoint pt in _processedPoints)
                {
                    dc.DrawImage(_cachedBmp, new Rect(pt.PointData.X - _halfWidth, pt.PointData.Y - _halfWidth,
                                                        penWidth, penWidth));
                }
            }
        }

        /// <summary>
        /// Checks the first and last point
        /// </summary>
        private void CheckFirstAndLastPoint()
        {
            if (_processedPoints != null)
            {
                int count = _processedPoints.Count;
                if (count > 2)
                {
                    // Tiles closer than about one width (1.99 half widths) overlap; the first
                    // point is dropped, but only when more than two points exist.
                    if (PointHelper.GetDistance(_processedPoints[0].PointData, _processedPoints[1].PointData) <   _halfWidth * 1.99)
                    {
                        _processedPoints.RemoveAt(0);
                    }
                }
                count = _processedPoints.Count;
                // After the first trim, the last tile is dropped if it overlaps the one before it.
                if (count > 1)
                {
                    if (PointHelper.GetDistance(_processedPoints[count - 1].PointData, _processedPoints[count-2].PointData) < _halfWidth * 1.99)
                    {
                        _processedPoints.RemoveAt(count - 1);
                    }
                }
            }
        }

        private static bool SolveQuadratic(double A, double B, double C, out double r1, out double r2)
        {
            r1 = double.NaN;
            r2 = double.NaN;

            double discriminant = B * B - 4 * A * C;
            // A discriminant within 0.01 of zero counts as a tangent, so small rounding errors
            // still give one root instead of none.
            if (discriminant.Near(0, .01))
            {
                r1 = r2 = -B / (2 * A); // One real root.
            }
            else
            {
                if (discriminant < 0)
                {
                    // No real roots.
                    return false;
                }
                else
                {
                    // Two real roots.
                    r1 = ((-B) + Math.Sqrt(discriminant)) / (2 * A);
                    r2 = ((-B) - Math.Sqrt(discriminant)) / (2 * A);
                }
            }
            
            return true;
        }

        #endregion

        private List<InkPoint> _processedPoints = new List<InkPoint>();
        private Point _ptLast;
        private double _halfWidth;
        private Brush _imageBrush = null;
        private RenderTargetBitmap _cachedBmp = null;
    }
}
