using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using DraveZo;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardAwareCheckBox : CheckBox, DraveZo.IContactHandler
    {
        /// <summary>
        /// This mouse drag flag overrides EnableWindowDrag when it is set.
        /// </summary>
        private System.Nullable<bool> _enableMouseDrag;
        /// <summary>
        /// Per-contact state keyed by contact id; entries are reused on the next down event and
        /// never removed.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, DraveZo.ContactStateInfo> _contacts
            = new System.Collections.Generic.Dictionary<int, DraveZo.ContactStateInfo>();

        /// <summary>
        /// Raised by IContactHandler when a user makes contact.
        /// </summary>
        public event ContactEventHandler ContactDown;

        /// <summary>
        /// Raised by IContactHandler when a user moves a contact.
        /// </summary>
        public event ContactEventHandler ContactMove;

        /// <summary>
        /// Raised by IContactHandler when a user releases contact.
        /// </summary>
        public event ContactEventHandler ContactUp;

        /// <summary>
        /// Implementation of the IContactHandler.OnRightClick method
        /// </summary>
        /// <param name="contactId">Uniqueue identifier for this contact</param>
        /// <param name="pt">Point of contact</param>
        public void OnRightClick(int contactId, System.Windows.Point pt)
        {
        }

        /// <summary>
        /// Implementation of the IContactHandler.OnContactDown method
        /// </summary>
        /// <param name="contactId">Uniqueue identifier for this contact</param>
        /// <param name="pt">Point of contact</param>
        /// <param name="size">Size of the contact change</param>
        public void OnContactDown(int contactId, System.Windows.Point pt, Size size)
        {
            // Reinitialising an existing id resets its state, so a repeated down event starts a
            // new gesture.
            if (!_contacts.ContainsKey(contactId))
            {
                _contacts[contactId] = new ContactStateInfo();
            }
            _contacts[contactId].Initialize(pt, PointToScreen(pt));
            _contacts[contactId].currentAction = ContactAction.None;

            // Call the event
            RaiseContactDown(contactId, pt, size);
        }

        /// <summary>
        /// Implementation of the IContactHandler.OnContactMove method
        /// </summary>
        /// <param name="contactId">Uniqueue identifier for this contact</param>
        /// <param name="pt">Point of contact</param>
        /// <param name="size">Size of the contact change</param>
        public void OnContactMove(int contactId, System.Windows.Point pt, Size size)
        {
            // Track it as a click or a possible drag
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo contactState = _contacts[contactId];
                if (contactState.ContactDown)
                {
                    // Screen-space travel over 12 from the start point cancels the click, even if
                    // the finger later comes back.
                    if (PointHelper.GetDistance(contactState.PtStartScreen, PointToScreen(pt)) > 12)
                    {
                        contactState.possibleClick = false;
                    }
                }
            }

            RaiseContactMove(contactId, pt, size);
        }

        /// <summary>
        /// Implementation of the IContactHandler.OnContactUp method
        /// </summary>
        /// <param name="contactId">Uniqueue identifier for this contact</param>
        /// <param name="pt">Point of contact</param>
        /// <param name="size">Size of the contact change</param>
        public void OnContactUp(int contactId, System.Windows.Point pt, Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo contactState = _contacts[contactId];
                if (contactState.ContactDown)
                {
                    // Track it as a click or a possible drag
                    if (PointHelper.GetDistance(contactState.PtStart, pt) > 7)
                    {
                        contactState.possibleClick = false;
                    }

                    // Toggles directly instead of raising Click. A null IsChecked becomes true.
                    if (contactState.possibleClick)
                    {
                        // Send a click
                        IsChecked = !(IsChecked == true);
                    }
                }
            }

            // The event is raised whether or not the contact was tracked.
            RaiseContactUp(contactId, pt, size);
        }

        protected virtual void RaiseContactDown(int contactId, System.Windows.Point pt, Size size)
        {
            if (null != ContactDown)
            {
                ContactDown(contactId, pt, size);
            }
        }

        protected virtual void RaiseContactMove(int contactId, System.Windows.Point pt, Size size)
        {
            if (null != ContactMove)
            {
                ContactMove(contactId, pt, size);
            }
        }

        protected virtual void RaiseContactUp(int contactId, System.Windows.Point pt, Size size)
        {
            if (null != ContactUp)
            {
                ContactUp(contactId, pt, size);
            }
        }

        #region Properties

        /// <summary>
        /// Controls whether this toolbar button currently allows finger dragging.
        /// </summary>
        /// <value>True to allow for finger dragging</value>
        public bool EnableWindowDrag
        {
            get
            {
                // Always false, and setters are ignored, so window dragging is never allowed from
                // this checkbox.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Property that determines if this toolbar button currently allows mouse dragging
        /// </summary>
        /// <value>True to allow for mouse dragging</value>
        public bool EnableMouseDrag
        {
            get
            {
                // Without an explicit value this falls back to EnableWindowDrag, which is always
                // false.
                if (!_enableMouseDrag.HasValue)
                    return EnableWindowDrag;
                else
                    return _enableMouseDrag.Value;
            }
            set
            {
                _enableMouseDrag = value;
            }
        }

        /// <summary>
        /// Property that determines whether this the toolbar window should be activated when dragging.
        /// </summary>
        public bool ActivateWindowOnDrag
        {
            // Dragging from here never activates the window.
            get { return false; }
        }

        #endregion
    }
}
