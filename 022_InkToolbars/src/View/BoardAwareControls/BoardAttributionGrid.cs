/*
 * Extends the contact-scrolling grid with horizontal swipe and tap detection, and scrolls
 * vertically only. Contact down records the swipe start in scroll viewer coordinates. A move that
 * drifts more than 5 horizontally from the contact's scroll start turns the contact into a swipe
 * and raises TextSwiped. Release then either completes the swipe or, for a short contact, reports
 * a text selection. Base scroll handling runs on every down and move, but on release only when
 * neither completion event was raised.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DraveZo;
using System.Windows.Markup;

namespace InkToolbars.View.BoardAwareControls
{
    public class BoardAttributionGrid : BoardGrid, IContactHandler
    {
        /// <summary>
        /// Tap threshold on release, compared with the sum of the absolute horizontal and vertical
        /// offsets: offsets 3 and 4 give 7, which counts as a tap, while 6 and 5 give 11, which
        /// does not.
        /// </summary>
        private const float ScrollDistance = 10;
        /// <summary>
        /// All three events are raised with null arguments, so handlers read the swipe endpoints
        /// from StartSwipePoint and StopSwipePoint instead.
        /// </summary>
        public event EventHandler SwipeComplete;
        public event EventHandler TextSelected;
        public event EventHandler TextSwiped;
        

        private Point _startSwipePoint;
        public Point StartSwipePoint { get { return _startSwipePoint; } set { _startSwipePoint = value; } }
        private Point _stopSwipePoint;
        public Point StopSwipePoint { get { return _stopSwipePoint; } set { _stopSwipePoint = value; } }

        public BoardAttributionGrid()
        {
            EnableHorizontalScroll = false;
            EnableVerticalScroll = true;
        }

        protected override void ContactDownScroll(int contactId, Point pt)
        {
            ScrollViewer _scrollViewer = GetScrollViewer();
            if (null != _scrollViewer)
            {
                StartSwipePoint = TranslatePoint(pt, _scrollViewer);
            }
            base.ContactDownScroll(contactId, pt);
        }
        protected override void ContactMoveScroll(int contactId, Point pt)
        {
            ScrollViewer _scrollViewer = GetScrollViewer();
            if (null != _scrollViewer)
            {
                Point ptScrollViewer = TranslatePoint(pt, _scrollViewer);

                ContactStateInfo contactState = _contacts.ContainsKey(contactId) ? _contacts[contactId] : null;

                if (null != contactState)
                {
                    double horizontalDifference = ptScrollViewer.X - contactState.ptStartScroll.X;
                    
                    // Checking for ContactAction.None makes TextSwiped fire once per contact,
                    // because later moves see Swipe and skip this block. Window dragging is
                    // switched off as the swipe begins.
                    if (contactState.currentAction == ContactAction.None && Math.Abs(horizontalDifference) > 5)
                    {
                        EnableWindowDrag = false;
                        contactState.currentAction = ContactAction.Swipe;
                        if (null != TextSwiped)
                        {
                            TextSwiped(this, null);
                        }
                    }
                }
            }
            base.ContactMoveScroll(contactId, pt);
        }

        protected override void ContactUpScroll(int contactId, Point pt)
        {
            bool eventRaised = false;
            bool textSelected = false;
            ScrollViewer _scrollViewer = GetScrollViewer();
            if (null != _scrollViewer)
            {
                Point ptScrollViewer = TranslatePoint(pt, _scrollViewer);

                ContactStateInfo contactState = _contacts.ContainsKey(contactId) ? _contacts[contactId] : null;

                if (null != contactState)
                {
                    if (contactState.currentAction == ContactAction.Swipe)
                    {
                        // The stop point is stored before SwipeComplete is raised, so handlers can
                        // read both endpoints.
                        StopSwipePoint = ptScrollViewer;
                        if (null != SwipeComplete)
                        {
                            SwipeComplete(this, null);
                            eventRaised = true;
                        }
                    }
                    else
                    {
                        double horizontalDifference = ptScrollViewer.X - contactState.ptStartScroll.X;
                        double verticalDifference = ptScrollViewer.Y - contactState.ptStartScroll.Y;

                        if ((Math.Abs(horizontalDifference) + Math.Abs(verticalDifference)) < ScrollDistance)
                        {
                            if (null != TextSelected)
                            {
                                TextSelected(this, null);
                                textSelected = true;
                            }
                        }
                    }

                }
            }
            // Releases that raised SwipeComplete or TextSelected skip the base release handling.
            // With no subscriber, a swipe or tap falls through to the base as an ordinary release.
            if (!(eventRaised || textSelected))
            {
                base.ContactUpScroll(contactId, pt);
            }
        }
    }
}
