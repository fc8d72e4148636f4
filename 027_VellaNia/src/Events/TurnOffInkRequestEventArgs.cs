using System;
using DraveZo;

namespace VellaNia.Events
{
    /// <summary>
    /// Carries a single flag for the turn-off-ink request.
    /// </summary>
    public class TurnOffInkRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Its meaning comes from the code raising the event.
        /// </summary>
        private bool _isTrue;

        public bool IsTrue
        {
            get { return _isTrue; }
        }

        public TurnOffInkRequestEventArgs(bool isTrue)
        {
            _isTrue = isTrue;
        }
    }
}
