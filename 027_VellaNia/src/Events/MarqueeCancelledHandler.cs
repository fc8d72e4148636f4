namespace VellaNia.Events
{
    /// <summary>
    /// Raised when a marquee selection is cancelled.
    /// </summary>
    internal delegate void MarqueeCancelledHandler(object sender, System.EventArgs e);
}
