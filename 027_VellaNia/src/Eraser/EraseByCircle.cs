using System;
using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Splits or trims stroke segments where they cross a circular eraser.
    /// </summary>
    internal class EraseByCircle
    {
        public static EraseResult Erase(List<InkPoint> points, Point eraserCenter, int eraserRadius, Rect pointsBound)
        {
            // An empty stroke or zero radius gives the same result as NotModified: unchanged, with
            // a null list.
            if (points.Count == 0 || eraserRadius == 0)
                return new EraseResult(false, null);

            // Square around the circle. It is used for cheap rejection, and for single dots, which
            // are therefore erased anywhere in the square, corners included.
            Rect eraseBound = new Rect(eraserCenter, new Size(0,0));
            eraseBound.Inflate(eraserRadius, eraserRadius);
            Rect intersectBound = Rect.Intersect(eraseBound, pointsBound);

            if (intersectBound.IsEmpty)
                return EraseResult.NotModified;

            if (points.Count == 1)
            {
                if (eraseBound.Contains(points[0].PointData))
                {
                    points.Clear();
                    return new EraseResult(true, points);
                }
                return EraseResult.NotModified;
            }

            // Insideness uses the squared radius. A radius of 10 gives 100.
            int radiusSqr = eraserRadius * eraserRadius;
            bool hitOccurred = false;

            for (int sIndex = 1; sIndex < points.Count; sIndex++)
            {
                if (Utils.IsConnected(points, sIndex - 1))
                {
                    Point prev = new Point(points[sIndex - 1].X,
                                           points[sIndex - 1].Y);

                    // Coordinates relative to the circle centre, so the circle is x² + y² = r².
                    Point prevTranslated = new Point(points[sIndex - 1].X, points[sIndex - 1].Y);
                    prevTranslated.X -= eraserCenter.X;
                    prevTranslated.Y -= eraserCenter.Y;

                    Point curr = new Point(points[sIndex].X,
                                           points[sIndex].Y);


                    // Do not count by polynoms until we need it.
                    Rect segmentBound = new Rect(prev, curr);
                    // A horizontal or vertical segment has a zero-width box. Widening by half a
                    // unit lets it still meet the eraser box.
                    segmentBound.Inflate(0.5, 0.5);
                    intersectBound = Rect.Intersect(segmentBound, eraseBound);

                    if (!intersectBound.IsEmpty)
                    {
                        Point currTranslated = new Point(curr.X, curr.Y);
                        currTranslated.X -= eraserCenter.X;
                        currTranslated.Y -= eraserCenter.Y;
                        // Strict comparison, so a point exactly on the circle counts as outside.
                        bool currInside = (currTranslated.X * currTranslated.X + currTranslated.Y * currTranslated.Y) < radiusSqr;
                        bool prevInside = (prevTranslated.X * prevTranslated.X + prevTranslated.Y * prevTranslated.Y) < radiusSqr;

                        if (currInside && prevInside)
                        {
                            // Stroke completely inside circle
                            Utils.RemoveEntireSegment(points, sIndex - 1);
                            // Removing the segment shifts the list, so the same index is checked
                            // again.
                            sIndex -= 1;
                            hitOccurred = true;
                            continue;
                        }

                        // Check intersection of segment with a circle
                        Point n1 = new Point(0.0, 0.0);
                        Point n2 = new Point(0.0, 0.0);
                        bool collide = false;

                        // Equation of a line: y = k*x + b
                        if (currTranslated.X == prevTranslated.X)
                        {
                            // Vertical segment: x is fixed, and y = ±sqrt(r² − x²).
                            if (Math.Abs(prevTranslated.X) < eraserRadius)
                            {
                                // The floor of 0.01 keeps the square root argument positive at
                                // tangency.
                                double y = Math.Sqrt(Math.Max(0.01, radiusSqr - prevTranslated.X * prevTranslated.X));

                                n1.X = prevTranslated.X + eraserCenter.X;
                                n1.Y = y + eraserCenter.Y;
                                n2.X = prevTranslated.X + eraserCenter.X;
                                n2.Y = eraserCenter.Y - y;
                                collide = true;
                            }
                            // else segment lays outside of the circle.
                        }
                        else
                        {
                            // We will also update n1 to store new starting point
                            // and n2 to store new ending point of the line.
                            double k = (currTranslated.Y - prevTranslated.Y) / (currTranslated.X - prevTranslated.X);
                            // Substituting y = kx + b into x² + y² = r² gives (1 + k²)x² + 2kbx +
                            // (b² − r²) = 0.
                            double k2 = k * k;
                            double b = currTranslated.Y - k * currTranslated.X;
                            double b2 = b * b;
                            // Discriminant of that quadratic. Example: r = 5, k = 0, b = 3 gives
                            // 4·1·(25 − 9) = 64, so x = ±4.
                            double d2 = 4.0 * k2 * b2 - 4.0 * (1 + k2) * (b2 - radiusSqr);

                            if (d2 < 0)
                                collide = false;// There is no intersection
                            else
                            {
                                d2 = Math.Sqrt(d2);
                                // The two roots, translated back to screen coordinates below. They
                                // mark where the whole line meets the circle.
                                double xStart = (-2.0 * k * b - d2) / (2.0 * (1 + k2));
                                double xEnd = (-2.0 * k * b + d2) / (2.0 * (1 + k2));
                                n1.X = xStart + eraserCenter.X;
                                n1.Y = k * xStart + b + eraserCenter.Y;
                                n2.X = xEnd + eraserCenter.X;
                                n2.Y = k * xEnd + b + eraserCenter.Y;
                                collide = true;
                            }
                        }

                        if (collide)
                        {
                            // Analyze type and point of collision and split line into 1 or 2 new segments.
                            bool first = false;
                            bool second = false;

                            // Keep only crossings that lie on the segment itself, not on its
                            // extension.
                            first = Utils.IsBetween(n1, curr, prev);

                            // At tangency both roots coincide, and the point is counted once.
                            if (n1.X != n2.X || n1.Y != n2.Y)
                                second = Utils.IsBetween(n2, curr, prev);

                            if (first && second)
                            {
                                // Both points are NOT empty and are BETWEEN prev and curr
                                double n1Length = (n1.X - curr.X) * (n1.X - curr.X) + (n1.Y - curr.Y) * (n1.Y - curr.Y);
                                double n2Length = (n2.X - curr.X) * (n2.X - curr.X) + (n2.Y - curr.Y) * (n2.Y - curr.Y);

                                // The crossing nearer to curr is passed second, so the points are
                                // in order from prev to curr.
                                if (n1Length < n2Length)
                                    Utils.SplitSegment(points, sIndex - 1, n2, n1);
                                else
                                    Utils.SplitSegment(points, sIndex - 1, n1, n2);

                                // We inserted two new points, adjust offset to start cutting pixels from a new segment.
                                sIndex += 2;
                                hitOccurred = true;
                            }
                            else if ((first || second) && prevInside)
                            {
                                // One point is between - replace start of the segment.
                                // Segment going outside of circle, no need to hit connecting points
                                Utils.ReplaceSegmentStart(points, sIndex - 1, (first ? n1 : n2));
                                hitOccurred = true;
                            }
                            else if ((first || second) && currInside)
                            {
                                // One point is between - replace end of the segment.
                                // Segment going outside of circle, no need to hit connecting points
                                Utils.ReplaceSegmentEnd(points, sIndex, (first ? n1 : n2));
                                // Skip past the inserted end point; the old end starts the next
                                // segment.
                                sIndex++;
                                hitOccurred = true;
                            }
                        }
                    }
                }
            }

            if (hitOccurred)
            {
                // Purging runs only after a hit. Misses return NotModified with a null list.
                Utils.PurgeEraserStrokes(points);
                return new EraseResult(true, points);
            }
            return EraseResult.NotModified;
        }
    }
}
