// Stand-in for Microsoft.Office.Interop.PowerPoint.Shapes of the PowerPoint interop assembly:
// a slide's shapes (title and placeholders).
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Shapes
    {
        MsoTriState HasTitle { get; }

        Shape Title { get; }

        Placeholders Placeholders { get; }
    }
}
