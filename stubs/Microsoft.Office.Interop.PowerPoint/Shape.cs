// Stand-in for Microsoft.Office.Interop.PowerPoint.Shape of the PowerPoint interop assembly:
// a shape with its text.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Shape
    {
        MsoTriState HasTextFrame { get; }

        TextFrame TextFrame { get; }
    }
}
