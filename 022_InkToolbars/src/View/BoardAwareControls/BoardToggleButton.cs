/*
 * A ToggleButton that takes raw contact calls through IContactHandler and decides from them
 * whether a release is a click, which toggles the button, or a touch and hold. It keeps
 * per-contact ContactStateInfo and DragState entries and uses the same logic as BoardGrid for
 * scrolling the parent ScrollViewer and for inertia, so a drag across the button can scroll its
 * container instead of toggling it. OnContactDown must run first for a contact id, because the
 * scroll helpers index _contacts directly and throw for an unknown id when a ScrollViewer ancestor
 * exists. Touch and hold uses BoardGrid's 400 ms threshold, and click distance uses fixed pixel
 * limits instead of a display scale.
 */
using InkToolbars.Model;
using InkToolbars.View.BoardAwareControls;
using DraveZo;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardToggleButton : System.Windows.Controls.Primitives.ToggleButton, IContactHandler
    {
        public event TouchAndHoldEventHandler TouchAndHold;
        public event ContactEventHandler ContactDown;
        public event ContactEventHandler ContactMove;
        public event ContactEventHandler ContactUp;
        /// <summary>
        /// Raised with the contact id just before a release toggles the button.
        /// </summary>
        public event PointerIDEventHandler PointerIDReceived;
        /// <summary>
        /// Entries are created on the first down for an id and never removed here.
        /// </summary>
        protected Dictionary<int, ContactStateInfo> _contacts = new Dictionary<int, ContactStateInfo>();
        private Dictionary<int, DragState> _scrollAccelerators = new Dictionary<int, DragState>();
        private const double ScrollStopThreshhold = 0.05;
        private double stopThreshhold = ScrollStopThreshhold;
        private const double ScrollSlowFactor = .80;
        private double slowFactor = ScrollSlowFactor;

        public BoardToggleButton()
            : base()
        {
            // The inertia timer is created stopped; it runs only between ApplyInertiaToScroll and
            // ResetInertia.
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromMilliseconds(10);
        }

        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Only a found viewer is cached, so a missing ancestor is searched for again on each call.
        /// </summary>
        private ScrollViewer GetScrollViewer()
        {
            if (_scrollViewer == null)
            {
                _scrollViewer = XAMLHelpers.FindParent<ScrollViewer>(this);
            }
            return _scrollViewer;
        }
        
        /// <summary>
        /// Never returns null, because a new DragState is stored the first time an id is requested.
        /// </summary>
        private DragState GetDragState(int contactId)
        {
            if (!_scrollAccelerators.ContainsKey(contactId))
                _scrollAccelerators[contactId] = new DragState();
            return _scrollAccelerators[contactId];
        }

        #region Inertial Scrolling
        private DispatcherTimer timer;
        private Vector remainingVelocity;
        private double inertiaScrollOffsetX;
        private double inertiaScrollOffsetY;

        private void ApplyInertiaToScroll(double currentOffsetX, double currentOffsetY, Vector swipeSpeed)
        {
            this.inertiaScrollOffsetX = currentOffsetX;
            this.inertiaScrollOffsetY = currentOffsetY;
            remainingVelocity = swipeSpeed;
            this.timer.Start();
        }

        /// <summary>
        /// Called at every contact down, so a new touch halts any running glide.
        /// </summary>
        protected void ResetInertia()
        {
            this.remainingVelocity = new Vector();
            this.inertiaScrollOffsetX = 0;
            this.inertiaScrollOffsetY = 0;
            this.timer.Stop();
        }

        /// <summary>
        /// Same decay as BoardGrid: velocity is scaled by 0.8 each 10 ms tick until it is shorter
        /// than 0.05, and decay continues even without a ScrollViewer.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.remainingVelocity.Length < stopThreshhold)
            {
                this.ResetInertia();
                return;
            }

            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                if (EnableVerticalScroll)
                {
                    this.inertiaScrollOffsetY -= remainingVelocity.Y;
                    ctl.ScrollToVerticalOffset(this.inertiaScrollOffsetY);
                   
                }
                if (EnableHorizontalScroll)
                {
                    this.inertiaScrollOffsetX -= remainingVelocity.X;
                    ctl.ScrollToHorizontalOffset(this.inertiaScrollOffsetX);
                }
            }

            this.remainingVelocity *= this.slowFactor;
        }

        #endregion


        #region Scrolling

        /// <summary>
        /// Requires an existing entry for contactId; the velocity tracker gets a fixed scale of
        /// 13.45 rather than a configurable one.
        /// </summary>
        protected void ContactDownScroll(int contactId, Point pt)
        {
            ResetInertia();
            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                ContactStateInfo info = _contacts[contactId];
                info.currentAction = ContactAction.undefined;
                if (EnableVerticalScroll)
                {
                    info.v_scrollOffsetStart = ctl.VerticalOffset;
                    info.v_lastScrollOffsetSet = ctl.VerticalOffset;
                }
                if (EnableHorizontalScroll)
                {
                    info.h_scrollOffsetStart = ctl.HorizontalOffset;
                    info.h_lastScrollOffsetSet = ctl.HorizontalOffset;
                }
                info.ptStartScroll = this.TranslatePoint(pt, ctl);
                DragState dragInfo = GetDragState(contactId);
                if (dragInfo != null)
                    dragInfo.StartDrag(this.PointToScreen(pt), 13.45);
                _enableWindowDragOriginalValue = EnableWindowDrag;
                EnableWindowDrag = false;
            }
        }

        /// <summary>
        /// Uses the same rule as BoardGrid to commit to an action (summed movement over 5 units),
        /// but each scroll step that is actually applied also clears possibleClick, so a drag that
        /// scrolls the container cannot toggle the button.
        /// </summary>
        protected void ContactMoveScroll(int contactId, Point pt)
        {
            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                Point ptCtlCurrent = this.TranslatePoint(pt, ctl);
                ContactStateInfo info = _contacts[contactId];
                double deltaX = ptCtlCurrent.X - info.ptStartScroll.X;
                double deltaY = ptCtlCurrent.Y - info.ptStartScroll.Y;
                if (info.currentAction == ContactAction.undefined)
                {
                    if (Math.Abs(deltaX) + Math.Abs(deltaY) > 5)
                    {
                        // The EnableWindowDrag value saved at contact down decides between turning
                        // window drag back on and scrolling.
                        if (_enableWindowDragOriginalValue)
                        {
                            EnableWindowDrag = true;
                            info.currentAction = ContactAction.dragging;
                        }
                        else
                        {
                            EnableWindowDrag = false;
                            info.currentAction = ContactAction.scrolling;
                        }
                    }
                }
                else if (info.currentAction == ContactAction.scrolling)
                {
                    if (EnableVerticalScroll)
                    {
                        // Offsets follow the finger inversely and are written only when they
                        // change by more than 3 units from the last written value.
                        double newV_Offset = info.v_scrollOffsetStart - deltaY;
                        if (Math.Abs(newV_Offset - info.v_lastScrollOffsetSet) > 3)
                        {
                            ctl.ScrollToVerticalOffset(newV_Offset);
                            info.v_lastScrollOffsetSet = newV_Offset;
                            info.possibleClick = false;
                        }
                    }
                    if (EnableHorizontalScroll)
                    {
                        double newH_Offset = info.h_scrollOffsetStart - deltaX;
                        if (Math.Abs(newH_Offset - info.h_lastScrollOffsetSet) > 3)
                        {
                            ctl.ScrollToHorizontalOffset(newH_Offset);
                            info.h_lastScrollOffsetSet = newH_Offset;
                            info.possibleClick = false;
                        }
                    }

                    // Feeds the velocity tracker so EndDrag can tell whether the contact ended in
                    // a swipe.
                    DragState dragInfo = GetDragState(contactId);
                    if (dragInfo != null)
                    {
                        Point pt2;
                        dragInfo.ContinueDrag(this.PointToScreen(pt), out pt2);
                    }
                }
            }
        }

        /// <summary>
        /// If the contact was scrolling, snaps the offsets to the final finger position and starts
        /// inertia when the tracker reports a swipe.
        /// </summary>
        protected void ContactUpScroll(int contactId, Point pt)
        {
            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                Point ptCtlCurrent = this.TranslatePoint(pt, ctl);
                ContactStateInfo info = _contacts[contactId];
                // Restored only while the action is still undefined; after a commit, the move step
                // has already set EnableWindowDrag to true for dragging or false for scrolling,
                // which in each case equals the saved value.
                if (info.currentAction == ContactAction.undefined)
                    EnableWindowDrag = _enableWindowDragOriginalValue;
                if (info.currentAction == ContactAction.scrolling)
                {
                    // A disabled axis passes 0 as its glide start, and the inertia tick never
                    // scrolls that axis.
                    double resultV_Offset = 0;
                    double resultH_Offset = 0;
                    if (EnableVerticalScroll)
                    {
                        double deltaY = ptCtlCurrent.Y - info.ptStartScroll.Y;
                        resultV_Offset = info.v_scrollOffsetStart - deltaY;
                        ctl.ScrollToVerticalOffset(resultV_Offset);
                    }
                    if (EnableHorizontalScroll)
                    {
                        double deltaX = ptCtlCurrent.X - info.ptStartScroll.X;
                        resultH_Offset = info.h_scrollOffsetStart - deltaX;
                        ctl.ScrollToHorizontalOffset(resultH_Offset);
                    }

                    DragState dragInfo = GetDragState(contactId);
                    if (dragInfo != null)
                    {
                        dragInfo.EndDrag();
                        if (dragInfo.DidSwipe)
                        {
                            ApplyInertiaToScroll(resultH_Offset, resultV_Offset, dragInfo.SwipeVector );
                        }
                    }
                }
            }
        }

        #endregion


        #region Window Drag
        /// <summary>
        /// Forced to false at contact down and brought back to its earlier value by the time the
        /// contact is released.
        /// </summary>
        public bool EnableWindowDrag
        {
            get;
            set;
        }

        /// <summary>
        /// Returns EnableWindowDrag until a value is set explicitly; after that the stored value
        /// always wins.
        /// </summary>
        public bool EnableMouseDrag
        {
            get
            {
                if (!_enableMouseDrag.HasValue)
                    return EnableWindowDrag;
                else
                    return _enableMouseDrag.Value;
            }
            set { _enableMouseDrag = value; }
        }
        private bool? _enableMouseDrag;

        /// <summary>
        /// Always false; the property has no setter.
        /// </summary>
        public bool ActivateWindowOnDrag { get { return false; } }
        #endregion

        #region Scrolling
        /// <summary>
        /// flag controlling scrolling the scrollviewer containing this control
        /// </summary>
        public bool EnableHorizontalScroll { get; set; }

        /// <summary>
        /// Flag controlling scrolling in a scrollviewer containing this control
        /// </summary>
        public bool EnableVerticalScroll { get; set; }

        private bool _enableWindowDragOriginalValue;
        #endregion

        /// <summary>
        /// A right click is reported as an immediate touch and hold, with no timing check and no
        /// contact state.
        /// </summary>
        public void OnRightClick(int contactId, Point pt)
        {
            if (TouchAndHold != null)
                TouchAndHold(this, new TouchAndHoldEventArgs(contactId, pt));
        }

        /// <summary>
        /// The contact entry is created or reused and then initialized before ContactDownScroll,
        /// which requires it to exist.
        /// </summary>
        public virtual void OnContactDown(int contactId, Point pt, Size size)
        {
            ContactStateInfo info = null;
            if(!_contacts.TryGetValue(contactId, out info))
            {
              info = new ContactStateInfo(); 
              _contacts[contactId] = info;
            }
            info.Initialize(pt, this.PointToScreen(pt));
            this.IsTouched = true;
            this.ContactDownScroll(contactId, pt);
            if (ContactDown != null)
                ContactDown(contactId, pt, size);
        }

        public virtual void OnContactMove(int contactId, Point pt, Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    // Moving more than 12 screen pixels from the start rules out a click; IsLoaded
                    // is checked first because PointToScreen needs the button to be connected to a
                    // presentation source.
                    if (this.IsLoaded && DraveZo.PointHelper.GetDistance(info.PtStartScreen, this.PointToScreen(pt)) > 12)
                    {
                        info.possibleClick = false;
                    }
                    // Fires at most once per contact, only on a move arriving more than 400 ms
                    // after down while a handler is attached; the flag it sets blocks the click at
                    // release.
                    if (info.possibleClick && !info.touchAndHoldTriggered)
                    {
                        if ((DateTime.Now - info.dateStart).TotalMilliseconds > BoardGrid.TouchAndHoldThresholdMs)
                        {
                            if (TouchAndHold != null)
                            {
                                TouchAndHoldEventArgs args = new TouchAndHoldEventArgs(contactId, pt);
                                info.touchAndHoldTriggered = true;
                                TouchAndHold(this, args);
                            }
                        }
                    }
                }
            }
            this.ContactMoveScroll(contactId, pt);
            if (ContactMove != null)
                ContactMove(contactId, pt, size);
        }

        /// <summary>
        /// A release clicks only if the contact is still marked down, ended within 7 units of its
        /// start in button coordinates, triggered no touch and hold, and caused no scroll step.
        /// </summary>
        public virtual void OnContactUp(int contactId, Point pt, Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    if (DraveZo.PointHelper.GetDistance(info.PtStart, pt) > 7)
                    {
                        info.possibleClick = false;
                    }
                    if (info.possibleClick && !info.touchAndHoldTriggered)
                    {
                        if (PointerIDReceived != null)
                        {
                            PointerIDReceived(contactId);
                        }
                        // On a ToggleButton, OnClick flips IsChecked and raises Click;
                        // PointerIDReceived fires first, so listeners learn which contact caused
                        // the toggle.
                        this.OnClick();
                    }
                }
            }
            ContactUpScroll(contactId, pt);
            if (ContactUp != null)
                ContactUp(contactId, pt, size);
            // Set false on every release, even if other contacts are still down.
            this.IsTouched = false;
        }

        /// <summary>
        /// Raises TouchAndHold on request; when a handler is attached and the contact is still
        /// down, it first marks the contact so that its release does not toggle the button.
        /// </summary>
        protected void RaiseTouchAndHold(int contactId, Point pt)
        {
            TouchAndHoldEventArgs args = new TouchAndHoldEventArgs(contactId, pt);
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    if (TouchAndHold != null)
                    {
                        // suppress clicking
                        info.touchAndHoldTriggered = true;
                    }
                }
            }
            
            if (TouchAndHold != null)
                TouchAndHold(this, args);
        }
        #region IsTouchedDependencyProperty

        public event DependencyPropertyChangedEventHandler IsTouchedChanged;

        /// <summary>
        /// Defaults to false; contact down sets it true and contact up sets it false.
        /// </summary>
        public bool IsTouched
        {
            get { return (bool)GetValue(IsTouchedProperty); }
            set
            { SetValue(IsTouchedProperty, value); }
        }
            

        public static readonly DependencyProperty IsTouchedProperty =
     DependencyProperty.Register("IsTouched", typeof(bool),
     typeof(BoardToggleButton), new UIPropertyMetadata(false, OnIsTouchedChanged));

        /// <summary>
        /// WPF calls this static callback only on real value changes, so IsTouchedChanged fires
        /// once per transition.
        /// </summary>
        private static void OnIsTouchedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BoardToggleButton).OnIsTouchedChanged(args);
        }


        protected virtual void OnIsTouchedChanged(DependencyPropertyChangedEventArgs args)
        {
            if (IsTouchedChanged != null)
            {
                IsTouchedChanged(this, args);
            }           
        }


        #endregion

        #region IsReactive

        /// <summary>
        /// Dependency property that defaults to true and has no change callback.
        /// </summary>
        public bool IsReactive
        {
            get { return (bool)GetValue(IsReactiveProperty); }
            set { SetValue(IsReactiveProperty, value); }
        }

        public static readonly DependencyProperty IsReactiveProperty =
            DependencyProperty.Register("IsReactive", typeof(bool), typeof(BoardToggleButton),
            new UIPropertyMetadata(true ));


        #endregion
    }
}
