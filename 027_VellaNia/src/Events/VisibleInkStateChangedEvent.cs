using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when the visible state of the ink changes.
    /// </summary>
    public delegate void VisibleInkStateChangeHandler(object sender, VisibleInkStateChangedEventArgs e);
}
