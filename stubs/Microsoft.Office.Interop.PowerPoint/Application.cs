// Stand-in for Microsoft.Office.Interop.PowerPoint.Application of the PowerPoint interop assembly: the
// running PowerPoint, with the members and slide-show events the PowerPoint plug-in uses. The host
// implements it.
namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);

    public delegate void EApplication_SlideShowEndEventHandler(Presentation Pres);

    public interface Application
    {
        string Version { get; }

        event EApplication_SlideShowBeginEventHandler SlideShowBegin;

        event EApplication_SlideShowEndEventHandler SlideShowEnd;
    }
}
