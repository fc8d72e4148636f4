using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Erases using a four-corner polygon, such as a rotated rectangle.
    /// </summary>
    public static class EraseByPolygon
    {
        /// <summary>
        /// Eraser by polygon tool.
        /// The first 4 points are used: TopLeft, TopRight, BottomRight and BottomLeft of eraser rectangle.
        /// It is assumed that eraserPoints clockwise (or counterclockwise) sorted.
        /// </summary>
        public static EraseResult Erase(List<InkPoint> points, List<Point> erasePoints, Rect annotationBound)
        {
            // Only the first four erase points are used below, so at least four must be supplied.
            if(points.Count == 0 || erasePoints.Count < 4)
                return EraseResult.NotModified;

            // Compare bounding boxes first so strokes away from the eraser are skipped cheaply.
            Rect eraserBound = Utils.GetBoundForPoints(erasePoints);

            Rect intersectBound = Rect.Intersect(eraserBound, annotationBound);

            if (intersectBound.IsEmpty)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                // The last argument is passed as false.
                if (Utils.IsInPolygon(erasePoints[0],
                                             erasePoints[1],
                                             erasePoints[2],
                                             erasePoints[3],
                                             points[0].PointData, false))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified; // single point, not within eraser
            }

            bool hitOccured = false;

            for (int sIndex = 1; sIndex < points.Count; sIndex++)
            {
                if (Utils.IsConnected(points, sIndex - 1))
                {
                    Point prev = new Point(points[sIndex - 1].X, points[sIndex - 1].Y);
                    Point curr = new Point(points[sIndex].X, points[sIndex].Y);

                    // Do not count by polygons until we need it.
                    Rect segmentBound = new Rect(prev, curr);
                    // Widen so axis-aligned segments with a zero-width box still intersect.
                    segmentBound.Inflate(0.5, 0.5);
                    segmentBound = Rect.Intersect(segmentBound, eraserBound);

                    if (!segmentBound.IsEmpty)
                    {
                        Point intersect1 = new Point();
                        Point intersect2 = new Point();
                        Utils.IntersectCode intersectionCode = Utils.IntersectPolygon(erasePoints[0],
                                                                       erasePoints[1],
                                                                       erasePoints[2],
                                                                       erasePoints[3],
                                                                       prev,
                                                                       curr,
                                                                       ref intersect1,
                                                                       ref intersect2);

                        switch (intersectionCode)
                        {
                            case Utils.IntersectCode.INTERSECT_TWICE:
                                // Split line into two segments, add one new interpolated point into each segment.
                                Utils.SplitSegment(points, sIndex - 1, intersect1, intersect2);
                                // Step over the two inserted points.
                                sIndex += 2;
                                break;

                            case Utils.IntersectCode.BOTH_INSIDE:
                                // Remove whole segment.
                                Utils.RemoveEntireSegment(points, sIndex - 1);
                                // Removing the segment shifts later points, so the same index is
                                // examined again.
                                sIndex -= 1;
                                break;

                            case Utils.IntersectCode.START_INSIDE:
                                // Segment going outside of the polygon, no need to hit connecting points 
                                Utils.ReplaceSegmentStart(points, sIndex - 1, intersect1);
                                break;

                            case Utils.IntersectCode.END_INSIDE:
                                // Segment going outside of polygon, no need to hit connecting points
                                Utils.ReplaceSegmentEnd(points, sIndex, intersect1);
                                // Skip the inserted end point; the old end starts the next segment.
                                sIndex++;
                                break;

                            case Utils.IntersectCode.NO_INTERSECT:
                                // Does not intersect
                                break;
                        }
                        // Every code other than NO_INTERSECT counts as a hit.
                        if (intersectionCode != Utils.IntersectCode.NO_INTERSECT)
                            hitOccured = true;
                    }
                }
            }

            if (hitOccured)
            {
                Utils.PurgeEraserStrokes(points);
                return new EraseResult(true, points);
            }

            return EraseResult.NotModified;
        }
    }
}
