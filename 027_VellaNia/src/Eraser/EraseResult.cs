using DraveZo;
using System.Collections.Generic;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Outcome of an erase: whether the stroke changed and the points left.
    /// </summary>
    public struct EraseResult
    {
        public EraseResult(bool modified, List<InkPoint> result)
        {
            _modified = modified;
            _result = result;
        }

        /// <summary>
        /// Unchanged stroke. Result is null here, so callers must check IsModified before reading
        /// it.
        /// </summary>
        public static EraseResult NotModified
        {
            get
            {
                return new EraseResult(false, null);
            }
        }

        public bool IsModified
        {
            get
            {
                return _modified;
            }
        }

        /// <summary>
        /// An empty list means the whole stroke was erased.
        /// </summary>
        public List<InkPoint> Result
        {
            get
            {
                return _result;
            }
        }

        private bool _modified;
        private List<InkPoint> _result;
    }
}
