// Stand-in for SMARTInkWindowTracker.IWindowTracker of the maker's window tracker library: the tracker
// an overlay is handed for its window; no member of it is called.
namespace SMARTInkWindowTracker
{
    public interface IWindowTracker
    {
    }
}
