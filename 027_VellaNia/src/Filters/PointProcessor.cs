using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DraveZo;

namespace VellaNia.Filters
{
    /// <summary>
    /// A simple object which executes a function when a new point arrives.
    /// This object is intended to be used in a chain of objects where incoming
    /// points will be received from and passed down to the next filter object.
    /// </summary>
    public class PointProcessor
    {
        /// <summary>
        /// Base processor hands the point through unchanged as a one-item list. Overrides may
        /// return several points or none.
        /// </summary>
        public virtual List<InkPoint> PointerDown(InkPoint point)
        {
            return new List<InkPoint>() { point };
        }

        public virtual List<InkPoint> PointerMove(InkPoint point)
        {
            return new List<InkPoint>() { point };
        }

        public virtual List<InkPoint> PointerUp(InkPoint point)
        {
            return new List<InkPoint>() { point };
        }
    }
}
