using System;
using System.Windows;

namespace VellaNia
{
    /// <summary>
    /// A point stamped with the local time it was created.
    /// </summary>
    internal struct TimePointData
    {
        internal DateTime Timestamp;
        internal Point Point;

        internal TimePointData(Point pt)
        {
            Point = pt;
            Timestamp = DateTime.Now;
        }
    }
}
