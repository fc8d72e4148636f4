using System;
using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace VellaNia
{
	internal class GestureData
	{
        /// <summary>
        /// Density is in pixels per centimetre; every centimetre limit below is multiplied by it.
        /// </summary>
        public const double DefaultBoardPixelDensity = 13.45;   // This is based on a 78" board at 1024x768 resolution

        private GestureType detectedGestureType;
		private TimePointData ptStart, ptEnd;
		private bool bSwipePossible = true;
		private bool bTouchPossible = true;
		private double _boardPixPerCm = DefaultBoardPixelDensity;		// This is based on a 78" board at 1024x768 resolution

		// swipe has to be mostly horizontal
		// and done down within 600 ms
		const double MaxVerticalTravelSwipeCM = 5.95;
		const double MinHorizontalTravelSwipeCM = 5.00;
		const int MaxSwipeDurationMs = 600;

		// touch has to stay within small box
		// and done down within ~130 milliseconds
		const int MaxTouchDurationMs = 130;
		internal const double MaxTouchTravelDistanceCM = 1;



		// two taps have to be done down within 200
		// milliseconds
		internal const int MaxDoubleTapSeparationMs = 200;
		internal const double MaxDoubleTapTravelDistanceCM = 1.50;


		internal const int MaxTwoTapSeparationMs = 800;
		internal const double MaxTwoTapVerticalTravelDistanceCM = 7;
		internal const double MaxTwoTapHorizontalTravelDistanceCM = 50;


		internal const double MaxDoubleTapSeparationCM = 15;


		internal GestureData(Point ptStart, double boardPixelDensity = DefaultBoardPixelDensity)
		{
			this.ptStart = new TimePointData(ptStart);
            // A zero density falls back to the default so the thresholds never collapse to zero.
            _boardPixPerCm = (boardPixelDensity == 0 ? DefaultBoardPixelDensity : boardPixelDensity);
		}

		internal void AddPoint(Point ptNext)
		{
			double height = Math.Abs(ptNext.Y - ptStart.Point.Y);
			double width = Math.Abs(ptNext.X - ptStart.Point.X);

			// if we've exceeded the max vertical travel
			// possible for these guys, they can't be a swipe
			if (bSwipePossible
				&& (height > MaxVerticalTravelSwipeCM*_boardPixPerCm))
			{
				bSwipePossible = false;
			}
			// The touch box is fixed at 1 cm on each axis, matching MaxTouchTravelDistanceCM.
			if (bTouchPossible
			&& (width > 1 * _boardPixPerCm || height > 1 * _boardPixPerCm))
			{
				bTouchPossible = false;
			}

		}

		internal GestureInfo EndPoint(Point ptEnd)
		{
			// add one more point to account for the
			// fact that we aren't adding the end point
			AddPoint(ptEnd);
			this.ptEnd = new TimePointData(ptEnd);

			// Duration is measured to now, not to a timestamp of the end point.
			double elapsedTime = DateTime.Now.Subtract(ptStart.Timestamp).TotalMilliseconds;

			// check for a swipe
			if (bSwipePossible
				&& Math.Abs(ptEnd.X - ptStart.Point.X) > (MinHorizontalTravelSwipeCM * _boardPixPerCm)
				&& elapsedTime <= MaxSwipeDurationMs)
			{
				detectedGestureType = GestureType.Swipe;
			}

			// Swipe takes priority; a touch is only considered when no swipe was detected.
			if (detectedGestureType == GestureType.None
				&& bTouchPossible
				&& elapsedTime < MaxTouchDurationMs)
			{
				detectedGestureType = GestureType.Touch;
			}

			GestureInfo gestureInfo = null;
			if (detectedGestureType != GestureType.None)
			{
				// store other relevant information here
				// such as delta between first and last points
				gestureInfo = new GestureInfo
				{
					GestureType = detectedGestureType,
					PtStart = ptStart,
					PtEnd = this.ptEnd
				};
			}

			// Returns null when neither gesture matches.
			return gestureInfo;
		}


	}
}
