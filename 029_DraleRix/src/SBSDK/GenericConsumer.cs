/*
 * Turns three contact callbacks into a consumer that can sit in a chain of consumers. Each contact
 * event goes first to its own delegate. It is then forwarded to the next consumer when the
 * delegate is missing or returns true, and it stops there when the delegate returns false.
 * Annotation and registration events skip the delegates and are only forwarded.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// A consumer built from three contact delegates. A delegate that returns true leaves the
    /// contact unhandled, and it goes on to the next consumer in the chain (when there is one);
    /// annotations and registration changes always go on.
    /// </summary>
    public class GenericConsumer : SBSDKConsumer
    {
        /// <summary>
        /// May be null; this consumer then ends the chain and nothing is passed on.
        /// </summary>
        private readonly SBSDKConsumer _nextInChain;
        private readonly ContactConsumerDelegate _contactDown;
        private readonly ContactConsumerDelegate _contactMove;
        private readonly ContactConsumerDelegate _contactUp;

        public GenericConsumer(SBSDKConsumer nextInChain, ContactConsumerDelegate contactDown,
                               ContactConsumerDelegate contactMove, ContactConsumerDelegate contactUp)
        {
            _nextInChain = nextInChain;
            _contactDown = contactDown;
            _contactMove = contactMove;
            _contactUp = contactUp;
        }

        public override void OnContactDown(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
            // The order of the checks matters. A null delegate counts as "pass on" without being
            // called. The delegate runs before the null check on the next consumer, so it is still
            // called at the end of a chain.
            if ((_contactDown == null || _contactDown(hWnd, contactId, pt, size)) && _nextInChain != null)
                _nextInChain.OnContactDown(hWnd, contactId, pt, size);
        }

        public override void OnContactMove(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
            if ((_contactMove == null || _contactMove(hWnd, contactId, pt, size)) && _nextInChain != null)
                _nextInChain.OnContactMove(hWnd, contactId, pt, size);
        }

        public override void OnContactUp(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
            if ((_contactUp == null || _contactUp(hWnd, contactId, pt, size)) && _nextInChain != null)
                _nextInChain.OnContactUp(hWnd, contactId, pt, size);
        }

        public override void OnXMLAnnotation(Int32 hWnd, List<Point> points)
        {
            if (_nextInChain != null)
                _nextInChain.OnXMLAnnotation(hWnd, points);
        }

        public override void WindowRegistrationUpdated(Int32 hWnd, bool bWasRegistered)
        {
            if (_nextInChain != null)
                _nextInChain.WindowRegistrationUpdated(hWnd, bWasRegistered);
        }
    }
}
