// Stand-in for SMARTInkWindowTracker.OverlayMode of the maker's window tracker library: whether an
// overlay is shown.
namespace SMARTInkWindowTracker
{
    public enum OverlayMode
    {
        Show,
        Hide
    }
}
