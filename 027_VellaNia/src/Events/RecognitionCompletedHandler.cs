using System.Runtime.Versioning;

namespace VellaNia.Events
{
    /// <summary>
    /// Raised when recognition finishes, with the result in the event data.
    /// </summary>
    public delegate void RecognitionCompletedHandler(object sender, RecognitionCompletedEventArgs e);
}
