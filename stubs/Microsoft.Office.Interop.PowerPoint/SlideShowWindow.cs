// Stand-in for Microsoft.Office.Interop.PowerPoint.SlideShowWindow of the PowerPoint interop assembly:
// the running slide show's window; the host implements it.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface SlideShowWindow
    {
        int HWND { get; }

        SlideShowView View { get; }

        Presentation Presentation { get; }

        MsoTriState IsFullScreen { get; }

        void Activate();
    }
}
