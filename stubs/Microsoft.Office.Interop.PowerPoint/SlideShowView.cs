// Stand-in for Microsoft.Office.Interop.PowerPoint.SlideShowView of the PowerPoint interop assembly:
// the show's view (state, current slide, pointer).
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface SlideShowView
    {
        PpSlideShowState State { get; }

        Slide Slide { get; }

        PpSlideShowPointerType PointerType { get; set; }

        ColorFormat PointerColor { get; }

        int GetClickIndex();
    }
}
