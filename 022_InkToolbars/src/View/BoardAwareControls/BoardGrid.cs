/*
 * A Grid that receives raw contact down, move and up calls through DraveZo.IContactHandler and
 * turns them into higher-level events: pass-through contact events, board drag start, move and
 * end, touch and hold, click and double click. Each contact id keeps a ContactStateInfo in
 * _contacts and a DragState in _scrollAccelerators. The down handler creates and initializes that
 * state, and the move and up handlers then read it. When a ScrollViewer ancestor exists and an
 * axis is enabled, finger movement scrolls it directly, and a swipe at release starts a 10 ms
 * inertia timer. Taps found by the gesture detector become clicks, either at once or, when double
 * taps are detected, after a 300 ms wait driven by a second 20 ms timer.
 */
using InkToolbars.Model;
using DraveZo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Points arriving through the handler methods are in this grid's coordinates; they are
    /// converted to ScrollViewer coordinates for scrolling and to screen coordinates for drag
    /// distance and velocity.
    /// </summary>
    public class BoardGrid : Grid, DraveZo.IContactHandler
    {
        /// <summary>
        /// The three contact events are raised for every contact call through the Send methods,
        /// whether or not the contact id is known.
        /// </summary>
        public event ContactEventHandler ContactDown;
        public event ContactEventHandler ContactMove;
        public event ContactEventHandler ContactUp;
        /// <summary>
        /// Click carries BoardGridClickEventArgs with the tap point and pointer id; DoubleClick
        /// always carries pointer id 0.
        /// </summary>
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event TouchAndHoldEventHandler TouchAndHold;
        /// <summary>
        /// Drag callbacks get this grid, a point in grid coordinates and the contact id;
        /// BoardDragStart receives the contact's start point, while move and end receive the
        /// current point.
        /// </summary>
        public delegate void DragEvent(UIElement obj, Point pt, int pointerId);
        public event DragEvent BoardDragStart;
        public event DragEvent BoardDragMove;
        public event DragEvent BoardDragEnd;
        /// <summary>
        /// Minimum age of a contact, in milliseconds, before a move event may raise TouchAndHold;
        /// BoardToggleButton reads the same value.
        /// </summary>
        internal const double TouchAndHoldThresholdMs = 400;
        /// <summary>
        /// Entries are never removed here; a later down with the same id reinitializes the existing
        /// entry.
        /// </summary>
        protected Dictionary<int, ContactStateInfo> _contacts = new Dictionary<int, ContactStateInfo>();
        /// <summary>
        /// Per-contact velocity trackers that decide at release whether a scroll was a swipe;
        /// created lazily by GetDragState.
        /// </summary>
        protected Dictionary<int, DragState> _scrollAccelerators = new Dictionary<int, DragState>();
        /// <summary>
        /// Inertia stops once the remaining velocity vector is shorter than this, in offset units
        /// per 10 ms tick.
        /// </summary>
        private const double ScrollStopThreshhold = 0.05;
        private double stopThreshhold = ScrollStopThreshhold;
        /// <summary>
        /// Each inertia tick multiplies the velocity by this factor, so a whole glide covers at
        /// most about 1/(1-0.8) = 5 times the starting per-tick velocity.
        /// </summary>
        private const double ScrollSlowFactor = .80;
        private double slowFactor = ScrollSlowFactor;
        /// <summary>
        /// Display scale used for click and drag distance thresholds, which are 0.7 of it, about
        /// 9.4 px with this default; only SetDisplayScaleFactor changes it.
        /// </summary>
        private double _pxPerCM = 13.45;

        public BoardGrid()
            : base()
        {
            // The inertia timer is created stopped; ApplyInertiaToScroll starts it and
            // ResetInertia stops it.
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromMilliseconds(10);

            // The tap timer stays off until TapDetected leaves a pending tap, and is switched off
            // again once the pending list is empty.
            _gestureDetectTimer = new DispatcherTimer();
            _gestureDetectTimer.Interval = TimeSpan.FromMilliseconds(20);//process coordinates at 20 millisecond intervals
            _gestureDetectTimer.Tick += new EventHandler(_gestureDetectTimer_Tick);
        }
        
        /// <summary>
        /// Cached ancestor ScrollViewer, filled on the first lookup that finds one.
        /// </summary>
        protected ScrollViewer _scrollViewer;
        /// <summary>
        /// When false, taps become clicks immediately; when true, single clicks wait about 300 ms
        /// so a second tap can turn the pair into a double click.
        /// </summary>
        protected bool _detectingDoubleTaps = false;
        public bool DetectDoubleTaps
                {
                    get { return _detectingDoubleTaps; }
                    set { _detectingDoubleTaps = value; }
                }

        /// <summary>
        /// Returns null for an id that has never gone down on this grid.
        /// </summary>
        public ContactStateInfo GetContactStateInfo(int contactId)
        {
            ContactStateInfo info = null;
            if (_contacts.TryGetValue(contactId, out info))
            {
                return _contacts[contactId ];
            }
            return null;
        }

        /// <summary>
        /// Parse up the visual tree looking for a ScrollViewer. 
        /// </summary>
        /// <returns>Null if no scrollViewer node is found.</returns>
        protected ScrollViewer GetScrollViewer()
        {
            // Only a found viewer is cached, so while no ancestor exists the tree search repeats
            // on every call.
            if (_scrollViewer == null)
            {
                _scrollViewer = DraveZo.XAMLHelpers.FindParent<ScrollViewer>(this);
            }
            return _scrollViewer;
        }

        /// <summary>
        /// Never returns null: the first request for an id creates and stores a new DragState, so
        /// the null checks on its result always pass.
        /// </summary>
        private DraveZo.DragState GetDragState(int contactId)
        {
            if (!_scrollAccelerators.ContainsKey(contactId))
                _scrollAccelerators[contactId] = new DraveZo.DragState();
            return _scrollAccelerators[contactId];
        }



        #region Inertial Scrolling
        private DispatcherTimer timer;
        private Vector remainingVelocity;
        private double inertiaScrollOffsetX;
        private double inertiaScrollOffsetY;

        /// <summary>
        /// Starts the glide from the offsets reached at release; each tick then shifts these
        /// offsets by the remaining velocity.
        /// </summary>
        private void ApplyInertiaToScroll(double currentOffsetX, double currentOffsetY, Vector swipeSpeed)
        {
            this.inertiaScrollOffsetX = currentOffsetX;
            this.inertiaScrollOffsetY = currentOffsetY;
            remainingVelocity = swipeSpeed;
            this.timer.Start();
        }

        /// <summary>
        /// Called at the start of every contact down, so a new touch halts any running glide before
        /// scrolling starts again.
        /// </summary>
        protected void ResetInertia()
        {
            this.remainingVelocity = new Vector();
            this.inertiaScrollOffsetX = 0;
            this.inertiaScrollOffsetY = 0;
            this.timer.Stop();
        }

        /// <summary>
        /// Example: a swipe vector of length 10 shrinks to 8, 6.4 and so on, drops below 0.05 after
        /// 24 ticks (about 240 ms), and glides about 50 units in total.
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
                    // The glide uses the same sign rule as direct scrolling, where the new offset
                    // is the previous offset minus the movement.
                    this.inertiaScrollOffsetY -= remainingVelocity.Y;
                    ctl.ScrollToVerticalOffset(this.inertiaScrollOffsetY);

                }
                if (EnableHorizontalScroll)
                {
                    this.inertiaScrollOffsetX -= remainingVelocity.X;
                    ctl.ScrollToHorizontalOffset(this.inertiaScrollOffsetX);
                }
            }

            // Decay is applied even without a ScrollViewer, so the timer still reaches the stop
            // threshold and shuts itself off.
            this.remainingVelocity = new Vector(remainingVelocity.X * slowFactor, remainingVelocity.Y * slowFactor);
        }

        #endregion

        #region Scrolling

        /// <summary>
        /// Prepares a possible scroll: stops inertia, records the viewer's current offsets and the
        /// start point in viewer coordinates, starts velocity tracking in screen coordinates, and
        /// turns EnableWindowDrag off while remembering its previous value.
        /// </summary>
        protected virtual void ContactDownScroll(int contactId, Point pt)
        {
            ResetInertia();
            System.Windows.Controls.ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                ContactStateInfo info = _contacts.ContainsKey(contactId) ? _contacts[contactId] : null;
                if (info != null)
                {
                    // The action stays undefined until movement commits the contact to scrolling
                    // or dragging.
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
                    DraveZo.DragState dragInfo = GetDragState(contactId);
                    if (dragInfo != null)
                        dragInfo.StartDrag(this.PointToScreen(pt), _pxPerCM);
                    // One saved value is kept for the whole grid rather than per contact, so
                    // overlapping contacts share and overwrite it.
                    _enableWindowDragOriginalValue = EnableWindowDrag;
                    EnableWindowDrag = false;
                }
            }
        }

        /// <summary>
        /// Nothing happens until the summed movement |dx|+|dy| in viewer coordinates exceeds 5; for
        /// example dx=3, dy=3 gives 6 and commits the action.
        /// </summary>
        protected virtual void ContactMoveScroll(int contactId, Point pt)
        {
            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                Point ptCtlCurrent = this.TranslatePoint(pt, ctl);
                ContactStateInfo info = _contacts.ContainsKey(contactId) ? _contacts[contactId] : null;
                if (info != null && info.ContactDown)
                {
                    double deltaX = ptCtlCurrent.X - info.ptStartScroll.X;
                    double deltaY = ptCtlCurrent.Y - info.ptStartScroll.Y;
                    if (info.currentAction == ContactAction.undefined)
                    {
                        if (Math.Abs(deltaX) + Math.Abs(deltaY) > 5)
                        {
                            // The EnableWindowDrag value saved at contact down picks the action:
                            // true turns window dragging back on, false keeps it off and scrolls
                            // the viewer instead.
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
                            // New offset is the start offset minus the finger movement, so moving
                            // the finger down by 20 scrolls up by 20; it is written only when it
                            // differs from the last written offset by more than 3.
                            double newV_Offset = info.v_scrollOffsetStart - deltaY;
                            if (Math.Abs(newV_Offset - info.v_lastScrollOffsetSet) > 3)
                            {
                                ctl.ScrollToVerticalOffset(newV_Offset);
                                info.v_lastScrollOffsetSet = newV_Offset;
                            }
                        }
                        if (EnableHorizontalScroll)
                        {
                            double newH_Offset = info.h_scrollOffsetStart - deltaX;
                            if (Math.Abs(newH_Offset - info.h_lastScrollOffsetSet) > 3)
                            {
                                ctl.ScrollToHorizontalOffset(newH_Offset);
                                info.h_lastScrollOffsetSet = newH_Offset;
                            }
                        }

                        // Feeds the current screen point to the velocity tracker, which EndDrag
                        // later uses to judge a swipe.
                        DraveZo.DragState dragInfo = GetDragState(contactId);
                        if (dragInfo != null)
                        {
                            Point pt2;
                            dragInfo.ContinueDrag(this.PointToScreen(pt), out pt2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores EnableWindowDrag for any known contact; if the contact was scrolling, it snaps
        /// the offsets to the final finger position and starts inertia when the tracker reports a
        /// swipe.
        /// </summary>
        protected virtual void ContactUpScroll(int contactId, Point pt)
        {
            ScrollViewer ctl = GetScrollViewer();
            if (ctl != null)
            {
                Point ptCtlCurrent = this.TranslatePoint(pt, ctl);
                ContactStateInfo info = _contacts.ContainsKey(contactId) ? _contacts[contactId] : null;
                if (info != null)
                    EnableWindowDrag = _enableWindowDragOriginalValue;
                if (info != null && info.currentAction == ContactAction.scrolling)
                {
                    // A disabled axis passes 0 as its glide start; the timer never scrolls that
                    // axis because it checks the same flags.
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

                    DraveZo.DragState dragInfo = GetDragState(contactId);
                    if (dragInfo != null)
                    {
                        dragInfo.EndDrag();
                        if (dragInfo.DidSwipe)
                        {
                            ApplyInertiaToScroll(resultH_Offset, resultV_Offset, dragInfo.SwipeVector);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zero or negative values are ignored and the previous scale is kept.
        /// </summary>
        protected virtual void SetDisplayScaleFactor(double pxPerCM)
        {
            if (pxPerCM > 0)
                this._pxPerCM = pxPerCM;
        }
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
        /// Order matters: the contact entry must exist and be initialized before ContactDownScroll
        /// reads it, and gesture tracking starts last from this point. An existing entry for the id
        /// is reused and reinitialized.
        /// </summary>
        public virtual void OnContactDown(int contactId, Point pt, Size size)
        {
            ContactStateInfo info = null;

            if (_contacts.TryGetValue(contactId, out info) == false)
            {
                info = new ContactStateInfo();
                _contacts[contactId] = info;
            }

            info.Initialize(pt, this.PointToScreen(pt));
            this.IsTouched = true;
            this.ContactDownScroll(contactId, pt);

            SendContactDown(contactId, pt, size);

            // Call this to kick start the gesture detector.
            this.BeginGestureDetect(pt);
        }
        /// <summary>
        /// Drag and hold logic runs only for a known contact that is still down, but scrolling, the
        /// ContactMove event and gesture tracking run for every move, and points from all contacts
        /// go into the one shared gesture record.
        /// </summary>
        public virtual void OnContactMove(int contactId, Point pt, Size size)
        {
            ContactStateInfo info = null;
            if (_contacts.ContainsKey(contactId))
            {
                info = _contacts[contactId];
                if (info.ContactDown)
                {   
                    info.ptLast = pt;
                    // BoardDragMove fires only after an earlier move has started the drag, so the
                    // move that crosses the threshold raises start but not move.
                    if (info.dragTriggered && this.BoardDragMove != null)
                        BoardDragMove(this, pt, contactId);
                        try
                        {
                            // Distance is measured in screen pixels from the start; beyond 0.7 of
                            // the scale (about 9.4 px by default) the touch can no longer be a
                            // click, and BoardDragStart fires once. PointToScreen throws when the
                            // grid has no presentation source, and the catch turns that into a
                            // debug message.
                            if (this.IsLoaded && DraveZo.PointHelper.GetDistance(info.PtStartScreen, this.PointToScreen(pt)) > .7*_pxPerCM)
                            {
                                info.possibleClick = false;
                                if (!info.dragTriggered)
                                {
                                    info.dragTriggered = true; 
                                    if (this.BoardDragStart != null)
                                        BoardDragStart(this, info.PtStart, contactId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("BoardGrid.OnContactMove " + ex.Message);
                        }
                        // Hold is checked only when a move event arrives, so it needs a move more
                        // than 400 ms after down while still within click distance and with a
                        // handler attached; the flag limits it to once per contact.
                        if (info.possibleClick && !info.touchAndHoldTriggered)
                        {
                            if (TouchAndHold != null)
                            {   
                                if ((DateTime.Now - info.dateStart).TotalMilliseconds > TouchAndHoldThresholdMs)
                                {
                                    TouchAndHoldEventArgs args = new TouchAndHoldEventArgs(contactId, pt);
                                    info.touchAndHoldTriggered = true;
                                    TouchAndHold(this, args);
                                    if (this.DisableClickAfterTouchAndHold)
                                        info.possibleClick = false;
                                }
                            }
                        }
                }
            }

            this.ContactMoveScroll(contactId, pt);

            SendContactMove(contactId, pt, size);

            // Update the gesture detect routines.
            this.GestureContinue(pt);
        }
       
        /// <summary>
        /// Raises TouchAndHold without changing any contact state, unlike the move path, which also
        /// sets touchAndHoldTriggered.
        /// </summary>
        protected void TriggerTouchAndHold(TouchAndHoldEventArgs args)
        {
            TouchAndHold(this, args);
        }
        /// <summary>
        /// Marks the contact up, ends any board drag, and decides whether the release can still be
        /// a click; only then is the gesture detector asked for a tap. IsTouched becomes false even
        /// if other contacts are still down.
        /// </summary>
        public virtual void OnContactUp(int contactId, Point pt, Size size)
        {
            bool possibleClick = false;
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId ];
                if (info.ContactDown)
                {
                    info.ptLast = pt;
                    info.ContactDown = false;
                    // Unlike the move check, this distance test uses grid coordinates, with the
                    // same 0.7 scale threshold.
                    if (DraveZo.PointHelper.GetDistance(info.PtStart, pt) > .7*_pxPerCM)
                    {
                        info.possibleClick = false;
                    }
                    if (info.dragTriggered)
                    {
                        info.dragTriggered = false;
                        if (this.BoardDragEnd != null)
                            BoardDragEnd(this, pt, contactId);
                    }
                        // Captured before ContactUpScroll and the events run, so later handlers
                        // cannot change the click decision.
                        possibleClick = info.possibleClick;
                }
            }
            ContactUpScroll(contactId, pt);
            SendContactUp(contactId, pt, size);
            // Gestures are examined only for releases that stayed within click distance, and
            // gesture types other than Tap are ignored.
            if (possibleClick)
            {
                GestureInfo gesture = GestureEnd(pt);
                if (gesture != null)
                {
                    gesture.PointerId = contactId;
                    if (gesture.GestureType == DraveZo.GestureType.Tap)
                    {
                        TapDetected(gesture);
                    }
                }
            }
            this.IsTouched = false;
        }

        /// <summary>
        /// Pointer id defaults to 0 when the caller has none.
        /// </summary>
        protected virtual void RaiseClickEvent(Point pt, int pointerId = 0)
        {
            if (this.Click != null)
            {
                BoardGridClickEventArgs args = new BoardGridClickEventArgs(pt, pointerId);
                this.Click(this, args);
            }
        }

        /// <summary>
        /// With no DoubleClick handler a double tap is reported as one Click with pointer id 0; the
        /// first tap was already taken from the pending list, so only one click results.
        /// </summary>
        protected virtual void RaiseDoubleClickEvent(Point p)
        {
            if (DoubleClick != null)
            {
                BoardGridClickEventArgs args = new BoardGridClickEventArgs(p, 0);
                DoubleClick(this, args);
            }
            else if (Click != null)
            {
                RaiseClickEvent(p, 0);
            }
        }
        /// <summary>
        /// Virtual, so a subclass can replace how raw contact down events are forwarded; the move
        /// and up variants below work the same way.
        /// </summary>
        protected virtual void SendContactDown(int contactId, Point pt, Size size)
        {
            if (this.ContactDown != null)
                ContactDown(contactId, pt, size);
        }
        protected virtual void SendContactMove(int contactId, Point pt, Size size)
        {
            if (this.ContactMove != null)
                ContactMove(contactId, pt, size);
        }
        protected virtual void SendContactUp(int contactId, Point pt, Size size)
        {
            if (this.ContactUp != null)
                ContactUp(contactId, pt, size);
        }

        #region Window Drag
        /// <summary>
        /// Forced to false at each contact down and written back on release by the scrolling
        /// methods.
        /// </summary>
        public virtual bool EnableWindowDrag
        {
            get;
            set;
        }

        /// <summary>
        /// Follows EnableWindowDrag until set explicitly; after that the stored value is returned,
        /// and because the setter takes a bool it cannot go back to following.
        /// </summary>
        public virtual bool EnableMouseDrag
        {
            get
            {
                if (!_enableMouseDrag.HasValue)
                    return EnableWindowDrag;
                else
                    return (bool)_enableMouseDrag;
            }
            set { _enableMouseDrag = value; }
        }
        private bool? _enableMouseDrag;

        protected bool _activateWindowOnDrag;
        public virtual bool ActivateWindowOnDrag 
        { 
            get { return _activateWindowOnDrag; }
            set { _activateWindowOnDrag = value; }
        }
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

        /// <summary>
        /// true if the click must not be sent after touch and hold event triggered
        /// </summary>
        public bool DisableClickAfterTouchAndHold { get; set; }

        /// <summary>
        /// EnableWindowDrag as it was at the most recent contact down; it decides dragging versus
        /// scrolling and is written back on release.
        /// </summary>
        private bool _enableWindowDragOriginalValue;
        #endregion

        #region IsTouchedDependencyProperty

        public event DependencyPropertyChangedEventHandler IsTouchedChanged;

        public bool IsTouched
        {
            get { return (bool)GetValue(IsTouchedProperty); }
            set
            { SetValue(IsTouchedProperty, value); }
        }

        /// <summary>
        /// Defaults to false; each contact down sets it true and each contact up sets it false.
        /// </summary>
        public static readonly DependencyProperty IsTouchedProperty =
     DependencyProperty.Register("IsTouched", typeof(bool),
     typeof(BoardGrid), new UIPropertyMetadata(false, OnIsTouchedChanged));

        /// <summary>
        /// WPF calls this static callback only when the value actually changes, so repeated downs
        /// raise no extra IsTouchedChanged events.
        /// </summary>
        private static void OnIsTouchedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BoardGrid).OnIsTouchedChanged(args);
        }


        protected virtual void OnIsTouchedChanged(DependencyPropertyChangedEventArgs args)
        {
            if (IsTouchedChanged != null)
            {
                IsTouchedChanged(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Taps waiting to see whether a second tap follows; access is guarded by locking the list
        /// itself.
        /// </summary>
        private List<GestureInfo> _pendingTapGestures = new List<GestureInfo>();
        private DispatcherTimer _gestureDetectTimer;
        /// <summary>
        /// One gesture record shared by all contacts; each contact down replaces it.
        /// </summary>
        private GestureData _gestureData;

        #region Gesture detect methods
        internal void BeginGestureDetect(Point pt)
        {
            _gestureData = new GestureData(pt);
        }

        internal void GestureContinue(Point pt)
        {
            if (_gestureData != null)
                _gestureData.AddPoint(pt);
        }

        /// <summary>
        /// Returns null if no gesture has been started since the grid was created.
        /// </summary>
        internal GestureInfo GestureEnd(Point pt)
        {
            GestureInfo info = null;

            if (_gestureData != null)
            {
                info = _gestureData.EndPoint(pt);
            }

            return info;
        }

        /// <summary>
        /// Without double-tap detection a tap becomes a click at its end point at once; otherwise
        /// it is matched against pending taps or held back as pending.
        /// </summary>
        private void TapDetected(GestureInfo info)
        {

            if (DetectDoubleTaps == false)
            {
                    RaiseClickEvent(info.PtEnd.Point, info.PointerId);
            }
            else
            {
                // Each pending tap is tested first against the tight double-tap window (difference
                // under 300 ms, under 50 units on each axis), then against the loose
                // slow-double-tap window (under 800 ms, 120 units vertically, 800 units
                // horizontally), in both cases subtracting the new tap's end time from the earlier
                // tap's end time.
                GestureInfo matchedInfo = null;
                lock (_pendingTapGestures)
                {
                    foreach (GestureInfo prevInfo in this._pendingTapGestures)
                    {
                        if (prevInfo.PtEnd.Timestamp.Subtract(info.PtEnd.Timestamp).TotalMilliseconds < 300)
                        {
                            if (Math.Abs(prevInfo.PtEnd.Point.Y - info.PtEnd.Point.Y) < 50)
                            {
                                if (Math.Abs(prevInfo.PtEnd.Point.X - info.PtEnd.Point.X) < 50)
                                {
                                    // The break right after Remove stops the foreach before it
                                    // advances over the changed list.
                                    this._pendingTapGestures.Remove(prevInfo);
                                    matchedInfo = new GestureInfo();
                                    matchedInfo.GestureType = DraveZo.GestureType.DoubleTap;
                                    matchedInfo.PtStart = prevInfo.PtStart;
                                    matchedInfo.PtEnd = info.PtEnd;
                                    break;
                                }
                            }
                        }
                        if (prevInfo.PtEnd.Timestamp.Subtract(info.PtEnd.Timestamp).TotalMilliseconds < 800)
                        {
                            if (Math.Abs(prevInfo.PtEnd.Point.Y - info.PtEnd.Point.Y) < 120)
                            {
                                if (Math.Abs(prevInfo.PtEnd.Point.X - info.PtEnd.Point.X) < 800)
                                {
                                    this._pendingTapGestures.Remove(prevInfo);
                                    matchedInfo = new GestureInfo();
                                    matchedInfo.GestureType = DraveZo.GestureType.SlowDoubleTap;
                                    // A slow double tap spans from the first tap's end to the
                                    // second tap's end, while the fast one starts at the first
                                    // tap's start.
                                    matchedInfo.PtStart = prevInfo.PtEnd;
                                    matchedInfo.PtEnd = info.PtEnd;
                                    break;
                                }
                            }
                        }
                    }
                    // Only a fast double tap raises an event; a slow double tap just removes the
                    // earlier pending tap, and an unmatched tap becomes pending.
                    if (matchedInfo != null)
                    {
                        if (matchedInfo.GestureType == DraveZo.GestureType.DoubleTap)
                        {
                            RaiseDoubleClickEvent(matchedInfo.PtStart.Point);
                        }
                    }
                    else
                    {
                        this._pendingTapGestures.Add(info);
                    }
                    // The timer runs exactly while taps are pending.
                    _gestureDetectTimer.IsEnabled = (this._pendingTapGestures.Count > 0);
                }
            }
        }

        /// <summary>
        /// Each pending tap older than 300 ms by the wall clock becomes a Click at its start point,
        /// so with double-tap detection on, a single click arrives roughly 300 to 320 ms after
        /// release.
        /// </summary>
        private void _gestureDetectTimer_Tick(object sender, System.EventArgs e)
        {
            DateTime time = DateTime.Now;
            lock (_pendingTapGestures)
            {
                for (int i = 0; i < this._pendingTapGestures.Count; ++i )
                {
                    GestureInfo prevInfo = _pendingTapGestures[i];
                    if (time.Subtract(prevInfo.PtEnd.Timestamp).TotalMilliseconds > 300)
                    {
                        this._pendingTapGestures.Remove(prevInfo);
                        if (prevInfo.GestureType == DraveZo.GestureType.Tap)
                        {
                            RaiseClickEvent(prevInfo.PtStart.Point, prevInfo.PointerId);
                        }
                        // Stepping the index back after a removal keeps it on the element that
                        // moved into this slot.
                        --i;
                    }
                }
                _gestureDetectTimer.IsEnabled = (this._pendingTapGestures.Count > 0);
            }
        }
        #endregion
    }
}
