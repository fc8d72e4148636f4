using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DraveZo;
using DraveZo.BrushPattern;

namespace VellaNia.Creative
{
    /// <summary>
    /// Brush pattern visual
    /// </summary>
    internal class BrushPatternVisual : DrawingVisual
    {
        /// <summary>
        /// Constructor with cached bitmap supplied.
        /// </summary>
        internal BrushPatternVisual(BrushPatternMap map, PatternID id, InkPoint inkPoint,  double penWidth, Color c)
        {
            // On pen-down the lookup table is built for the truncated pen width with fixed
            // arguments 1 and 0.4, and the pen width actually used is taken from the table.
            _brushPatternMap = map;
            _patternID = id;
            _cachedBrushLookupTable = map.GetPatternLookupTable(_patternID, (int)penWidth, c, 1, 0.4);
            // Each stamp gets its own random pattern index, so repeated stamps do not all look the
            // same.
            inkPoint.PatternIndex = RandomNumber.GetInstance().GetRandomPatternIndex(_patternID);
            _penWidth = _cachedBrushLookupTable.GetLineThickness();
            _halfWidth = _penWidth / 2.0;
         
            _ptLast = inkPoint;
            _brushColor = c;

            _processedPoints.Add(inkPoint);
            _brushDensityCoef = _cachedBrushLookupTable.BrushDensity;
            RenderVisual(_penWidth);
        }

        /// <summary>
        /// Constructor for strokes deserialized from XML stream with cached bitmap supplied.
        /// </summary>
        internal BrushPatternVisual(BrushPatternMap map, PatternID id, List<InkPoint> processedPoints, double penWidth, Color c)
        {
            // This field is always null at this point in a new instance, so the map is always
            // assigned.
            if (_brushPatternMap == null)
            {
                _brushPatternMap = map;
            }
            
            _patternID = id;
            _cachedBrushLookupTable = map.GetPatternLookupTable(_patternID, (int)penWidth, c, 1, 0.4);
            _penWidth = _cachedBrushLookupTable.GetLineThickness();
            _halfWidth = _penWidth / 2.0;

            // Throws if processedPoints is empty; the list is kept by reference, not copied.
            _ptLast = processedPoints[0];
            _processedPoints = processedPoints;
            _brushColor = c;
            _brushDensityCoef = _cachedBrushLookupTable.BrushDensity;

            RenderVisual(_penWidth);
        }

        #region public members

        /// <summary>
        /// Add a subsequent point, render as necessary
        /// </summary>
        /// <param name="pt"></param>
        internal InkPoint? AddPoint(InkPoint pt)
        {      
            // The diameter is twice the half width of the table's line thickness, not the caller's
            // penWidth.
            double diameter = _halfWidth * 2.0;
            int prevCount = _processedPoints.Count;

            pt.PatternIndex = RandomNumber.GetInstance().GetRandomPatternIndex(_patternID);
            if (prevCount == 0)
            {
                _processedPoints.Add(pt);
                _ptLast = pt;
            }
            else
            {
                // Fills the gap to pt with stamps; pt itself is not stored, only the interpolated
                // points.
                InterpolateControlPoints(pt, 1, false);

                // If the move was shorter than one step, nothing is added, nothing is redrawn and
                // null is returned.
                if (_processedPoints.Count != prevCount)
                {
                    _ptLast = _processedPoints[_processedPoints.Count - 1];
                    RenderVisual(diameter);
                }
                else
                    return null;
            }
            return _ptLast;
        }

        #endregion

        #region private members

