using System.Runtime.Versioning;
using System.Windows;

using DraveZo;
using DraveZo.BrushPattern;

namespace VellaNia.Tools
{
    /// <summary>
    /// Each drawing tool builds strokes separately for each pointer id. Init comes first, then
    /// AddPoint, and Finish ends the stroke.
    /// </summary>
    interface ITool
    {
        InkBase GetStroke(int pointerId);
        bool Init(int pointerId, InkTool tool, InkPoint ptStart, bool enablePointFiltering = true);
        bool AddPoint(int pointerId, InkPoint pt);
        bool Finish(int pointerId, InkPoint pt);
        void SetBrushPatternMap(BrushPatternMap map);
    }
}
