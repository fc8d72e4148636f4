/*
 * A shape that draws a ring slice around (centerX, centerY), between innerRadius and outerRadius.
 * The slice is centered on angleCenterDeg and is angleWidthDeg degrees wide. Each time WPF reads
 * DefiningGeometry, a new frozen StreamGeometry is built. It traces a line outward, then a
 * clockwise outer arc, a line inward, and a counterclockwise inner arc back to the start. The
 * settings are plain CLR properties, so changing them does not on its own invalidate or redraw the
 * shape.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace InkToolbars.View.InkToolbar.Components
{
	public class CircleSlice : Shape
	{
		#region center

		public double centerX { get; set; }

		public double centerY { get; set; }

		#endregion

		#region outerRadius

		public double outerRadius { get; set; }

		#endregion

		#region innerRadius

		public double innerRadius { get; set; }

		#endregion

		#region angleCenterDeg

		public double angleCenterDeg { get; set; }

		#endregion

		#region angleWidthDeg

		public double angleWidthDeg { get; set; }

		#endregion

		#region Shape

		protected override Geometry DefiningGeometry
		{
			get
			{
				StreamGeometry geometry = new StreamGeometry();
				geometry.FillRule = FillRule.EvenOdd;
				using (StreamGeometryContext context = geometry.Open())
				{
					DrawGeometry(context);
				}
				// Freeze the geometry for better performance.
				geometry.Freeze();
				return geometry;
			}
		}

		#endregion

		//---------------------------------------------------------------------------------------------

		public static Point ComputeCartesianCoordinate(double angle, double radius)
		{
			double angleRad = (Math.PI / 180.0) * (angle - 90);

			double x = radius * Math.Cos(angleRad);
			double y = radius * Math.Sin(angleRad);

			return new Point(x, y);
		}

		//---------------------------------------------------------------------------------------------

		private void DrawGeometry(StreamGeometryContext context)
		{
			double angleStartDeg = angleCenterDeg - angleWidthDeg / 2;
			double angleEndDeg = angleCenterDeg + angleWidthDeg / 2;

			// The outer points sit half a degree beyond each edge, so the outer arc spans
			// angleWidthDeg + 1 degrees while the inner arc spans exactly angleWidthDeg.
			Point outerStartPt = ComputeCartesianCoordinate(angleStartDeg - 0.5, outerRadius);
			outerStartPt.Offset(centerX, centerY);

			Point outerEndPt = ComputeCartesianCoordinate(angleEndDeg + 0.5, outerRadius);
			outerEndPt.Offset(centerX, centerY);

			Point innerStartPoint = ComputeCartesianCoordinate(angleStartDeg, innerRadius);
			innerStartPoint.Offset(centerX, centerY);

			Point innerEndPoint = ComputeCartesianCoordinate(angleEndDeg, innerRadius);
			innerEndPoint.Offset(centerX, centerY);

			// An arc wider than 180 degrees needs the large-arc flag; without it, ArcTo would take
			// the shorter way round the circle.
			bool largeArg = angleWidthDeg > 180;

			Size outerSize = new Size(outerRadius, outerRadius);
			Size innerSize = new Size(innerRadius, innerRadius);

			// The figure is filled and closed, and it starts and ends at innerStartPoint, so the
			// inner arc closes the outline.
			context.BeginFigure(innerStartPoint, true, true);
			context.LineTo(outerStartPt, true, true);
			context.ArcTo(outerEndPt, outerSize, 0, largeArg, SweepDirection.Clockwise, true, true);
			context.LineTo(innerEndPoint, true, true);
			context.ArcTo(innerStartPoint, innerSize, 0, largeArg, SweepDirection.Counterclockwise, true, true);
		}
	}
}
