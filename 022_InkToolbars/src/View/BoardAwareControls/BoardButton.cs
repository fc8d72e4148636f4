/*
 * A button that clicks from board contacts through IContactHandler. Each contact id gets a
 * ContactStateInfo on down. Moving more than 7 screen pixels, or releasing more than 7 units from
 * the start in local coordinates, cancels the click. A release that is still a click raises
 * PointerIDReceived with the contact id and then OnClick. IsTouched tracks whether any contact is
 * still held, and unlike the slider, EnableWindowDrag and ActivateWindowOnDrag can be set, so
 * BoardAwareConsumer can drag or activate the window.
 */
using System.Windows;
using System.Windows.Controls;

using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardButton : Button, IContactHandler
    {
		#region Members
        
		// Using a DependencyProperty as the backing store for IsTouched.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsTouchedProperty =
            DependencyProperty.Register("IsTouched", typeof(bool), typeof(BoardButton),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsReactiveProperty =
            DependencyProperty.Register("IsReactive", typeof(bool), typeof(BoardButton),
            new UIPropertyMetadata(true));

        public event PointerIDEventHandler PointerIDReceived;
        /// <summary>
        /// Keyed by contact id; unlike the slider, entries are removed on each up.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, ContactStateInfo> _contacts = new System.Collections.Generic.Dictionary<int, ContactStateInfo>();
		private bool? _enableMouseDrag;
        private bool _activateWindowOnDrag = false;
		
		#endregion

		#region Constructors

		public BoardButton()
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
        /// A repeated down for an id that is still held reuses and reinitializes its entry.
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

            // IsTouched stays true while any contact is down.
            this.IsTouched = true;

            if (ContactDown != null)
                ContactDown(contactId, pt, size);
        }

        public void OnContactMove(int contactId, Point pt, System.Windows.Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    // see if we moved enough to enable drags
                    if (PointHelper.GetDistance(info.PtStartScreen, PointToScreen(pt)) > 7.0)
                    {
                        info.possibleClick = false;
                    }
                }
            }

            if (ContactMove != null)
                ContactMove(contactId, pt, size);
        }
        /// <summary>
        /// Handles the click before raising ContactUp, then removes the entry, even for unknown
        /// ids, and recomputes IsTouched from the remaining count. For example, with two contacts
        /// held, lifting one leaves IsTouched true.
        /// </summary>
        public void OnContactUp(int contactId, Point pt, System.Windows.Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo info = _contacts[contactId];
                if (info.ContactDown)
                {
                    // see if we moved enough to disable clicks
                    if (PointHelper.GetDistance(info.PtStart, pt) > 7.0)
                    {
                        info.possibleClick = false;
                    }

                    // do any click stuff here
                    if (info.possibleClick)
                    {
                        // raise the PointerIDReceived event
                        if (PointerIDReceived != null)
                            PointerIDReceived(contactId);

                        // OnClick runs only after PointerIDReceived, so listeners already have the
                        // contact id when Click handlers run.
                        this.OnClick();
                    }
                }
            }

            if (ContactUp != null)
                ContactUp(contactId, pt, size);

            _contacts.Remove(contactId);
            this.IsTouched = _contacts.Count > 0;
        }

        #region IContactHandler Members

        /// <summary>
        /// When true, BoardAwareConsumer starts a DragState on down and moves the window with this
        /// contact.
        /// </summary>
        public bool EnableWindowDrag { get; set; }

        public bool EnableMouseDrag
        {
            get 
			{
                // Follows EnableWindowDrag until EnableMouseDrag is assigned.
                if (false == _enableMouseDrag.HasValue)
                    return EnableWindowDrag;
				
                return _enableMouseDrag.Value;
			}
            set
            {
				_enableMouseDrag = value;
			}
        }

        public bool ActivateWindowOnDrag
        {
            get
            {
                return _activateWindowOnDrag;
            }
            set
            {
                _activateWindowOnDrag = value;
            }
        }

        #endregion

        public bool IsTouched
        {
            get { return (bool)GetValue(IsTouchedProperty); }
            set { this.SetValue(BoardButton.IsTouchedProperty, value); }
        }

        public bool IsReactive
        {
            get { return (bool)GetValue(IsReactiveProperty); }
            set { this.SetValue(BoardButton.IsReactiveProperty, value); }
        }
        #endregion
    }
}
