using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VellaNia
{
    /// <summary>
    /// Ink whose points are generated from a recognised shape instead of drawn, then completed
    /// immediately in the constructor. Shapes of other types yield no points and no completed
    /// stroke.
    /// </summary>
    public class ShapeInk : Ink
    {
        private List<Point> _generatedPoints;

        public ShapeInk(Color color, double penWidth, object recognizedShape)
            : base(color, penWidth)
        {
            _groupable = false;
            _generatedPoints = new List<Point>();
            int pointCount = 0;
            if (recognizedShape is HWRUtils.PolyLineFromHWR)
            {
                var rect = recognizedShape as HWRUtils.PolyLineFromHWR;
                pointCount = rect.Points.Count;
                for (int i = 0; i < pointCount; ++i)
                {
                    _generatedPoints.Add(new Point(rect.Points[i].X, rect.Points[i].Y));
                }
            }
            else if (recognizedShape is HWRUtils.EllipseFromHWR)
            {
                var ellipse = recognizedShape as HWRUtils.EllipseFromHWR;
                if (ellipse.type == "circle" || ellipse.type == "ellipse")
                {
                    // Full circles and ellipses go through a complete closed turn. Other results
                    // are arcs from StartAngle over SweepAngle, left open.
                    ConvertElllipseToPoints(new Point(ellipse.CenterX, ellipse.CenterY), ellipse.MaxRadius, ellipse.MinRadius, 3.0d, 0.0d,
                                            2 * Math.PI, ellipse.Orientation, true);
                }
                else
                {
                    ConvertElllipseToPoints(new Point(ellipse.CenterX, ellipse.CenterY), ellipse.MaxRadius, ellipse.MinRadius, 3.0d, ellipse.StartAngle,
                                            ellipse.StartAngle + ellipse.SweepAngle, ellipse.Orientation, false);
                }
            }

            pointCount = _generatedPoints.Count;
            if (pointCount > 0)
            {
                for (int i = 0; i < pointCount; ++i)
                {
                    AddPoint(new DraveZo.InkPoint(_generatedPoints[i]));
                }

                CompleteStroke(new DraveZo.InkPoint(_generatedPoints[pointCount - 1]));
            }
        }

        /// <summary>
        /// Samples the ellipse at about stepLength apart. Angles are in radians, and rotation in
        /// radians about center. Non-positive radii or step, or equal start and end angles, leave
        /// _generatedPoints unchanged.
        /// </summary>
        private void ConvertElllipseToPoints(Point center, double radiusX, double radiusY, double stepLength, double startAngle,
                                             double endAngle, double rotation, bool bClosePath)
        {
            if (radiusX <= 0d || radiusY <= 0d || stepLength <= 0d || startAngle == endAngle)
            {
                return;
            }

            // flag for clock-wise or counter-clock-wise.having this is because the step angle
            // computed from the radius will always be positive, which makes a circle in counter-clock-wise
            int cw = startAngle < endAngle ? 1 : -1;

            // we use max of radiusX and radiusY so that the points generated can cover the complete circle.
            double radius = radiusX > radiusY ? radiusX : radiusY;
            // The chord-length formula gives the angle step. With step 3 and radius 100 it is
            // asin(0.015), about 0.015 rad, or roughly 419 points for a full turn. The larger
            // radius is used so the step stays small enough on both axes.
            double stepAngle = Math.Asin(stepLength / 2 / radius);
            stepAngle *= cw;
            _generatedPoints.Clear();
            if (cw > 0)
            {
                for (double i = startAngle; i < endAngle; i += stepAngle)
                {
                    double deltaX = radiusX * Math.Cos(i);
                    double deltaY = radiusY * Math.Sin(i);
                    _generatedPoints.Add(new Point(center.X + deltaX, center.Y + deltaY));
                }
            }
            else
            {
                for (double i = startAngle; i > endAngle; i += stepAngle)
                {
                    double deltaX = radiusX * Math.Cos(i);
                    double deltaY = radiusY * Math.Sin(i);
                    _generatedPoints.Add(new Point(center.X + deltaX, center.Y + deltaY));
                }
            }

            // add the end point to make a perfect circle
            if (bClosePath && _generatedPoints.Count > 0)
            {
                _generatedPoints.Add(new Point(_generatedPoints[0].X, _generatedPoints[0].Y));
            }

            // do the rotation if rotation is not zero
            if (rotation != 0d)
            {
                // Radians are converted to degrees for RotateTransform.
                RotateTransform rt = new RotateTransform(rotation / Math.PI * 180, center.X, center.Y);

                int count = _generatedPoints.Count;
                Point pt = new Point();
                for (int i = 0; i < count; ++i)
                {
                    pt = rt.Transform(_generatedPoints[i]);
                    _generatedPoints[i] = pt;
                }
            }
        }
    }
}
