using System;
using System.Collections.Generic;
using System.Windows;
using DraveZo;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Stroke lists store every stroke end to end, and each point's IsConnectedToNext flag says
    /// whether a line is drawn to the following point.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns false for a negative index and for the last point, since the last point has no
        /// next point to join.
        /// </summary>
        public static bool IsConnected(List<InkPoint> points, int i)
        {
            if (i < 0 || i >= points.Count - 1)
            {
                return false;
            }
            return points[i].IsConnectedToNext;
        }

        /// <summary>
        /// Removes only the point at the given index, and the following points shift down one
        /// place.
        /// </summary>
        public static void RemoveEntireSegment(List<InkPoint> points, int iSegmentStartIndex)
        {
            //since it is the start, we already know it is not connected to the previous.
            //so we can simply remove it
            points.RemoveAt(iSegmentStartIndex);
        }

        /// <summary>
        /// Counts the test point as between the two ends when it is no farther from either end than
        /// they are from each other. This is a distance test only, so points off the line can pass.
        /// </summary>
        public static bool IsBetween(Point ptTest, Point ptOne, Point ptTwo)
        {
            // Squared distances are compared so no square root is needed. For ends (0,0) and (3,4)
            // this is 25.
            double distPtOneSquared = (ptOne.X - ptTwo.X) * (ptOne.X - ptTwo.X) + (ptOne.Y - ptTwo.Y) * (ptOne.Y - ptTwo.Y);
            double distToTestOneSquared = (ptOne.X - ptTest.X) * (ptOne.X - ptTest.X) + (ptOne.Y - ptTest.Y) * (ptOne.Y - ptTest.Y);

            if (distToTestOneSquared > distPtOneSquared)
                return false;

            double distToTestTwoSquared = (ptTwo.X - ptTest.X) * (ptTwo.X - ptTest.X) + (ptTwo.Y - ptTest.Y) * (ptTwo.Y - ptTest.Y);

            if (distToTestTwoSquared > distPtOneSquared)
                return false;

            return true;
        }

        // Split segment
        public static void SplitSegment(List<InkPoint> points, int iStartPointIndex, Point ptBreak, Point ptEndBreak)
        {
            // Connect to previous setgement
            var ptInsert = new InkPoint(ptBreak.X, ptBreak.Y)
            {
                IsConnectedToNext = false
            };

            // The break point ends the left part, so its flag is false and no line is drawn across
            // the erased gap.
            points.Insert(iStartPointIndex + 1, ptInsert);

            var ptInsertEnd = new InkPoint(ptEndBreak.X, ptEndBreak.Y)
            {
                IsConnectedToNext = true
            };

            // The end break point starts the right part and connects onward to the old next point.
            points.Insert(iStartPointIndex + 2, ptInsertEnd);
        }

        /// <summary>
        /// The new start point keeps its link to the following point.
        /// </summary>
        public static void ReplaceSegmentStart(List<InkPoint> points, int iSegmentStartIndex, Point ptNewStart)
        {
            var newPt = new InkPoint(ptNewStart.X, ptNewStart.Y)
            {
                IsConnectedToNext = true
            };

            points[iSegmentStartIndex] = newPt;

            // Fix up the previous segment
            if (iSegmentStartIndex != 0)
            {
                // InkPoint is copied out, changed and written back, so the flag change reaches the
                // list even if InkPoint is a struct.
                var prevPt = points[iSegmentStartIndex - 1];
                prevPt.IsConnectedToNext = false;
                points[iSegmentStartIndex - 1] = prevPt;
            }
        }

        public static void ReplaceSegmentEnd(List<InkPoint> points, int iSegmentEndIndex, Point ptNewEnd)
        {
            var newPt = new InkPoint(ptNewEnd.X, ptNewEnd.Y)
            {
                IsConnectedToNext = false
            };


            // The new end is inserted before the old one, which stays as the start of the next
            // segment, so that segment's outside part is kept.
            points.Insert(iSegmentEndIndex, newPt);
        }

        /// <summary>
        /// Removes points that are not joined to anything on either side, which are left over after
        /// erasing.
        /// </summary>
        public static void PurgeEraserStrokes(List<InkPoint> points)
        {
            //first clear any dashed segments that are at the start of the points array
            while ((points.Count > 0) && (!IsConnected(points, 0)))
            {
                // A leading point with no link forward cannot be part of a drawn line.
                points.RemoveAt(0);
            }

            for (int i = 1; i < points.Count; i++)
            {
                // A point is dropped only when neither the link into it nor the link out of it
                // exists. Then i is stepped back so the point that moved into slot i is checked
                // too.
                if (!IsConnected(points, i - 1) && (!IsConnected(points, i)))
                {
                    points.RemoveAt(i);
                    i--;
                    continue;
                }
            }

            // A single remaining point cannot form a line.
            if (points.Count == 1)
            {
                points.Clear(); //only a dash left
            }
        }
        #region geometric utility functions


        private static Rect GetBounds(List<Point> pointArray, uint strokeWidth)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            foreach (var p in pointArray)
            {
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }

            // The box is grown by half the stroke width on every side. Because strokeWidth is a
            // uint, strokeWidth / 2 is integer division, so a width of 3 adds only 1 on each side.
            return new Rect(minX - strokeWidth / 2, minY - strokeWidth / 2, maxX - minX + strokeWidth, maxY - minY + strokeWidth);
        }

        public static Rect GetBoundForPoints(List<Point> points)
        {
            if(points==null || points.Count==0)
                return Rect.Empty;

            // A single point or a straight horizontal or vertical run gives a zero width or
            // height, which is raised to 1 so the result is never a degenerate rectangle.
            var rect = GetBounds(points,0);
            if (rect.Width == 0)
                rect.Width = 1;
            if (rect.Height == 0)
                rect.Height = 1;

            return rect;
        }

        /// <summary>
        /// Returns TRUE if a point is inside a polygon. A point is inside the
        /// polygon if it lies on the same side of all of its edges. This
        /// function also can include the edge as inside by bIncludeEdge.
        /// </summary>
        public static bool IsInPolygon(Point P1, Point P2, Point P3, Point P4, Point T1, bool bIncludeEdge = false)
        {

          // P1 to P4 must go round the quad in order. A point on the same side of all four edges
          // is inside, whichever way round the corners are ordered.
          bool before1 = Utils.IsToTheLeft(P1, P2, T1);
          bool before2 = Utils.IsToTheLeft(P2, P3, T1);
          bool before3 = Utils.IsToTheLeft(P3, P4, T1);
          bool before4 = Utils.IsToTheLeft(P4, P1, T1);

          bool bIsInside = before1 && before2 && before3 && before4;

          bool bIsOutside = (!before1 && !before2 && !before3 && !before4);

          // Mixed sides mean the point is outside or on an edge. The edge test runs only when
          // bIncludeEdge is set.
          if (!bIsInside && !bIsOutside)
          {
            if (bIncludeEdge)
            {
              List<Point> pPolygonPoints = new List<Point>();
              pPolygonPoints.Add(P1);
              pPolygonPoints.Add(P2);
              pPolygonPoints.Add(P3);
              pPolygonPoints.Add(P4);
              
              return Utils.IsPointOnPolygonEdge(pPolygonPoints, T1);
            }

            return false;
          }

          return true;
        }

        public static bool Near(double a, double b)
        {
            // Tolerance used for every near-equal comparison in this class.
            return (Math.Abs(a - b) < 0.0001);
        }

        public static bool IsToTheLeft(Point L1, Point L2, Point ptTest)
        {
            // Near-vertical lines are handled first so the slope below never divides by zero. The
            // side is then chosen by the direction of the line.
            if (Utils.Near(L1.X, L2.X))
            {
                if (L1.Y < L2.Y)
                {
                    return L1.X >= ptTest.X;
                }

                return L1.X <= ptTest.X;
            }

            double m = (L2.Y - L1.Y) / (L2.X - L1.X);

            //special case 0 slope.
            if (Utils.Near(m, 0.0))
            {
                if (L1.X < L2.X)
                {
                    return L1.Y <= ptTest.Y;
                }

                return L1.Y >= ptTest.Y;
            }

            // Finds the x where the line passes through the test point's y. That x is compared
            // with the test point's x, and the comparison flips with the line's direction and the
            // sign of the slope.
            double b = L1.Y - m * L1.X;

            double x = (ptTest.Y - b) / m;

            if (L1.X < L2.X)
            {
                if (m < 0)
                {
                    return x <= ptTest.X;
                }

                return x >= ptTest.X;
            }

            if (m < 0)
            {
                return x >= ptTest.X;
            }

            return x <= ptTest.X;
        }

        /// <summary>
        /// Returns TRUE if a point is on the edge of a polygon.
        /// </summary>
        public static bool IsPointOnPolygonEdge(List<Point> pPolygonPoints, Point testPoint)
        {
          Point first;
          // Starts with the closing edge from the last vertex back to the first, so every edge is
          // tested. An empty list throws here.
          Point second = pPolygonPoints[pPolygonPoints.Count - 1];

          for (int vert = 0; vert < pPolygonPoints.Count; vert++)
          {
            first = second;
            second = pPolygonPoints[vert];

            // Each edge is hit tested with a thickness of 1.
            if (PointOnLine(testPoint, first, second, 1))
            {
              return true;
            }
          }

          return false;
        }

        public static bool PointOnLine(Point ptTest, Point ptSeg1, Point ptSeg2, int iThickness)
        {
            //bounding rect.
            Rect r = new Rect(ptSeg1, ptSeg2);

            double segW = r.Width;
            double segT = r.Height;

            //inflate the bounding rect by the thickness of the area we use to hittest.
            r.Inflate(iThickness / 2.0, iThickness / 2.0);

            //is the point not in the rect, then it is not on the line for sure
            if (!r.Contains(ptTest))
                return false;

            //is vertical or horizontal line
            if (Near(ptSeg1.X, ptSeg2.X) || Near(ptSeg1.Y, ptSeg2.Y))
            {
                // The inflated bounding box already covers horizontal and vertical segments, so no
                // slope test is needed.
                return true;
            }

            double m = (ptSeg2.Y - ptSeg1.Y) / (ptSeg2.X - ptSeg1.X);
            double b = ptSeg1.Y - m * ptSeg1.X;
            double interceptTest = ptTest.Y - m * ptTest.X;

            // Converts the half thickness, measured at right angles to the line, into a range of y
            // intercepts. At 45 degrees with thickness 1 this gives 0.5 / sin(45°), about 0.71.
            double theta = Math.Atan(segW / segT);
            double thickness = (iThickness / 2.0) / Math.Sin(theta);
            double expectedYMax = b + thickness;
            double expectedYMin = b - thickness;

            return (interceptTest <= expectedYMax && interceptTest >= expectedYMin);
        }

        /// <summary>
        /// Returns whether a polygon intersects a line segment. Also
        /// returns the points of intersection, if they are used.
        /// </summary>
        public static IntersectCode IntersectPolygon(Point P1,
                                       Point P2,
                                       Point P3,
                                       Point P4,
                                       Point L1,
                                       Point L2,
                                       ref Point ptReturnOne,
                                       ref Point ptReturnTwo)
        {
          // Edge points count as outside here, so a line that only touches the eraser area can be
          // reported as crossing it.
          bool StartInside = IsInPolygon(P1, P2, P3, P4, L1, false);
            bool EndInside = IsInPolygon(P1, P2, P3, P4, L2, false);

            if (StartInside && EndInside)
            {
                return IntersectCode.BOTH_INSIDE;
            }

            // At most two crossings are recorded. The first goes in ptReturnOne and the second in
            // ptReturnTwo, and later edges are skipped once two are found.
            int iNumIntersects = 0;

            // Compare four polygon sides, counting intersections.
            // Also save the intersection points (then sort if we
            // found two -  closest first).
          if (PointOfLineSegmentIntersection(P1,P2,L1,L2,ref ptReturnOne))
            {
                iNumIntersects++;
            }

            if (
                iNumIntersects == 0 ?
                  PointOfLineSegmentIntersection(P2, P3, L1, L2, ref ptReturnOne)
                  : PointOfLineSegmentIntersection(P2, P3, L1, L2, ref ptReturnTwo)
                )
            {
                iNumIntersects++;
            }

            if (iNumIntersects < 2)
            {
                if (iNumIntersects == 0 ?
                 PointOfLineSegmentIntersection(P3, P4, L1, L2, ref ptReturnOne)
                 : PointOfLineSegmentIntersection(P3, P4, L1, L2, ref ptReturnTwo)
                 )
                {
                    iNumIntersects++;
                }
            }

            if (iNumIntersects < 2)
            {
              if (iNumIntersects == 0 ?
                PointOfLineSegmentIntersection(P4, P1, L1, L2, ref ptReturnOne)
                : PointOfLineSegmentIntersection(P4, P1, L1, L2, ref ptReturnTwo)
                )
                {
                    iNumIntersects++;
                }
            }

            if (!StartInside && !EndInside)
            {
                if (iNumIntersects == 0)
                {
                    return IntersectCode.NO_INTERSECT;
                }
                else if (iNumIntersects == 2)
                {
                    // sort points
                    var distanceOne = (L1.X - ptReturnOne.X) * (L1.X - ptReturnOne.X) + (L1.Y - ptReturnOne.Y) * (L1.Y - ptReturnOne.Y);
                    var distanceTwo = (L1.X - ptReturnTwo.X) * (L1.X - ptReturnTwo.X) + (L1.Y - ptReturnTwo.Y) * (L1.Y - ptReturnTwo.Y);

                    // Swaps the two crossings so ptReturnOne is the one nearer L1.
                    if (distanceOne > distanceTwo)
                    {
                        Point ptTemp = new Point(ptReturnOne.X, ptReturnOne.Y);
                        ptReturnOne.X = ptReturnTwo.X;
                        ptReturnOne.Y = ptReturnTwo.Y;
                        ptReturnTwo.X = ptTemp.X;
                        ptReturnTwo.Y = ptTemp.Y;
                    }

                    return IntersectCode.INTERSECT_TWICE;
                }
            }

            //normal return;
            if (iNumIntersects == 0)
            {
                return IntersectCode.NO_INTERSECT;
            }
            else if (StartInside)
            {
                return IntersectCode.START_INSIDE;
            }
            else
            {
                return IntersectCode.END_INSIDE;
            }
        }

        /// <summary>
        /// Returns whether two lines intersect, and the point of intersection.
        /// </summary>
        public static bool PointOfLineSegmentIntersection(Point P1, Point P2, Point L1, Point L2, ref Point ptReturn)
        {
            // if the segments are given such that first point is greater, switch them so that the smallest point
            // is the first point

            if (P1.X > P2.X)
            {
                Point tmp = P1;
                P1 = P2;
                P2 = tmp;
            }

            if (L1.X > L2.X)
            {
                Point tmp = L1;
                L1 = L2;
                L2 = tmp;
            }

            double minPY1 = Math.Min(P1.Y, P2.Y);
            double maxPY2 = Math.Max(P1.Y, P2.Y);
            double minLY1 = Math.Min(L1.Y, L2.Y);
            double maxLY2 = Math.Max(L1.Y, L2.Y);


            // first make sure that the lines are actually in proximity of each other
            if ((P2.X < L1.X) || (P1.X > L2.X) || (minLY1 > maxPY2) || (minPY1 > maxLY2))
            {
                return false; //the lines dont even come close
            }

            // parallel vertical lines
            if (Near(P1.X, P2.X) && (Near(L1.X, L2.X) && !Near(L1.X, P1.X)))
            {
                return false;
            }

            // If L is vertical, the two segments swap roles so that L is the one with a usable
            // slope. Only the case where both are vertical reaches the check further down.
            if (Near(L1.X, L2.X))
            {
                var tmp = P1;
                P1 = L1;
                L1 = tmp;

                tmp = L2;
                L2 = P2;
                P2 = tmp;
            }

            // constant y-value
            if (Near(P1.Y, P2.Y))
            {
                // When P is horizontal and an end of L lies on its line, that end is returned as
                // the crossing point.
                if (Near(L1.Y, P1.Y) && L1.X >= P1.X && L1.X <= P2.X)
                {
                    ptReturn.X = L1.X;
                    ptReturn.Y = L1.Y;

                    return true;
                }
                else if (Near(L2.Y, P1.Y) && L2.X >= P1.X && L2.X <= P2.X)
                {
                    ptReturn.X = L2.X;
                    ptReturn.Y = L2.Y;

                    return true;
                }
            }

            // both lines vertical, no single intersection point
            if (Near(L1.X, L2.X))
            {
                return false;
            }

            double m1, m2, b1, b2, sX;

            m1 = (L2.Y - L1.Y) / (L2.X - L1.X);
            b1 = L1.Y - m1 * L1.X;

            //if P is not vertical
            if (P1.X != P2.X)
            {
                m2 = (P2.Y - P1.Y) / (P2.X - P1.X);
                b2 = P1.Y - m2 * P1.X;

                //special case. this would mean no intersection
                if (Near(m2, m1)) //parallel
                {
                    return false;
                }

                sX = (b1 - b2) / (m2 - m1);

                // return false if line is outside segment P
                if (sX < P1.X || sX < L1.X || sX > P2.X || sX > L2.X)
                {
                    return false;
                }

                //otherwise set pY
                ptReturn.Y = m2 * sX + b2;
                ptReturn.X = sX;

                return true;
            }
            else
            {
                // When P is vertical, the crossing lies at P's x, and it counts only if its y
                // falls between P's end points.
                ptReturn.Y = m1 * P1.X + b1;
            }


            ptReturn.X = P1.X;

            if (P1.Y < P2.Y)
            {
                return (ptReturn.Y >= P1.Y && ptReturn.Y <= P2.Y);
            }

            return (ptReturn.Y <= P1.Y && ptReturn.Y >= P2.Y);
        }

        /// <summary>
        /// Returns the distance between two points squared which can sometimes be useful.
        /// </summary>
        public static double DistanceSquared(Point pt1, Point pt2)
        {
            double hori = pt2.X - pt1.X;
            double vert = pt2.Y - pt1.Y;

            // Distance formula without square root
            return (hori * hori + vert * vert);
        }

        /// <summary>
        /// Returns the four corners of the area that must be hit tested.
        /// </summary>
        public static List<Point> FindAreaToErase(Point ptOne, Point ptTwo, int fEraserRadius)
        {
            List<Point> points = new List<Point>();

            // Calculate trig functions
            double origHyp = Math.Sqrt(DistanceSquared(ptOne, ptTwo));

            double cosineOrig = (ptOne.X - ptTwo.X) / origHyp;
            double sineOrig = (ptOne.Y - ptTwo.Y) / origHyp;

            double eraserRadius = fEraserRadius;
            double offset = eraserRadius;

            // These offsets lie at right angles to the path. For a path from (10,0) to (0,0) with
            // radius 2, the corners are (10,-2), (10,2), (0,2) and (0,-2).
            eraserRadius *= sineOrig;
            offset *= cosineOrig;

            points.Add(new Point(ptOne.X + eraserRadius, ptOne.Y - offset));
            points.Add(new Point(ptOne.X - eraserRadius, ptOne.Y + offset));
            points.Add(new Point(ptTwo.X - eraserRadius, ptTwo.Y + offset));
            points.Add(new Point(ptTwo.X + eraserRadius, ptTwo.Y - offset));

            return points;
        }

        #endregion

        /// <summary>
        /// These are the results IntersectPolygon can return for a segment tested against the
        /// eraser area.
        /// </summary>
        public enum IntersectCode
        {
            NO_INTERSECT,
            START_INSIDE,
            END_INSIDE,
            BOTH_INSIDE,
            INTERSECT_TWICE
        };
    }
}
