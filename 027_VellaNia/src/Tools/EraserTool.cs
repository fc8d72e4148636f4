using VellaNia.Eraser;
using VellaNia.Filters;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VellaNia.Tools
{
    public class EraserTool
    {
        /// <summary>
        /// Moves arriving within this many milliseconds and this distance of the last kept point
        /// may be dropped by pointRemover.
        /// </summary>
        const int TIME_THRESHOLD = 50; // milliseconds

        private DraveZo.InkPoint _lastPoint;
        /// <summary>
        /// This equals 20 pixels.
        /// </summary>
        private static double MOVE_THRESHOLD = Math.Sqrt(20 * 20);
        PointRemover pointRemover = new PointRemover(TIME_THRESHOLD, MOVE_THRESHOLD);
        public List<InkBase> Strokes { get; set; }
        public int Radius { get; set; }

        private bool bStarted = false;

        public bool HasStarted
        {
            get
            {
                return bStarted;
            }
        }

        public EraserTool(List<InkBase> strokes, int radius)
        {
            Strokes = strokes;
            Radius = radius;
        }

        public List<InkBase> EraserStart(DraveZo.InkPoint point)
        {
            bStarted = true;
            _lastPoint = point;
            pointRemover.UpdateLastPoint(point);

            List<InkBase> modifiedStrokes = new List<InkBase>();
            foreach (InkBase ink in Strokes)
            {
                if (!ink.IsEraseable)
                    continue;

                // Strokes hold points in their own local space, so the pointer is mapped through
                // each stroke's inverse transform before hit testing.
                Point pointToErase = Extensions.Transform(ink.MatrixInverse, point);
                EraseResult result = EraseByCircle.Erase(ink.Points, pointToErase, Radius, ink.GetBounds());
                if (result.IsModified)
                {
                    modifiedStrokes.Add(ink);
                }
            }

            return modifiedStrokes;
        }

        public List<InkBase> EraserMove(DraveZo.InkPoint point, int radius)
        {
            // A repeated identical point, or a move before EraserStart, returns null, which is
            // different from an empty list.
            if (!bStarted || _lastPoint == point)
                return null;


            Radius = radius;
            if (pointRemover.ShouldRemovePoint(point))
            {
                return null;
            }

            // The last point is updated only for moves that are kept, so dropped moves are covered
            // by the next kept segment.
            pointRemover.UpdateLastPoint(point);
            List<InkBase> modifiedStrokes = MoveErase(Strokes, _lastPoint.PointData, point.PointData, Radius);
            _lastPoint = point;

            return modifiedStrokes;
        }

        public static List<InkBase> MoveErase(List<InkBase> strokes, Point fromPoint, Point toPoint, int radius)
        {
            List<InkBase> modifiedStrokes = new List<InkBase>();
            foreach (InkBase ink in strokes)
            {
                if (!ink.IsEraseable)
                    continue;

                Matrix inverseMatrix = ink.MatrixInverse;
                Point p1 = inverseMatrix.Transform(fromPoint);
                Point p2 = inverseMatrix.Transform(toPoint);

                // The swept area between the two points covers the path, and the circle at the end
                // point covers the round tip; both run against the same ink.
                List<Point> pointsToErase = Utils.FindAreaToErase(p1, p2, radius);
                EraseResult resultAreaToErase = EraseByPolygon.Erase(ink.Points, pointsToErase, ink.GetBounds());
                EraseResult resultEndPointErase = EraseByCircle.Erase(ink.Points, p2, radius, ink.GetBounds());
                if (resultAreaToErase.IsModified || resultEndPointErase.IsModified)
                {
                    modifiedStrokes.Add(ink);
                }
            }

            return modifiedStrokes;
        }

        public List<InkBase> EraserEnd(DraveZo.InkPoint point, int radius)
        {
            if (!bStarted)
                return null;

            // The state is reset before the equality check, so a lift at the same point still ends
            // the session.
            bStarted = false;
            if (_lastPoint == point)
                return null;

            Radius = radius;
            return MoveErase(Strokes, _lastPoint.PointData, point.PointData, Radius);
        }
    }
}
