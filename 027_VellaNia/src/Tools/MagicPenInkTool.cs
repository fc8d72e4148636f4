using DraveZo;
using VellaNia.Filters;

namespace VellaNia.Tools
{
    /// <summary>
    /// Magic pen ink tool
    /// </summary>
    internal class MagicPenInkTool : BaseInkTool
    {
        #region Init
        /// <summary>
        /// Initializes the specified pointer id.
        /// </summary>
        /// <param name="pointerId">The pointer id.</param>
        /// <param name="tool">The ink tool.</param>
        /// <param name="ptStart">The pt start.</param>
        /// <param name="enablePointFiltering">Whether point filtering is enabled.</param>
        /// <returns></returns>
        public override bool Init(int pointerId, InkTool tool, InkPoint ptStart, bool enablePointFiltering = true)
        {
            // The filter is created and primed even when the method returns false below.
            _pointFilter = new AggregratePointProcessor(enablePointFiltering);
            _pointFilter.PointerDown(ptStart);

            InkBase inkObject;

            var polylineTool = tool as PolylineInkTool;
            // Fading ink needs a polyline tool with fading switched on; any other tool yields
            // false and no ink object.
            if (polylineTool == null || polylineTool.FadeEnabled == false)
                return false;
            

            inkObject = new MagicInk(polylineTool.PenColor, polylineTool.PenWidth, polylineTool.FadeTime);

            // Opacity is only set when it is below 1, so a full-opacity tool leaves the ink
            // object's own default in place.
            if (polylineTool.Opacity < 1.0)
                inkObject.Opacity = polylineTool.Opacity;
            
            _inkingObjs[pointerId] = inkObject;

            // The start point is added only after the object is stored under the pointer id.
            _inkingObjs[pointerId].AddPoint(ptStart);

            return true;
        }
        #endregion
    }
}
