using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace VellaNia.Tools
{
    internal class BaseInkTool : ITool
    {
        protected VellaNia.Filters.AggregratePointProcessor _pointFilter;
        protected Dictionary<int, VellaNia.InkBase> _inkingObjs = new Dictionary<int, InkBase>();
        protected DraveZo.BrushPattern.BrushPatternMap _patternMap = null;

        internal BaseInkTool( )
        {
        }

        public void SetBrushPatternMap(DraveZo.BrushPattern.BrushPatternMap map)
        {
            _patternMap = map;
        }

        public InkBase GetStroke(int pointerId)
        {
            if (!_inkingObjs.ContainsKey(pointerId))
            {
                return null;
            }

            return _inkingObjs[pointerId];
        }

        public virtual Filters.AggregratePointProcessor GetPointFilter(int pointerId)
        {
            return this._pointFilter;
        }

        public virtual bool Init(int pointerId, DraveZo.InkTool tool, DraveZo.InkPoint ptStart, bool enablePointFiltering = true)
        {
            // The filter is one shared field, not kept per pointer, so a new Init replaces the
            // filter for every pointer that is still drawing.
            _pointFilter = new Filters.AggregratePointProcessor(enablePointFiltering);
            _pointFilter.PointerDown(ptStart);
            DraveZo.PolylineInkTool polylineTool = tool as DraveZo.PolylineInkTool;
            // The filter is already reset even when this tool rejects a tool that is not a
            // polyline tool.
            if (polylineTool == null)
                return false;

            InkBase ink;

            if (!polylineTool.CalligraphicInk)
            {
                ink = new Ink(polylineTool.PenColor, polylineTool.PenWidth);
                if (polylineTool.DashArray != null)
                {
                    (ink as Ink).DashArray = new System.Windows.Media.DoubleCollection (polylineTool.DashArray);
                }
                // Opacity is only set when it is below 1, so ink keeps its own default otherwise.
                if (polylineTool.Opacity < 1)
                {
                    ink.Opacity = polylineTool.Opacity;
                }
                if (!String.IsNullOrEmpty(polylineTool.MarkerStart))
                {
                    (ink as Ink).MarkerStart = Ink.StringToMarkerStyle(polylineTool.MarkerStart);
                }
                if (!String.IsNullOrEmpty(polylineTool.MarkerEnd))
                {
                    (ink as Ink).MarkerEnd = Ink.StringToMarkerStyle(polylineTool.MarkerEnd);
                }
            }
            else
            {
                ink = new CalligraphicInk(polylineTool.PenColor, polylineTool.PenWidth);
                if (polylineTool.Opacity < 1)
                {
                    ink.Opacity = polylineTool.Opacity;
                }
            }

            // A second Init with the same pointerId replaces the stroke in progress.
            _inkingObjs[pointerId] = ink;
            _inkingObjs[pointerId].AddPoint(ptStart);
            return true;
        }
        public bool AddPoint(int pointerId, DraveZo.InkPoint pt)
        {
            bool ret = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                // A single move can produce zero or more filtered points; the result is true if
                // any of them changed the ink.
                var allFilteredPoints = GetPointFilter(pointerId).PointerMove(pt);
                if (allFilteredPoints != null)
                {
                    foreach (var filteredPoint in allFilteredPoints)
                    {
                        ret |= _inkingObjs[pointerId].AddPoint(filteredPoint);
                    }
                }
            }

            return ret;
        }

        public bool Finish(int pointerId, DraveZo.InkPoint pt)
        {
            bool ret = false;
            if (_inkingObjs.ContainsKey(pointerId))
            {
                // Note: AddPoint is likely called as well for this period (pd/pm/pu)
                // but in case it is not (due to resolution issues, etc.) we'll do the same as we do for
                // pointer move:
                ret |= AddPoint(pointerId, pt);
                // The raw final point is added after the filtered points, so the stroke ends
                // exactly where the pointer was lifted.
                ret |= _inkingObjs[pointerId].AddPoint(pt);
                ret |= _inkingObjs[pointerId].CompleteStroke(pt);
            }

            return ret;
        }
 
    }

}
