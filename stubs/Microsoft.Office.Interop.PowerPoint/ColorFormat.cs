// Stand-in for Microsoft.Office.Interop.PowerPoint.ColorFormat of the PowerPoint interop assembly:
// a colour as a Win32 RGB value.
namespace Microsoft.Office.Interop.PowerPoint
{
    public interface ColorFormat
    {
        int RGB { get; set; }
    }
}
