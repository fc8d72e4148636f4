// Stand-in for SMARTInkWindowTracker.IWindowTracker of the maker's window tracker library: the tracker
// an overlay is handed for its window.
using System;

namespace SMARTInkWindowTracker
{
    public interface IWindowTracker
    {
        /// <summary>The window the overlay is for.</summary>
        IntPtr WindowHandle { get; }
    }

    public class WindowTracker : IWindowTracker
    {
        public WindowTracker(IntPtr hWnd)
        {
            WindowHandle = hWnd;
        }

        public IntPtr WindowHandle { get; private set; }
    }
}
