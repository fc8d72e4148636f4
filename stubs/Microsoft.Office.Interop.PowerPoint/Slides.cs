// Stand-in for Microsoft.Office.Interop.PowerPoint.Slides of the PowerPoint interop assembly:
// the presentation's slides, enumerable.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Slides : System.Collections.IEnumerable
    {
        int Count { get; }
    }
}
