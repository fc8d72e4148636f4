// Stand-in for SMARTInkWindowTracker.IProcessInfo of the maker's window tracker library: the process
// behind a tracked window.
namespace SMARTInkWindowTracker
{
    public interface IProcessInfo
    {
        string ProcessName { get; }
        string WindowName { get; }
    }
}
