// Stand-in for SMARTInkWindowTracker.Events.ForegroundWindowEventArgs of the maker's window tracker
// library: a new foreground window on a display and how the tracker classes it.
using System;

namespace SMARTInkWindowTracker.Events
{
    public delegate void ForegroundWindowEventHandler(object sender, ForegroundWindowEventArgs e);

    public class ForegroundWindowEventArgs : EventArgs
    {
        public string DisplayId { get; set; }
        public IntPtr ForegroundWindow { get; set; }
        public WindowEvaluationClass EvaluationClass { get; set; }
        /// <summary>The window covers its whole display.</summary>
        public bool IsFullScreenToolWindow { get; set; }
        /// <summary>A slide show: a full-screen window of the presentation program.</summary>
        public bool IsPPTPresentationModeWindow { get; set; }
        /// <summary>The finger toolbar should drop its tool for selection while this window is in front.</summary>
        public bool ShouldResetFingerToSelection { get; set; }
    }
}
