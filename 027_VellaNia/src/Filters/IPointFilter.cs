using System;
using System.Collections.Generic;
using System.Linq;
using DraveZo;
using System.Windows;

namespace VellaNia.Filters
{
    /// <summary>
    /// IPointFilter is the one point filter.
    /// </summary>
    public class IPointFilter
    {
        #region Public Methods

        /// <summary>
        /// Clears the output buffer.
        /// </summary>
        public void ClearOutputBuffer() { _outputBuffer.Clear(); }

        /// <summary>
        /// Get the filter Parameter Map.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Object> GetFilterParameterMap()
        {
            return _parameterMap;
        }

        /// <summary>
        /// Output the Point according to type.
        /// </summary>
        /// <param name="pt">The pt.</param>
        /// <param name="outType">Type of the out.</param>
        public void OutputPoint(InkPoint pt, PointFilterOutputType outType)
        {
            // Each filter passes its output to the next filter if there is one, otherwise it
            // collects it in its own buffer. This means only the last filter in the chain buffers
            // points.
            switch (outType)
            {
                case PointFilterOutputType.OUTPUT_TYPE_START:
                    {
                        if (_pNextFilter != null)
                        {
                            _pNextFilter.StartFilter(pt);
                        }
                        else
                        {
                            _outputBuffer.Add(pt);
                        }
                    }
                    break;
                case PointFilterOutputType.OUTPUT_TYPE_MOVE:
                    {
                        if (_pNextFilter != null)
                        {
                            _pNextFilter.MoveFilter(pt);
                        }
                        else
                        {
                            _outputBuffer.Add(pt);
                        }
                    }
                    break;
                case PointFilterOutputType.OUTPUT_TYPE_END:
                    {
                        if (_pNextFilter != null)
                        {
                            _pNextFilter.EndFilter(pt);
                        }
                        else
                        {
                            _outputBuffer.Add(pt);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the filter parameter.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramValue">The param value.</param>
        public void SetFilterParameter(string paramName, Object paramValue)
        {
            _parameterMap[paramName] = paramValue;
        }

        /// <summary>
        /// Sets the enabled.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public void SetEnabled(bool enabled)
        {
            _isEnabled = enabled;
        }

        /// <summary>
        /// Determines whether this instance is enabled.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </returns>
        public bool IsEnabled()
        {
            return _isEnabled;
        }

        /// <summary>
        /// Gets the filter parameter.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <returns></returns>
        public Object GetFilterParameter(string paramName)
        {
            // A missing name returns null rather than throwing.
            if (_parameterMap.Keys.Contains(paramName))
            {
                return _parameterMap[paramName];
            }
            return null;
        }

        /// <summary>
        /// Starts the filter.
        /// </summary>
        public virtual void StartFilter(InkPoint pt)
        {
            // The buffer is cleared only on start; move and end add to it, so callers must clear
            // it between reads.
            ClearOutputBuffer();
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);
        }

        /// <summary>
        /// the default action for moving a point is to move it on to the next filter
        /// obvious exceptions are point filtering and smoothing filters
        /// </summary>
        public virtual void MoveFilter(InkPoint pt)
        {
           OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_MOVE);
        }

        /// <summary>
        /// Ends the filter.
        /// </summary>
        public virtual void EndFilter(InkPoint pt)
        {
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_END);
        }

        /// <summary>
        /// Sets the next filter.
        /// </summary>
        /// <param name="pNextFilter">The p next filter.</param>
        public void SetNextFilter(IPointFilter pNextFilter)
        {
            // The early return stops the endless back-and-forth between SetNextFilter and
            // SetPreviousFilter once both sides are linked.
            if (_pNextFilter == pNextFilter) return;

            // Setting a new next filter does not unlink the old one, whose previous-filter
            // reference stays as it was.
            _pNextFilter = pNextFilter;
            if (_pNextFilter != null)
            {
                _pNextFilter.SetPreviousFilter(this);
            }
        }

        /// <summary>
        /// Sets the previous filter.
        /// </summary>
        /// <param name="pPrevFilter">The p previous filter.</param>
        public void SetPreviousFilter(IPointFilter pPrevFilter)
        {
            // Same guard as SetNextFilter; the pair of setters keeps the links going both ways.
            if (_pPrevFilter == pPrevFilter) return;

            _pPrevFilter = pPrevFilter;
            if (_pPrevFilter != null)
            {
                _pPrevFilter.SetNextFilter(this);
            }
        }

        /// <summary>
        /// Gets the next filter.
        /// </summary>
        /// <returns></returns>
        public IPointFilter GetNextFilter()
        {
            return _pNextFilter;
        }

        /// <summary>
        /// Gets the previous filter.
        /// </summary>
        /// <returns></returns>
        public IPointFilter GetPreviousFilter()
        {
            return _pPrevFilter;
        }

        /// <summary>
        /// Gets the output buffer.
        /// </summary>
        /// <returns></returns>
        public List<InkPoint> GetOutputBuffer()
        {
            // Returns the live list, so callers that keep it see later changes unless they copy
            // it.
            return _outputBuffer;
        }
        #endregion

        #region Public Enums
        /// <summary>
        /// the types of output you can receive from APoint
        /// </summary>
        public enum PointFilterOutputType{
            OUTPUT_TYPE_START,
            OUTPUT_TYPE_MOVE,
            OUTPUT_TYPE_END }
        #endregion

        #region Protected Fields

        /// <summary>
        /// The _p prev filter
        /// </summary>
        protected IPointFilter _pPrevFilter;

        /// <summary>
        /// The _p next filter
        /// </summary>
        protected IPointFilter _pNextFilter;

        /// <summary>
        /// The _output buffer
        /// </summary>
        protected List<InkPoint> _outputBuffer = new List<InkPoint>();

        /// <summary>
        /// The _parameter map
        /// </summary>
        protected Dictionary<string, Object> _parameterMap = new Dictionary<string, object>();

        /// <summary>
        ///  if _isEnabled equals false, the filter just pass the points
        /// </summary>
        protected bool _isEnabled = true;
        #endregion

    }
}
