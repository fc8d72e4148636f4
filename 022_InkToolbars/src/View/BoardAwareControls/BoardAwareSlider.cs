/*
 * A slider that also accepts board contacts through IContactHandler. A contact down hit-tests the
 * slider's Track and records which part was touched. A touch on the thumb starts a board drag in
 * which each move sets Value from the contact point, while a short tap on a repeat button or on
 * the bare track steps Value by LargeChange on release. Two flags hold back the base ValueChanged
 * event during thumb drags and board drags, so listeners see one change when a drag ends.
 * Meanwhile the CurrentValue dependency property mirrors every change and raises
 * CurrentValueChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using DraveZo;
using System;
using System.Collections.Generic;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardAwareSlider : Slider, IContactHandler
    {
		#region Members

        /// <summary>
        /// Mirrors Value on every change, including changes made during drags when ValueChanged is
        /// held back.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty =
            DependencyProperty.Register("CurrentValue", typeof(double), typeof(BoardAwareSlider),
            new UIPropertyMetadata(0.0d, OnCurrentValuePropertyChanged));

        /// <summary>
        /// Per-contact user data: the Track under the down point and which part of it was hit
        /// (thumb, increase button, decrease button or the track itself).
        /// </summary>
        private class SliderContactInfo
        {
            public System.Windows.Controls.Primitives.Track track;       
            public Object hitTarget;
        }

        /// <summary>
        /// Keyed by contact id. Entries are created on the first down and reused for later downs
        /// with the same id.
        /// </summary>
        private Dictionary<int, ContactStateInfo> _contacts = new Dictionary<int, ContactStateInfo>();
        /// <summary>
        /// Set from the start of a mouse thumb drag until its completion.
        /// </summary>
        private bool _thumbDragInProgress;
        /// <summary>
        /// Set by a contact down on the thumb and cleared on that contact's up.
        /// </summary>
        private bool _boardDragInProgress;
		/// <summary>
		/// Null until EnableMouseDrag is assigned; while null, EnableMouseDrag reports
		/// EnableWindowDrag.
		/// </summary>
		private bool? _enableMouseDrag;
		
		#endregion

		#region Constructors

		public BoardAwareSlider()
		{
		}

		#endregion

		#region Properties

        public event ContactEventHandler ContactDown;
        public event ContactEventHandler ContactMove;
        public event ContactEventHandler ContactUp;
		
        /// <summary>
        /// This member is currently not used.
        /// </summary>
        public void OnRightClick(int contactId, System.Windows.Point pt)
        {
        }


        /// <summary>
        /// Set to the contact's id on each OnContactUp, before the up is processed.
        /// </summary>
        public int PointerId { get; set; }
        /// <summary>
        /// Marks the contact as having no action, then works out which slider part was touched. The
        /// ContactDown event is raised whatever was hit.
        /// </summary>
        public void OnContactDown(int contactId, Point pt, System.Windows.Size size)
        {
            ContactStateInfo info = null;
            if (!_contacts.TryGetValue(contactId, out info))
            {
                info = new ContactStateInfo();
                _contacts[contactId] = info;
            }

            info.Initialize(pt, PointToScreen(pt));
			info.currentAction = ContactAction.None;

            IInputElement inputElement = InputHitTest(pt);
            if (inputElement != null && inputElement is System.Windows.DependencyObject)
            {
                System.Windows.Controls.Primitives.Track track =
                    XAMLHelpers.FindParent<System.Windows.Controls.Primitives.Track>
                    (inputElement as DependencyObject);

                // Without a Track the action stays None, so moves for this contact will not change
                // Value.
                if(track != null)
                {
                    SliderContactInfo userInfo = new SliderContactInfo();
                    userInfo.track = track;
                    info.userData = userInfo;

                    // The point is hit-tested again in the track's own coordinates to tell the
                    // thumb apart from the repeat buttons.
                    IInputElement inputElementTrack = track.InputHitTest(this.TranslatePoint(pt, track));
                    // A hit on the thumb or on any element inside it counts as a thumb touch. It
                    // starts a board drag, which holds back the base ValueChanged event until the
                    // up.
                    if (inputElementTrack == track.Thumb || XAMLHelpers.FindParent<System.Windows.Controls.Primitives.Thumb>
                        (inputElementTrack as DependencyObject) != null)
                    {
                        userInfo.hitTarget = track.Thumb;
                        _boardDragInProgress = true;
						info.currentAction = ContactAction.TrackMove;
                    }
                    else if (inputElementTrack == track.IncreaseRepeatButton)
                    {
                        userInfo.hitTarget = track.IncreaseRepeatButton;
                    }
                    else if (inputElementTrack == track.DecreaseRepeatButton)
                    {
                        userInfo.hitTarget = track.DecreaseRepeatButton;
                    }
                    else
                    {
                        userInfo.hitTarget = track;
                    }
                }
            }
            RaiseContactDown(contactId, pt, size);
        }

        /// <summary>
        /// Clears possibleClick once the contact has moved more than 12 screen pixels from its
        /// start. During a thumb drag, each move sets Value from the point's position along the
        /// track. ContactMove is raised even for unknown ids.
        /// </summary>
        public void OnContactMove(int contactId, Point pt, System.Windows.Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    // see if we moved enough to enable drags
                    if (PointHelper.GetDistance(info.PtStartScreen, PointToScreen(pt)) > 12.0)
                    {
                        info.possibleClick = false;
                    }

                    if (info.currentAction == ContactAction.TrackMove)
                    {
                        SliderContactInfo userInfo = info.userData as SliderContactInfo;
                        if (userInfo != null && userInfo.hitTarget != null)
                        {
                            Point pointTransform = this.TranslatePoint(pt, userInfo.track);
                            double currValue = userInfo.track.ValueFromPoint(pointTransform);
                            // Because _boardDragInProgress is set, this updates CurrentValue
                            // without raising the base ValueChanged event.
                            this.Value = currValue;
                        }
                    }


                }
            }
            RaiseContactMove(contactId, pt, size);
        }

        /// <summary>
        /// Covers thumb drags from ordinary mouse input, in parallel with the board-drag flag.
        /// </summary>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            _thumbDragInProgress = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // The base handler runs before the flag is cleared. The manual OnValueChanged below
            // then reaches the base with old and new both equal to Value.
            base.OnThumbDragCompleted(e);
            _thumbDragInProgress = false;

            // done by hand to make sure we don't get two events
            OnValueChanged(this.Value, this.Value);
            // CurrentValue already equals Value by this point, so this assignment does not fire
            // the change callback again.
            CurrentValue = this.Value;
        }

        /// <summary>
        /// Holds back the base ValueChanged event while either drag is in progress. CurrentValue is
        /// always updated, so CurrentValueChanged still fires for each real change.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (!_thumbDragInProgress && !_boardDragInProgress)
                base.OnValueChanged(oldValue, newValue);
            CurrentValue = newValue;
        }
        
        /// <summary>
        /// Ends a board drag first, so the final Value assignment below reaches the base
        /// ValueChanged. A release more than 7 units from the start point, in this slider's
        /// coordinates, cancels a click.
        /// </summary>
        public void OnContactUp(int contactId, Point pt, System.Windows.Size size)
        {
            this.PointerId = contactId;

            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    if (info.currentAction == ContactAction.TrackMove)
                        _boardDragInProgress = false;
                    // see if we moved enough to disable clicks
                    if (PointHelper.GetDistance(info.PtStart, pt) > 7.0)
                    {
                        info.possibleClick = false;
                    }

                    if (info.currentAction == ContactAction.TrackMove)
                    {
                        SliderContactInfo userInfo = info.userData as SliderContactInfo;
                        if (userInfo != null && userInfo.hitTarget != null)
                        {
                            Point pointTransform = this.TranslatePoint(pt, userInfo.track);
                            double currValue = userInfo.track.ValueFromPoint(pointTransform);

                            // hack to make sure value changes
                            if (this.Value == currValue)
                            {
                                // If the release point maps to the current value, setting it would
                                // not be a change and no ValueChanged would fire, so the value is
                                // nudged by 0.0001 toward the inside of the range. For example,
                                // with Maximum 10 a value of 4 becomes 4.0001 and a value of 10
                                // becomes 9.9999.
                                if (currValue < this.Maximum)
                                    currValue += .0001;
                                else
                                    currValue -= .0001;
                            }

                            this.Value = currValue;
                        }
                    }
                    else if (info.possibleClick)
                    {
                        // A tap, not a drag, steps by LargeChange; the range base still coerces
                        // Value into Minimum to Maximum.
                        SliderContactInfo userInfo = info.userData as SliderContactInfo;
                        if (userInfo != null && userInfo.hitTarget != null)
                        {
                            if (userInfo.hitTarget == userInfo.track.IncreaseRepeatButton)
                            {
                                this.Value += this.LargeChange;
                            }
                            else if (userInfo.hitTarget == userInfo.track.DecreaseRepeatButton)
                            {
                                this.Value -= this.LargeChange;
                            }
                            else if (userInfo.hitTarget == userInfo.track)
                            {
                                // On the bare track, the step direction depends on whether the
                                // tapped point maps above the current value. A tap that maps
                                // exactly to the current value steps down.
                                if (userInfo.track.ValueFromPoint(this.TranslatePoint(pt, userInfo.track)) > this.Value)
                                    this.Value += this.LargeChange;
                                else
                                    this.Value -= this.LargeChange;
                            }
                        }
                    }
                }
            }
            RaiseContactUp(contactId, pt, size);
        }

		protected virtual void RaiseContactDown(int contactId, Point pt, System.Windows.Size size)
		{
            if (ContactDown != null)
				ContactDown(contactId, pt, size);
		}

		protected virtual void RaiseContactMove(int contactId, Point pt, System.Windows.Size size)
		{
            if (ContactMove != null)
				ContactMove(contactId, pt, size);
		}

		protected virtual void RaiseContactUp(int contactId, Point pt, System.Windows.Size size)
		{
            if (ContactUp != null)
				ContactUp(contactId, pt, size);
		}

        #region IContactHandler Members

        /// <summary>
        /// Always false, and the setter ignores assignments, so BoardAwareConsumer never starts a
        /// DragState or moves the window for this slider.
        /// </summary>
        public bool EnableWindowDrag
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool EnableMouseDrag
        {
            get
            {
                // Falls back to EnableWindowDrag, which is always false here, until a value is
                // assigned.
                if (!_enableMouseDrag.HasValue)
                    return EnableWindowDrag;

                return _enableMouseDrag.Value;
            }
            set
            {
                _enableMouseDrag = value;
            }
        }

        /// <summary>
        /// Always false, so a touch on the slider does not bring its window to the foreground
        /// through BoardAwareConsumer.
        /// </summary>
        public bool ActivateWindowOnDrag
        {
            get
            {
                return false;
            }
        }

        #endregion
        public event DependencyPropertyChangedEventHandler CurrentValueChanged;
        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        /// <summary>
        /// A static property-changed callback that forwards to the instance's virtual handler, so
        /// subclasses can override OnCurrentValueChanged.
        /// </summary>
        private static void OnCurrentValuePropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            (obj as BoardAwareSlider).OnCurrentValueChanged(args);
        }

        protected virtual void OnCurrentValueChanged(DependencyPropertyChangedEventArgs args)
        {
            if (CurrentValueChanged != null)
                CurrentValueChanged(this, args);
        }

        #endregion
    }
}
