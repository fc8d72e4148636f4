/*
 * Replays an annotation stroke, given as a window handle and a list of points, as one synthetic
 * contact with id -8. The first point raises contact down, the last raises contact up, and each
 * point between raises a move. Every point is converted to client coordinates first.
 */
using System;
using System.Collections.Generic;
using DraveZo.SBSDK;
using System.Windows;
using DraveZo;
using System.Windows.Controls;

namespace InkToolbars.View.BoardAwareControls
{
	public class BoardToolbarConsumer : GenericConsumer
	{
		
		public BoardToolbarConsumer( SBSDKConsumer nextInChain,
									 ContactConsumerDelegate contactDown,
									 ContactConsumerDelegate contactMove,
									 ContactConsumerDelegate contactUp ) : base(nextInChain, contactDown, contactMove, contactUp)
		{
		}

        public override void OnXMLAnnotation(int hWnd, List<Point> points)
        {
            IntPtr boardHandle = new IntPtr(hWnd);
            List<Point> ptList = points;
            int pointsCount = points.Count;
            // If only 2 points, generate smoother ink path
            if(pointsCount == 2)
            {
                // With only two points there would be a down and an up but no moves, so points
                // between them are generated first.
                ptList = PointHelper.GeneratePointsAlongLine(points[0], points[1], 5);
                pointsCount = ptList.Count;
            }
            for ( int i = 0; i < pointsCount; i++ )
            {
                Point ptClient = PointHelper.ConvertToClient(boardHandle, ptList[i]);
                // With one point, index 0 is also the last, so down and then up are sent at the
                // same spot; an empty list sends nothing.
                if (i == 0 || i == pointsCount - 1)
                {
                    if ( i == 0 )
                        OnContactDown(hWnd, -8, ptClient, Size.Empty );
                    if ( i == pointsCount - 1 )
                        OnContactUp(hWnd, -8, ptClient, Size.Empty);
                }
                else
                {
                    OnContactMove(hWnd, -8, ptClient, Size.Empty);
                }
            }
        }
	}			
}
