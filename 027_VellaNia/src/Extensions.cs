using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DraveZo;

namespace VellaNia
{
	public static class Extensions
	{
		public static Point[] Transform(this Matrix matrix, List<InkPoint> inkPoints)
		{
			Point[] Pt = null;
			if (inkPoints != null)
			{
				// ToPointArray returns null for an empty list, so this method returns null for
				// both null and empty input.
				Pt = inkPoints.ToPointArray();
				if (Pt != null)
				{
					// Matrix.Transform(Point[]) changes the array in place.
					matrix.Transform(Pt);
				}
			}

			return Pt;
		}

		public static Point Transform(this Matrix matrix, InkPoint inkPoints)
		{
			Point pt = inkPoints.PointData;
			return matrix.Transform(pt);
		}


		public static Point[] ToPointArray(this List<InkPoint> points)
		{
			Point[] pt = null;
			if (points.Count > 0)
			{
				pt = points.ToPoints().ToArray();
			}
			return pt;
		}

		public static List<Point> ToPoints(this List<InkPoint> inkPoints)
		{
			List<Point> pts = new List<Point>();
			foreach (var point in inkPoints)
			{
				pts.Add(point.PointData);
			}
			return pts;
		}


		public static List<InkBase> Clone(this List<InkBase> list)
		{
			// This is a shallow copy; the InkBase objects themselves are shared with the source
			// list.
			return new List<InkBase>(list);
		}

		public static IEnumerable<Point> ToPointsWithMultiply(this Point[] points, double xVal, double yVal)
		{
			foreach (var point in points)
			{
				yield return new Point(point.X * xVal, point.Y * yVal);
			}
		}

		public static IEnumerable<Point> ToPointsWithMultiply(this List<InkPoint> inkPoints, double xVal, double yVal)
		{
			foreach (InkPoint point in inkPoints)
			{
				yield return new Point(point.X * xVal, point.Y * yVal);
			}
		}

		public static IEnumerable<InkPoint> ToInkPointsWithDivide(this List<Point> points, double xVal, double yVal)
		{
			// A zero divisor is replaced by 1, so a zero scale leaves that axis unchanged instead
			// of producing infinity.
			var x = xVal != 0 ? xVal : 1;
			var y = yVal != 0 ? yVal : 1;

			foreach (var point in points)
			{
				yield return new InkPoint(point.X / x, point.Y / y);
			}
		}

		public static Point CenterPoint(this Rect rect)
		{
			return new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);
		}



		public static Point AveragePoint(this IEnumerable<Point> pts)
		{
			double totalX = 0, totalY = 0;
			int ct = 0;
			foreach (Point pt in pts)
			{
				totalX += pt.X;
				totalY += pt.Y;
				ct++;
			}
			// An empty sequence yields (0,0) rather than dividing by zero.
			if (ct == 0) return new Point();
			return new Point(totalX / ct, totalY / ct);
		}

	}
}
