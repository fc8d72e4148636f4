// Stand-in for Microsoft.Office.Interop.PowerPoint.TextRange of the PowerPoint interop assembly:
// the text of a text frame.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface TextRange
    {
        string Text { get; }
    }
}
