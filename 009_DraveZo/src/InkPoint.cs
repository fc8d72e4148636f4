using System;
using System.Windows;

namespace DraveZo
{
    /// <summary>
    /// One point of an ink stroke: position, time in milliseconds, brush pattern index and whether
    /// a line joins it to the next point. A value type: change a copy and write it back.
    /// </summary>
    public struct InkPoint
    {
        private double _x;
        private double _y;
        private long _timestamp;
        private int _patternIndex;
        private bool _notConnectedToNext;
        private bool _empty;

        /// <summary>
        /// Stamps the point with the current time.
        /// </summary>
        public InkPoint(double x, double y)
            : this(x, y, Now, 0)
        {
        }

        public InkPoint(Point point)
            : this(point.X, point.Y)
        {
        }

        public InkPoint(double x, double y, long timestamp, int patternIndex)
        {
            _x = x;
            _y = y;
            _timestamp = timestamp;
            _patternIndex = patternIndex;
            _notConnectedToNext = false;
            _empty = false;
        }

        public static InkPoint Empty
        {
            get { return new InkPoint { _empty = true }; }
        }

        private static long Now
        {
            get { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
        }

        public double X { get { return _x; } set { _x = value; } }
        public double Y { get { return _y; } set { _y = value; } }
        public Point PointData { get { return new Point(_x, _y); } }
        public long Timestamp { get { return _timestamp; } set { _timestamp = value; } }
        public int PatternIndex { get { return _patternIndex; } set { _patternIndex = value; } }

        /// <summary>
        /// True unless the stroke breaks after this point.
        /// </summary>
        public bool IsConnectedToNext
        {
            get { return !_notConnectedToNext; }
            set { _notConnectedToNext = !value; }
        }

        public bool IsEmpty()
        {
            return _empty;
        }

        public static bool operator ==(InkPoint a, InkPoint b)
        {
            return a._x == b._x && a._y == b._y && a._timestamp == b._timestamp && a._patternIndex == b._patternIndex
                && a._notConnectedToNext == b._notConnectedToNext && a._empty == b._empty;
        }

        public static bool operator !=(InkPoint a, InkPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is InkPoint && this == (InkPoint)obj;
        }

        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ (_y.GetHashCode() * 31) ^ _timestamp.GetHashCode();
        }
    }
}
