namespace VellaNia.Events
{
    /// <summary>
    /// Raised when recognition is cancelled.
    /// </summary>
    internal delegate void RecognitionCancelledHandler(object sender, System.EventArgs e);

}