        /// <summary>
        /// Render the tiled drawing stored in _processedPoints
        /// </summary>
        private void RenderVisual(double penWidth)
        {
            // Redraws every stamp on each call, so the cost of rendering grows with the stroke
            // length.
            using (DrawingContext dc = RenderOpen())
            {
                foreach (InkPoint pt in _processedPoints)
                {
                    BitmapSource brushImage = _cachedBrushLookupTable.GetBrushImage(pt.PatternIndex);
                    // Pattern indexes with no image are skipped rather than drawn.
                    if (brushImage != null)
                        dc.DrawImage(brushImage, new Rect(pt.PointData.X - _halfWidth, pt.PointData.Y - _halfWidth,
                                                            penWidth, penWidth));
                }
            }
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
        /// Interpolates all intermediate control points up until including p.
        /// </summary>
        /// <param name="p">The p.</param>
        /// <param name="scaling">The scaling.</param>
        /// <param name="bUseCeilDistance">if set to <c>true</c> [b use ceil distance].</param>
        private void InterpolateControlPoints(InkPoint p, double scaling, bool bUseCeilDistance)
        {
            // Adds stamps one step apart from the last stamp toward p. For example, with a table
            // thickness of 20 and a density of 0.4 the step is 8, so a 20-unit move adds 2 stamps
            // and drops the remaining 4.
            double px    = p.X;
            double py    = p.Y;
            int    count = _processedPoints.Count;

            double dx, dy, dist, numPoints, xInc, yInc, newX, newY, curX, curY, stepX, stepY;
            double penWidth = _penWidth;
       
            // Only a density strictly between 0 and 1 shrinks the step; any other value keeps the
            // full thickness.
            if (_brushDensityCoef > 0 && _brushDensityCoef < 1)
            {
                // Reduce to produce higher density at odd placing
                penWidth *= _brushDensityCoef;
            }

            if (count == 0)
                return;
            // Even though the count is checked, _ptLast is what the distance is measured from, so
            // it must be kept in step with the last stored point.
            Point ptLast = _ptLast.PointData;
            dx = px - (ptLast.X);
            dy = py - (ptLast.Y);

            // The floor of 1e-05 under the square root keeps dist above zero when p lands on the
            // last stamp.
            dist = Math.Sqrt(smart_max(1e-05, dx * dx + dy * dy));

            if (bUseCeilDistance)
                dist = Math.Ceiling(dist);

            if (dist >= penWidth)
            {
                curX = ptLast.X;
                curY = ptLast.Y;
                int sx = (dx < 0) ? -1 : 1;
                int sy = (dy < 0) ? -1 : 1;
                // A vertical move is handled separately so that dy/dx is never computed with dx
                // equal to zero.
                if (dx == 0)
                {
                    stepX = 0;
                    stepY = 1;
                }
                else
                {
                    // Atan only gives the angle, not its quadrant, so direction comes from sx and
                    // sy while the magnitudes come from the absolute cos and sin.
                    double theta = Math.Atan(dy / dx);
                    stepX = Math.Abs(Math.Cos(theta));
                    stepY = Math.Abs(Math.Sin(theta));
                }
                xInc = sx * penWidth * stepX;
                yInc = sy * (penWidth) * stepY;
                 
                while (dist >= penWidth)
                {
                    newX = curX + xInc;
                    newY = curY + yInc;
                    int index = RandomNumber.GetInstance().GetRandomPatternIndex(_patternID);

                    _processedPoints.Add(new InkPoint(newX, newY, p.Timestamp, index));
                    dist -= penWidth;
                    curX = newX;
                    curY = newY;
                }
            }
        }

        private double smart_max(double a, double b) {
            if (a > b) {
                return a;
            }
            return b;
        }

        #endregion

        private double                     _penWidth;
        private List<InkPoint>             _processedPoints = new List<InkPoint>();
        private InkPoint                       _ptLast;
        private double                     _halfWidth;
        private Color                      _brushColor;
        private BrushPatternMap            _brushPatternMap;
        private BrushPatternLookupTable _cachedBrushLookupTable = null;
        private PatternID                   _patternID;
        /// <summary>
        /// 0.4 is a starting value only; both constructors overwrite it with the table's
        /// BrushDensity.
        /// </summary>
        private double _brushDensityCoef = 0.4; // This number is trade off for light, dense, and rendering performance.
    }
}
