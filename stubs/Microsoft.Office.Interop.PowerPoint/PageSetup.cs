// Stand-in for Microsoft.Office.Interop.PowerPoint.PageSetup of the PowerPoint interop assembly:
// the slide size in points.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface PageSetup
    {
        float SlideWidth { get; }

        float SlideHeight { get; }
    }
}
