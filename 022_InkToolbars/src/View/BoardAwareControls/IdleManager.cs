using System;
using System.Collections.Generic;
using DraveZo;
using DraveZo.SBSDK;
using System.Windows.Controls;
using InkToolbars.View.InkToolbar.Components;
using System.Windows.Threading;
using System.Windows;
using InkToolbars.View.InkToolbar;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Per-element idle bookkeeping held by IdleManager.
    /// </summary>
    public class IdleState
    {
        public DateTime LastInteractionTime;
        public InteractionState InteractionState;
        public InteractionStateChangedHandler StateChangeHandler;
    }

    /// <summary>
    /// Polls registered toolbar windows and sets unpinned active or extended ones idle after no
    /// interaction for the timeout.
    /// </summary>
    public class IdleManager
    {
        public const double TimeToIdleMs = 6000.0;

        private DispatcherTimer _timer;
        TimeSpan _tsToIdle;

        public IdleManager(double timeToIdleMs = TimeToIdleMs)
        {
            double useTime = timeToIdleMs;
            // A stored integer setting overrides the argument; a value of another type is ignored.
            object TimeoutValue = Settings.GetSettingValue(null, "ToolbarTimeToIdleMs", null);
            if (TimeoutValue != null && TimeoutValue is int)
            {
                useTime = (int) TimeoutValue;
            }

            _timer = new DispatcherTimer();
            // Idle is checked every 200 ms, so a window goes idle up to 200 ms after the timeout
            // passes.
            _timer.Interval = TimeSpan.FromMilliseconds(200.0);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.IsEnabled = false;
            // Zero falls back to 6000 ms; negative values pass through and make every unpinned
            // window idle on the next tick.
            _tsToIdle = TimeSpan.FromMilliseconds(useTime != 0 ? useTime : TimeToIdleMs);
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            DateTime dtNow = DateTime.Now;
            lock (_states)
            {
                // Only ExtendedToolbarWindow entries are managed; other registered elements are
                // kept but never set idle.
                foreach (UIElement el in _states.Keys)
                {
                    ExtendedToolbarWindow extWin = el as ExtendedToolbarWindow;

                    if (extWin != null)
                    {
                        IdleState iState = _states[extWin];
                        try
                        {
                            // check for 'Pinned' first - if anything is pinned, there is no idle management.
                            if (!Pin.IsPinned(extWin)) 
                            {
                                // Hidden or already idle windows are skipped, so the handler fires
                                // once per idle transition, not every tick.
                                if (extWin.InteractionState == InteractionState.Extended || extWin.InteractionState == InteractionState.Active)
                                {
                                    // check to see whether we've gone longer than the idle timeout.
                                    if (dtNow - iState.LastInteractionTime > _tsToIdle)
                                    {
                                        // An exception from the handler or the window is swallowed
                                        // so one toolbar cannot stop the others being checked.
                                        iState.InteractionState = InteractionState.Idle;
                                        iState.StateChangeHandler(el, iState.InteractionState);
                                        extWin.SetCurrentToolForIdleState();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        Dictionary<UIElement, IdleState> _states = new Dictionary<UIElement, IdleState>();

        /// <summary>
        /// Register for idle state changes.  Only one callback per element is allowed, and elements must be UIElements since
        /// idle state only applies to UIElements
        /// </summary>
        /// <param name="el"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public bool RegisterForIdleStateChanges(UIElement el, InteractionStateChangedHandler callback)
        {
            // A second registration for the same element is refused and keeps the first callback.
            if (callback != null && el != null && !_states.ContainsKey(el))
            {
                IdleState iState = new IdleState();
                iState.LastInteractionTime = DateTime.Now;
                iState.InteractionState = InteractionState.Active;
                iState.StateChangeHandler = callback;

                lock (_states)
                {
                    _states[el] = iState;
                }

                // The timer runs only while something is registered.
                _timer.IsEnabled = (_states.Count > 0);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unregister the element for idle state change notifications.
        /// </summary>
        /// <param name="el"></param>
        /// <returns>True if successful, False if the element was was not registerered</returns>
        public bool Unregister(UIElement el)
        {
            if (_states.ContainsKey(el))
            {
                _states.Remove(el);
                _timer.IsEnabled = (_states.Count > 0);
                return true;
            }

            return false;
        }

        public bool PauseIdleManagementForHiddenElement(UIElement el)
        {
            if (_states.ContainsKey(el))
            {
                // Hidden is not Active or Extended, so the tick skips this element until it is
                // re-enabled.
                _states[el].InteractionState = InteractionState.Hidden;
                return true;
            }

            return false;
        }

        public bool EnableIdleManagementForHiddenElement(UIElement el)
        {
            if (_states.ContainsKey(el))
            {
                // Only resets the interaction time; the stored state stays Hidden, and the tick
                // reads the window's own state instead.
                Interaction(el);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Sets the time of the last interaction with this tool to Now, which will set the timeoutStarts on the pie chart to full, and no timer events will fire.
        /// </summary>
        /// <param name="el"></param>
        public void Interaction(UIElement el)
        {
            // Unknown or null elements are ignored.
            if (el != null && _states.ContainsKey(el))
                _states[el].LastInteractionTime = DateTime.Now;
        }

    }
}
