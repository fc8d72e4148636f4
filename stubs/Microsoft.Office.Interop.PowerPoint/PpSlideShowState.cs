// Stand-in for Microsoft.Office.Interop.PowerPoint.PpSlideShowState of the PowerPoint interop assembly:
// the values used.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideShowState
    {
        ppSlideShowRunning = 1,
        ppSlideShowDone = 5,
    }
}
