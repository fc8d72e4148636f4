using DraveZo;
using DraleRix.Events;
using System;
using System.Linq;

namespace InkToolbars
{
    /// <summary>
    /// stores state about an interrupted reversion to ink from eraser state.  This will time out if a pen drift occurs with
    /// only a pen lift
    /// </summary>
    class PenDriftLiftEventState
    {
        /// <summary>
        /// A contact more than 1.5 seconds after the drift event makes this state expired.
        /// </summary>
        private const double PenDriftContactTimeoutSeconds = 1.5;

        PenTrayEventArgs _args;
        DateTime _contactEventTime;
        View.InkToolbar.ExtendedToolbarWindow _toolbar;
        int _contactCount;

        internal PenDriftLiftEventState(PenTrayEventArgs args, View.InkToolbar.ExtendedToolbarWindow toolbar)
        {
            _args = args;
            _toolbar = toolbar;
            _contactEventTime = DateTime.Now;
        }
        internal bool ShouldTriggerPenLift(bool overrideContactCountCheck, out bool isExpired)
        {
            isExpired = (DateTime.Now - _contactEventTime).TotalSeconds > PenDriftContactTimeoutSeconds;
            // Counts every call, including ones after expiry, so the second call within the window
            // returns true.
            _contactCount++;
            Logger.Log(LogLevel.Verbose, "PenDriftLiftEventState", "Contact with count {0}, pen lift state which is {1}", _contactCount, isExpired ? "expired" :"not expired");
            // the second contact in close succession will invalidate this event to handle, or it is forced to be invalidated
            return !isExpired && (_contactCount > 1 || overrideContactCountCheck);
        }

        internal bool IsExpired()
        {
            return (DateTime.Now - _contactEventTime).TotalSeconds > PenDriftContactTimeoutSeconds;
        }

        internal View.InkToolbar.ExtendedToolbarWindow Toolbar { get { return _toolbar; } }
    }
}
