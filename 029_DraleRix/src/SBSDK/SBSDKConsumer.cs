using System;
using System.Collections.Generic;
using System.Windows;

namespace DraveZo.SBSDK
{
    /// <summary>
    /// Receives the board input of the windows it registered with an SBSDKConnector. The base
    /// ignores everything; consumers override what they handle.
    /// </summary>
    public class SBSDKConsumer
    {
        public delegate bool ContactConsumerDelegate(Int32 hWnd, Int32 contactId, Point pt, Size size);

        /// <summary>
        /// Given by the connector on first registration; -1 while not registered.
        /// </summary>
        public long InstanceId { get; set; } = -1;

        public bool IsRegistered
        {
            get { return InstanceId != -1; }
        }

        public virtual void OnContactDown(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
        }

        public virtual void OnContactMove(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
        }

        public virtual void OnContactUp(Int32 hWnd, Int32 contactId, Point pt, Size size)
        {
        }

        public virtual void OnXMLAnnotation(Int32 hWnd, List<Point> points)
        {
        }

        public virtual void WindowRegistrationUpdated(Int32 hWnd, bool bWasRegistered)
        {
        }
    }
}
