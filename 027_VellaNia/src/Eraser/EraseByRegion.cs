using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using DraveZo;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Erases stroke points that fall inside a geometry region.
    /// </summary>
    internal class EraseByRegion
    {
        /// <summary>
        /// Erase a stroke.
        /// Returns whether the stroke was hit by the eraser together with the remaining points:
        ///		not modified in case stroke was entirely outside the region (not hit by eraser)
        ///		modified with an empty list in case stroke was entirely inside the region (should be removed completely)
        ///		modified with the remaining points otherwise
        /// </summary>
        public static EraseResult Erase(List<InkPoint> points, Rect annotationBound, Geometry geometry)
        {
            // No points: nothing to erase and the list is left alone.
            if (points.Count == 0)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                // A single dot is erased only if it lies inside the fill of the region.
                if (geometry.FillContains(points[0].PointData))
                {
                    // The list is cleared in place and returned, so callers holding it see the
                    // empty stroke.
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified; // single point, not within eraser
            }

            // Test the stroke's bounding box first to skip per-point work when the region misses
            // it or covers it fully.
            RectangleGeometry eraseBound     = new RectangleGeometry(annotationBound);
            IntersectionDetail detail = geometry.FillContainsWithDetail(eraseBound);

            // NotCalculated is treated like a miss, so the stroke stays unchanged.
            if (detail == IntersectionDetail.NotCalculated || detail == IntersectionDetail.Empty)
                return EraseResult.NotModified;
            else if (detail == IntersectionDetail.FullyContains)
            {
                points.Clear();
                return new EraseResult(true, points);
            }

            bool hitOccurred = false;

            // Only connected segments are tested, and a segment is removed when its end point lies
            // inside the region.
            for (int sIndex = 1; sIndex < points.Count; sIndex++)
            {
                if (Utils.IsConnected(points, sIndex - 1))
                {
                    if (geometry.FillContains(points[sIndex].PointData))
                    {
                        Utils.RemoveEntireSegment(points, sIndex - 1);
                        // Step back because removal shifts later points down, so the same index is
                        // examined again.
                        sIndex -= 1;
                        hitOccurred = true;
                    }
                }
            }

            // Purging runs only after a hit, so a stroke the region misses is never rewritten.
            if (hitOccurred)
                Utils.PurgeEraserStrokes(points);

            return new EraseResult(hitOccurred, points);
        }
    }
}
