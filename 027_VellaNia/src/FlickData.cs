using System;
using System.Collections.Generic;
using System.Windows;

namespace VellaNia
{
	internal class FlickData
	{
		/// <summary>
		/// Speed falls by 0.003 units/ms for every elapsed millisecond. For example, from 3 it
		/// reaches the 0.3 stop threshold after 900 ms.
		/// </summary>
		const double acceleration = .003;

		internal List<Group> FlickingGroups;
		Vector _direction;
		double _speed;
		DateTime _lastTimeStep;

		public FlickData(Group group, Vector direction, double speed)
		{
			FlickingGroups = new List<Group>();
			FlickingGroups.Add(group);
			_direction = direction;
			_speed = speed;
			_lastTimeStep = DateTime.Now;
		}

		public Rect Bounds
		{
			get
			{
				Rect rcBounds = Rect.Empty;
				foreach (Group g in FlickingGroups)
				{
					// Rect.Union on Rect.Empty is avoided by seeding with the first group's
					// bounds; with no groups the result stays Empty.
					if (rcBounds.IsEmpty)
						rcBounds = g.Bounds;
					else
						rcBounds.Union(g.Bounds);
				}
				return rcBounds;
			}
		}

		public Rect TransformedBounds
		{
			get
			{
				Rect rcBounds = Rect.Empty;
				foreach (Group g in FlickingGroups)
				{
					if (rcBounds.IsEmpty)
						rcBounds = g.TransformedBounds;
					else
						rcBounds.Union(g.TransformedBounds);
				}
				return rcBounds;
			}
		}

		/// <summary>
		/// Advances the flick by the time since the last call and reflects the motion off the
		/// window edges. shouldContinue tells the caller whether to keep animating.
		/// </summary>
		public Point GetNextPoint(
			 Rect rcObjectBounds, Rect rcWindowBounds, out bool shouldContinue)
		{
			DateTime now = DateTime.Now;
			double elapsed = (now - _lastTimeStep).TotalMilliseconds;
			_lastTimeStep = now;

			_speed -= acceleration * elapsed;
			if (_speed < 0) _speed = 0;

			// start looping as soon as we have crossed that threshold, 
			// but continue until it's completed
			shouldContinue = _speed > .3;

			Point ptTopLeft = rcObjectBounds.TopLeft;
			Point ptNext = new Point(
				 ptTopLeft.X + _direction.X * _speed * elapsed,
				 ptTopLeft.Y + _direction.Y * _speed * elapsed);

			Rect rcNextObj = new Rect(ptNext, rcObjectBounds.Size);

			if (!rcWindowBounds.Contains(rcNextObj))
			{
				// The top and left reflections mirror the position about the window's X/Y values,
				// which only reflects correctly when the window origin is 0.
				if (rcNextObj.Top < rcWindowBounds.Top)
				{
					_direction.Y *= -1;
					ptNext = new Point(
						 ptNext.X,
						 rcWindowBounds.Y - ptNext.Y);
					rcNextObj = new Rect(ptNext, rcObjectBounds.Size);
				}
				if (rcNextObj.Left < rcWindowBounds.Left)
				{
					_direction.X *= -1;
					ptNext = new Point(
						 rcWindowBounds.X - ptNext.X,
						 ptNext.Y);
					rcNextObj = new Rect(ptNext, rcObjectBounds.Size);
				}
				// The bottom and right bounces do not rebuild rcNextObj, so the right check still
				// uses the rectangle from before the bottom bounce.
				if (rcNextObj.Bottom > rcWindowBounds.Bottom)
				{
					// if taller than 90%, flicking doesn't work
					if (rcNextObj.Height >= (rcWindowBounds.Height * .9))
					{
						shouldContinue = false;
						return ptTopLeft;
					}
					else
					{
						_direction.Y *= -1;
						ptNext = new Point(
							 ptNext.X,
							 rcWindowBounds.Bottom - ((rcNextObj.Bottom - rcWindowBounds.Bottom) + rcNextObj.Height));
					}
				}
				if (rcNextObj.Right > rcWindowBounds.Right)
				{
					// if wider than 90%, flicking doesn't work
					if (rcNextObj.Width >= (rcWindowBounds.Width * .9))
					{
						shouldContinue = false;
						return ptTopLeft;
					}
					else
					{
						_direction.X *= -1;
						ptNext = new Point(
							 rcWindowBounds.Right - ((rcNextObj.Right - rcWindowBounds.Right) + rcNextObj.Width),
							 ptNext.Y);
					}
				}
			}
			return ptNext;
		}
	}
}
