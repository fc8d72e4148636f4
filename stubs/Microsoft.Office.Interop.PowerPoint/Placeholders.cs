// Stand-in for Microsoft.Office.Interop.PowerPoint.Placeholders of the PowerPoint interop assembly:
// a slide's placeholder shapes; like every
// Office collection it counts from 1.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Placeholders
    {
        Shape this[int index] { get; }
    }
}
