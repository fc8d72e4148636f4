// Stand-in for Microsoft.Office.Interop.PowerPoint.PpSlideShowPointerType of the PowerPoint interop assembly:
// the values used.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowPointerType
    {
        ppSlideShowPointerArrow = 1,
        ppSlideShowPointerPen = 2,
        ppSlideShowPointerEraser = 5,
    }
}
