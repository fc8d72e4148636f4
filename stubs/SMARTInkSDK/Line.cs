// Stand-in for SMARTInkSDK.Line of the maker's overlay SDK library: an ink line that an SDK client puts
// into a document (the PowerPoint part names it for annotations injected into a slide); no member is
// called.
namespace SMARTInkSDK
{
    public class Line
    {
    }
}
