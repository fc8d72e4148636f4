/*
 * An ink layer that also handles contacts. Each down, move or up contact first runs the inherited
 * ink start, move or end step, and then raises the matching event. Subscribers therefore see a
 * contact only after the stroke has been updated. Right clicks are ignored. EnableMouseDrag
 * follows EnableWindowDrag until it is set explicitly, and ActivateWindowOnDrag is always false.
 */
using System.Windows;

using DraveZo;
using VellaNia;

namespace InkToolbars.View.InkToolbar.Components
{
    public class ContactHandlerInkLayer : InkLayer, IContactHandler
    {
        public void OnRightClick(int contactId, Point pt)
        {
            // don't need to do anything for Teach
            return;
        }

        public void OnContactDown(int contactId, Point pt, Size size)
        {
            // inherited default ink start
            base.InklayerSBInkStart(contactId, pt, size);

            // Each event is raised only when it has subscribers. The ink step above runs either
            // way.
            if (this.ContactDown != null)
            {
                ContactDown(contactId, pt, size);
            }
        }

        public void OnContactMove(int contactId, Point pt, Size size)
        {
            // inherited default ink move
            base.InklayerSBInkMove(contactId, pt, size);

            if (this.ContactMove != null)
            {
                ContactMove(contactId, pt, size);
            }
        }

        public void OnContactUp(int contactId, Point pt, Size size)
        {
            // inherited default ink end
            base.InklayerSBInkEnd(contactId, pt, size);

            if (this.ContactUp != null)
            {
                ContactUp(contactId, pt, size);
            }
        }

        public bool EnableWindowDrag { get; set; }

        /// <summary>
        /// A null value means EnableMouseDrag has never been set. Example: with EnableWindowDrag
        /// true and no assignment, EnableMouseDrag reads true. After it is set to false, it stays
        /// false whatever EnableWindowDrag becomes.
        /// </summary>
        private bool? _enableMouseDrag;
        public bool EnableMouseDrag
        {
            get
            {
                return !_enableMouseDrag.HasValue ? EnableWindowDrag : _enableMouseDrag.Value;
            }

            set
            {
                _enableMouseDrag = value;
            }
        }

        public bool ActivateWindowOnDrag { get { return false; } }

        public event ContactEventHandler ContactDown;
        public event ContactEventHandler ContactMove;
        public event ContactEventHandler ContactUp;
    }
}
