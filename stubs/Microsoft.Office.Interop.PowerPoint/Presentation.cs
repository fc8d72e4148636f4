// Stand-in for Microsoft.Office.Interop.PowerPoint.Presentation of the PowerPoint interop assembly:
// the presentation being shown.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Presentation
    {
        Slides Slides { get; }

        PageSetup PageSetup { get; }

        SlideShowWindow SlideShowWindow { get; }
    }
}
