// Stand-in for Microsoft.Office.Interop.PowerPoint.Slide of the PowerPoint interop assembly:
// one slide.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Slide
    {
        int SlideIndex { get; }

        string Name { get; }

        Shapes Shapes { get; }
    }
}
