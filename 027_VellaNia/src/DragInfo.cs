using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using DraveZo;


namespace VellaNia
{
	/// <summary>
	/// Tracks one drag: the grab offset inside the group, recent sample points for flick detection,
	/// and whether real movement happened.
	/// </summary>
	internal class DragInfo
	{
		/// <summary>
		/// Eight samples are kept, so a flick is measured over roughly the last seven movement
		/// intervals.
		/// </summary>
		private const int NumStoredPoints = 8;

		public bool _isDragging;
		public Point offsetFromGroup0;
		public Group _group;
		public DateTime _lastOffsetTime;
		public bool _didDrag;
		private Queue<TimePointData> _recentPts = new Queue<TimePointData>();

		public DragInfo(Group group, Point ptStart)
		{
			_group = group;
			if (_group != null)
			{
				// The grab point is stored relative to the group's top-left so the group keeps the
				// same spot under the finger while it moves.
				offsetFromGroup0 = new Point(
					 ptStart.X - _group.TransformedBounds.Left,
					 ptStart.Y - _group.TransformedBounds.Top);
				_lastOffsetTime = DateTime.Now;

				_isDragging = true;
			}
			_recentPts.Enqueue(new TimePointData(ptStart));
			_didDrag = false;

		}

		public Point GetOffsetForDragLocation(Point pt)
		{
			// Samples are stamped when this method runs rather than when the contact happened, so
			// input latency skews the speed.
			DateTime ptTime = DateTime.Now;

			if (_recentPts.Count >= NumStoredPoints)
				_recentPts.Dequeue();
			_recentPts.Enqueue(new TimePointData(pt));

			if (_group != null)
			{
				// Offsets are produced at most once every 20 ms; calls in between return a zero
				// offset, so callers must treat (0,0) as "no move".
				if ((ptTime - _lastOffsetTime).TotalMilliseconds > 20)
				{
					_lastOffsetTime = ptTime;

					var offset = new Point(
							 pt.X - _group.TransformedBounds.X - offsetFromGroup0.X,
						 pt.Y - _group.TransformedBounds.Y - offsetFromGroup0.Y);
					// A move only counts as a drag once a single step exceeds about 5 units, so
					// small jitter leaves _didDrag false.
					_didDrag |= PointHelper.GetApproxLength(offset) > 5;
					return new Point(
							 pt.X - _group.TransformedBounds.X - offsetFromGroup0.X,
						 pt.Y - _group.TransformedBounds.Y - offsetFromGroup0.Y);
				}
			}
			return new Point();
		}

		public FlickData GetFlickInfo()
		{
			// Needs a full queue of 8 samples; short drags never produce a flick.
			if (_recentPts.Count > (NumStoredPoints - 1))
			{
				// get first and last points and see what the time 
				// difference is
				TimePointData ptFirst = _recentPts.Dequeue();
				TimePointData ptLast = _recentPts.Last();
				double elapsedTimeInMillisec = (ptLast.Timestamp - ptFirst.Timestamp).TotalMilliseconds;
				Vector ptDisplacement = new Vector(
							 ptLast.Point.X - ptFirst.Point.X,
							 ptLast.Point.Y - ptFirst.Point.Y);
				// Speed is in units per millisecond. For example, 300 units over 100 ms gives 3.
				// Identical timestamps give infinity, which is rejected below.
				double speed = ptDisplacement.Length / elapsedTimeInMillisec;
				// normalize our displacement vector
				ptDisplacement.Normalize();

				// for fast enough flicks, return a flick object containing the relevant
				// information
				if (!double.IsInfinity(speed) && speed > 1)
				{
					return new FlickData(_group, ptDisplacement, speed);
				}
			}
			// otherwise, no flick data is needed here
			return null;
		}


	}
}
