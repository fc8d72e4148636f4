// Stand-in for Microsoft.Office.Interop.PowerPoint.TextFrame of the PowerPoint interop assembly:
// a shape's text frame.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface TextFrame
    {
        MsoTriState HasText { get; }

        TextRange TextRange { get; }
    }
}
