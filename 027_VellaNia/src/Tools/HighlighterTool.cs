using System.Collections.Generic;
using DraveZo;
using VellaNia.Filters;
using VellaNia.Tools;


namespace VellaNia.Tools
{
    /// <summary>
    /// Creates a Highlighter per stroke and keeps a separate point filter per pointer id, so
    /// several pointers can ink at once without sharing filter state.
    /// </summary>
    internal class HighlighterTool : BaseInkTool
    {
        /// <summary>
        /// The same dictionary is handed to every Highlighter this tool creates, so all its strokes
        /// share one collection keyed by HighlighterKey.
        /// </summary>
        private Dictionary<HighlighterKey, List<Highlighter>> _highlighters = new Dictionary<HighlighterKey, List<Highlighter>>();
        private Dictionary<int, AggregratePointProcessor> _filters = new Dictionary<int,AggregratePointProcessor>();

        internal HighlighterTool() 
        {
        }

        /// <summary>
        /// Falls back to the base filter for pointer ids that never went through Init with a
        /// polyline tool.
        /// </summary>
        public override AggregratePointProcessor GetPointFilter(int pointerId)
        {
            if (_filters.ContainsKey(pointerId))
                return _filters[pointerId];

            return base.GetPointFilter(pointerId);
        }

        /// <summary>
        /// Returns true even when the tool is not a PolylineInkTool; in that case no ink object or
        /// filter is registered for the pointer.
        /// </summary>
        public override bool Init(int pointerId, InkTool tool, InkPoint ptStart, bool enablePointFiltering = true) 
        {
            var t = tool as PolylineInkTool;
            if (t != null)
            {

                var f = new AggregratePointProcessor(enablePointFiltering);
                // The start point goes into the filter before the ink object gets it, so the
                // filter chain is primed before any PointerMove.
                f.PointerDown(ptStart);

                // A repeated pointer id replaces the earlier filter and ink object instead of
                // adding a second one.
                _filters[pointerId] = f;

                _pointFilter = f;

                InkBase inkObject = new Highlighter(t.PenColor, t.PenWidth, this._highlighters);
                inkObject.AddPoint(ptStart);

                _inkingObjs[pointerId] = inkObject;
                
            }
            
            return true;
        }

    }
}
