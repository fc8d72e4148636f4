using System;

namespace DraveZo
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True when a and b differ by no more than tolerance.
        /// </summary>
        public static bool Near(this double a, double b, double tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }
    }
}
