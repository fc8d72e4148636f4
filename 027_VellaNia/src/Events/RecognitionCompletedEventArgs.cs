using System;

namespace VellaNia.Events
{
    /// <summary>
    /// EventArgs used to signify the completion of recognition processing.
    /// </summary>
    public class RecognitionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// False means recognition ran to completion.
        /// </summary>
        private bool _wasCancelled;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RecognitionCompletedEventArgs(bool wasCancelled)
        {
            // Public constructor, so code outside the assembly can also raise this event.
            _wasCancelled = wasCancelled;
        }

        /// <summary>
        /// Whether this recognition was cancelled.
        /// </summary>
        public bool WasCancelled
        {
            get { return _wasCancelled; }
        }
    }
}
