using System;
using DraveZo;
using System.Windows;
using System.Windows.Ink;


namespace VellaNia.Filters
{
    /// <summary>
    /// C collinear filter
    /// </summary>
    public class CCollinearFilter : IPointFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CCollinearFilter"/> class.
        /// </summary>
        public CCollinearFilter()
        {
        }

        #region Public Methods
        /// <summary>
        /// overrided StartFilter with collinear filter.
        /// </summary>
        public override void StartFilter(InkPoint pt)
        {
            // Keeps points A and B and drops B when A-B-C is almost a straight line inside a small
            // box. Only the kept B points are passed on as moves.
            if (_isEnabled == false)
            {
                base.StartFilter(pt);
                return;
            }

            ClearOutputBuffer();
            _ptA.X = pt.X;
            _ptA.Y = pt.Y;
            _count = 1;

            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);
            _ptsIn = 1;
            _ptsOut = 1;
            _bStarted = true;
        }

        /// <summary>
        /// overrided MoveFilter in collinear filter.
        /// </summary>
        public override void MoveFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.MoveFilter(pt);
                return;
            }

            if (!_bStarted)
            {
                StartFilter(pt);
                return;
            }

            _ptsIn++;

            // The second point only sets B and the A-B vector; nothing is output until a third
            // point arrives.
            if (_count == 1)
            {
                _ptB.X = pt.X;
                _ptB.Y = pt.Y;
                _sizeBA.Width  = (float)(_ptA.X - _ptB.X);
                _sizeBA.Height = (float)(_ptA.Y - _ptB.Y);
                _fLengthBA     = (float)Math.Sqrt(Math.Pow(_sizeBA.Width, 2) + Math.Pow(_sizeBA.Height, 2));
                _count = 2;
                return;
            }

            _ptC.X=pt.X;
            _ptC.Y=pt.Y;

            _sizeBC.Width  = (float)(_ptC.X - _ptB.X);
            _sizeBC.Height = (float)(_ptC.Y - _ptB.Y);
            _fLengthBC     = (float)Math.Sqrt(Math.Pow(_sizeBC.Width, 2) + Math.Pow(_sizeBC.Height, 2));

            // The check uses the box spanned by A and C, not the length along the path.
            Size segment = new Size(Math.Abs(_ptC.X - _ptA.X), Math.Abs(_ptC.Y - _ptA.Y));

            float dist = _sizeBA.Width * _sizeBC.Width + _sizeBA.Height * _sizeBC.Height;

            float cosTheta;
            // If B coincides with A or C, the angle is undefined, so it is treated as a straight
            // line (cos = -1).
            if (near(_ptB, _ptA) || near(_ptB, _ptC))
            {
                cosTheta = -1;
            }
            else
            {
                // The dot product uses BA and BC, so a straight path gives a cosine near -1. The
                // threshold of -0.975 is roughly 167 degrees or more.
                cosTheta   = dist / (_fLengthBA * _fLengthBC);

            }

            // Only points within 5 units on each axis can be dropped; a longer straight run still
            // emits B.
            if (cosTheta <= kDefaultCosThetaThreshold && segment.Width <= kDefaultSegmentLengthThreshold && segment.Height <= kDefaultSegmentLengthThreshold)
            {
                // When A and B were the same point, the A-B vector is recomputed so the next angle
                // test does not divide by zero.
                if (near(_ptA, _ptB))
                {
                    _ptB = _ptC;
                    _sizeBA.Width = (float)(_ptA.X - _ptB.X);
                    _sizeBA.Height = (float)(_ptA.Y - _ptB.Y);
                    _fLengthBA = (float)Math.Sqrt(Math.Pow(_sizeBA.Width, 2) + Math.Pow(_sizeBA.Height, 2));
                }
                else
                    _ptB = _ptC;
            }
            else
            {
                // The emitted point keeps the timestamp of the current input point with pattern
                // index 0.
                OutputPoint(new InkPoint(_ptB.X, _ptB.Y, pt.Timestamp, 0), PointFilterOutputType.OUTPUT_TYPE_MOVE);
                _ptsOut++;

                _ptA = _ptB;
                _ptB = _ptC;
                _sizeBA.Width = -_sizeBC.Width;
                _sizeBA.Height = -_sizeBC.Height;
                _fLengthBA = _fLengthBC;
            }
        }

        /// <summary>
        /// overrided EndFilter in collinear filter.
        /// </summary>
        public override void EndFilter(InkPoint pt)
        {
            if (_isEnabled == false)
            {
                base.EndFilter(pt);
                return;
            }

            // The end point first goes through the move logic so a pending B can be flushed, then
            // it is output again as the end.
            MoveFilter(pt);		// to properly end the stroke go through the normal operations
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_END);
            _ptsOut++;
            _bStarted=false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Nears the specified PT1.
        /// </summary>
        /// <param name="pt1">The PT1.</param>
        /// <param name="pt2">The PT2.</param>
        /// <returns></returns>
        private static bool near(Point pt1, Point pt2)
        {
            return near(pt1.X, pt2.X) && near(pt1.Y, pt2.Y);
        }

        /// <summary>
        /// Nears the specified a.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        private static bool near(double a, double b)
        {
            // The tolerance compares the difference against 0.0001.
            return Math.Abs(a - b) < 0.0001f;
        }
        #endregion

        #region Private Fields
        private Point _ptA;
        private Point _ptB;
        private Point _ptC;
        private float _fLengthBA;
        private float _fLengthBC;
        private System.Drawing.SizeF _sizeBA;
        private System.Drawing.SizeF _sizeBC;
        private int _count;
        private int _ptsIn;
        private int _ptsOut;
        private bool _bStarted;

        /// <summary>
        /// Values closer to -1 drop fewer points; -1 would only drop points that are exactly
        /// straight.
        /// </summary>
        private static float kDefaultCosThetaThreshold = -0.975f; // -1 stands for straight line
        private static float kDefaultSegmentLengthThreshold = 5;


        #endregion

    }
}
