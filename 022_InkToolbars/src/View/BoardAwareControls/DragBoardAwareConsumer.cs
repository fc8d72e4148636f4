/*
 * Routes board contacts for one WPF window. The constructor wraps the three private contact
 * callbacks in a BoardToolbarConsumer and registers the window's handle with the SBSDKConnector
 * for up, down and move contacts. ContactDown hit-tests the DPI-scaled point, finds an
 * IContactHandler on the hit element or an ancestor, and records it in a per-contact
 * RedirectionState, so ContactMove and ContactUp forward to that same handler. Handlers with
 * EnableWindowDrag also drive a per-contact DragState that moves, flicks or docks the window.
 * Contacts that hit no handler are marked for proxying and become synthetic mouse input once
 * AllowProxyToMouse has been called, and each down, plus each move or up of a contact seen on
 * down, raises the matching Monitor event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using DraveZo;
using DraveZo.SBSDK;
using DraleRix;

using InkToolbars.View.InkToolbar;

namespace InkToolbars.View.BoardAwareControls
{
    public class DragBoardAwareConsumer : ToolbarConsumer
    {
        public const int MouseContactId = -5;

        #region Private Properties

        /// <summary>
        /// Wrapper that the connector calls back through; it forwards to ContactDown, ContactMove
        /// and ContactUp and is what the Consumer property exposes.
        /// </summary>
        private BoardToolbarConsumer _consumer;
        private SBSDKConnector _connector;
        private Window _window;
        /// <summary>
        /// Same object as _window when the window is an InkToolbarWindow, otherwise null; when
        /// null, drags move the window by setting Left and Top directly, and no flick or docking
        /// logic runs.
        /// </summary>
        private InkToolbarWindow _toolbarWindow;

        /// <summary>
        /// Stays false until AllowProxyToMouse is called; while false, proxied contacts are still
        /// tracked and still return false, but no mouse input is sent.
        /// </summary>
        private bool _allowProxyToMouse = false;

        #endregion

        #region Events

        public override event MonitorTouchEventHandler MonitorContactDown;
        public override event MonitorTouchEventHandler MonitorContactMove;
        public override event MonitorTouchEventHandler MonitorContactUp;

        #endregion

        public DragBoardAwareConsumer(Window window, SBSDKConnector connector)
            : this(window, connector, null)
        {
        }

        /// <summary>
        /// Keyed by contact id; an entry is created on down and reset, not removed, on up.
        /// </summary>
        private Dictionary<int, RedirectionState> _redirectionState = new Dictionary<int, RedirectionState>();
        /// <summary>
        /// Per-contact drag tracking, created lazily by GetDragState; entries stay in the
        /// dictionary after the contact ends.
        /// </summary>
        private Dictionary<int, DragState> _dragStates = new Dictionary<int, DragState>();

        /// <summary>
        /// The optional consumer goes to BoardToolbarConsumer along with the callbacks;
        /// EnsureHandle creates the Win32 handle if it does not exist yet, so registration works
        /// even before the window has been shown.
        /// </summary>
        public DragBoardAwareConsumer(Window window, SBSDKConnector connector, SBSDKConsumer consumer)
        {
            _consumer = new BoardToolbarConsumer(consumer,
                                        ContactDown,
                                        ContactMove,
                                        ContactUp);
            _connector = connector;
            _window = window;
            _toolbarWindow = _window as InkToolbarWindow;

            var helper = new System.Windows.Interop.WindowInteropHelper(window);
            int windowHandle = helper.EnsureHandle().ToInt32();

            connector.RegisterWindow(_consumer,
                                     windowHandle,
                                     true,
                                     SBSDKWindowContactProperties.SBSDK_PROPERTIES_UP_DOWN_MOVE,
                                     SBSDKWindowGestureProperties.SBSDK_PROPERTIES_SNAP);
        }
        public GenericConsumer Consumer
        {
            get
            {
                return _consumer;
            }

        }
        /// <summary>
        /// Allow to raise proxy mouse input
        /// </summary>
        public void AllowProxyToMouse()
        {
            _allowProxyToMouse = true;
        }
        /// <summary>
        /// Returns the DragState for a contact, adding a fresh one on first use so callers never
        /// get null.
        /// </summary>
        private DragState GetDragState(int contactId)
        {
            if (!_dragStates.ContainsKey(contactId))
            {
                _dragStates[contactId] = new DragState();
            }
            return _dragStates[contactId];
        }

        /// <summary>
        /// Always returns false. The raw point is divided by the DPI factor first, so the Monitor
        /// event, the hit test and the handler all work in window units.
        /// </summary>
        private bool ContactDown(int hWnd, int contactId, Point ptRaw, Size size)
        {
            if (!_redirectionState.ContainsKey(contactId))
            {
                _redirectionState[contactId] = new RedirectionState();
            }

            RedirectionState rs = _redirectionState[contactId];

            Point scaledPoint = DPIUtils.DivideByDPI(ptRaw);
            // Monitor subscribers are told before the hit test, so they see the down even when it
            // ends up proxied to the mouse.
            RaiseMonitorDownEvent(_window, contactId, scaledPoint, size);

            IInputElement testElement = _window.InputHitTest(scaledPoint);

            DependencyObject obj = testElement as DependencyObject;
            if (obj != null)
            {
                if (!(obj is Visual) && !(obj is Visual3D))
                {
                    // Async Content presenter and some other elements are dependency objects but not Visuals or Visual3D. If we continue
                    // up the tree from here we'll throw a invalid cast exception.
                    obj = System.Windows.LogicalTreeHelper.GetParent(obj);
                }

                // The hit element itself is tried first; otherwise the handler search starts from
                // obj, which after the step above is a Visual, a Visual3D or the logical parent.
                IContactHandler contactHandler = testElement as IContactHandler;
                if (contactHandler == null)
                {
                    contactHandler = ContactStateInfo.FindContactHandlerParent(obj);
                }
                
                if (contactHandler != null)
                {
                    // The handler receives the point in its own coordinates and is stored, so
                    // later moves and ups of this contact go to it whatever element they land on.
                    contactHandler.OnContactDown(contactId, _window.TranslatePoint(scaledPoint, contactHandler as UIElement), size);
                    rs.contactHandler = contactHandler;
                    if (contactHandler.EnableWindowDrag)
                    {
                        DragState drag = GetDragState(contactId);
                        // Drag tracking works in screen coordinates and uses the pixel density
                        // computed for the board that produced this contact.
                        drag.StartDrag(_window.PointToScreen(scaledPoint), BoardAwareConsumer.GetCalculatedBoardPixelDensity(contactId, _connector));
                        if (_toolbarWindow != null)
                        {
                            // Any running flick is cancelled before the drag helper takes over the
                            // toolbar.
                            _toolbarWindow.CancelFlick();
                            _toolbarWindow.DragHelper.DragStart(contactHandler, scaledPoint);
                        }
                    }
                    // Returning here skips the mouse proxy, so a contact that reaches a handler
                    // never produces synthetic mouse input.
                    return false;
                }
            }

            // Reached when nothing was hit or no handler was found; the flag makes ContactMove and
            // ContactUp send mouse move and left-up for this contact when proxying is allowed.
            rs.proxyToMouse = true;
            if (rs.proxyToMouse && _allowProxyToMouse)
            {
                SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.Absolute |
                                                SendInputUtils.MouseEventFlags.Absolute |
                                                SendInputUtils.MouseEventFlags.LeftDown,
                                                _window.PointToScreen(scaledPoint));
            }

            return false;
        }

        /// <summary>
        /// Contacts without a state entry return true before any Monitor event is raised. For a
        /// known contact the order is Monitor event, then handler callback, then drag handling;
        /// proxied contacts send a mouse move; anything else returns true.
        /// </summary>
        private bool ContactMove(int hWnd, int contactId, Point ptRaw, Size size)
        {
            if (!_redirectionState.ContainsKey(contactId))
            {
                return true;
            }

            Point scaledPoint = DPIUtils.DivideByDPI(ptRaw);
            RaiseMonitorMoveEvent(_window, contactId, scaledPoint, size);

            RedirectionState rs = _redirectionState[contactId];

            if (rs.contactHandler != null)
            {
                rs.contactHandler.OnContactMove(contactId, _window.TranslatePoint(scaledPoint, rs.contactHandler as UIElement), size);
                if (rs.contactHandler.EnableWindowDrag)
                {
                    DragState drag = GetDragState(contactId);
                    if (!drag.IsDragging)
                    {
                        // If no drag is running for this contact, one is started at the current
                        // point, with the fixed value 13.45 in place of the per-board density used
                        // in ContactDown.
                        drag.StartDrag(_window.PointToScreen(scaledPoint), 13.45);
                    }

                    if (drag.IsDragging)
                    {
                        System.Windows.Point moveOffset;
                        // ContinueDrag reports the movement through moveOffset; the window only
                        // moves once the DragState also reports DidDrag.
                        if (drag.ContinueDrag(_window.PointToScreen(scaledPoint), out moveOffset))
                        {
                            if (drag.DidDrag)
                            {
                                // The offset is in screen pixels and is converted to window units
                                // before use; for example, at a DPI factor of 1.5 an offset of 30
                                // becomes 20.
                                moveOffset = DPIUtils.DivideByDPI(moveOffset);
                                _totalOffset += moveOffset.X;
                                if (_toolbarWindow != null)
                                {
                                    _toolbarWindow.DragHelper.DragContinue(rs.contactHandler, scaledPoint, false);
                                }
                                else
                                {
                                    // Without a toolbar window, the plain window is shifted by the
                                    // offset itself.
                                    _window.Left += moveOffset.X;
                                    _window.Top += moveOffset.Y;
                                }
                            }
                        }
                    }
                   
                }
                return false;

            }
            else if (rs.proxyToMouse)
            {
                if (_allowProxyToMouse)
                {
                    SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.Absolute | 
                                                    SendInputUtils.MouseEventFlags.Move,
                                                    _window.PointToScreen(scaledPoint));
                }
                return false;
            }
            return true;
        }

        double _totalOffset = 0;
        /// <summary>
        /// _totalOffset is cleared on every up, including ups of unknown contacts. For a handled
        /// contact the handler gets OnContactUp first; then a toolbar window either flicks or ends
        /// the drag and settles its dock or overlap position.
        /// </summary>
        private bool ContactUp(int hWnd, int contactId, Point ptRaw, Size size)
        {
            _totalOffset = 0;
            if (!_redirectionState.ContainsKey(contactId))
            {
                return true;
            }

            Point scaledPoint = DPIUtils.DivideByDPI(ptRaw);
            RaiseMonitorUpEvent(_window, contactId, scaledPoint, size);

            RedirectionState rs = _redirectionState[contactId];

            if (rs.contactHandler != null)
            {
                rs.contactHandler.OnContactUp(contactId, _window.TranslatePoint(scaledPoint, rs.contactHandler as UIElement), size);
                if (rs.contactHandler.EnableWindowDrag)
                {
                    DragState drag = GetDragState(contactId);
                    if (_toolbarWindow != null)
                    {
                        // A swipe takes precedence: the flick starts with the measured speed and
                        // direction, and EndDrag is not called on this path.
                        if (drag.DidSwipe)
                        {
                            _toolbarWindow.StartFlick(drag.SwipeSpeed, drag.SwipeVector);
                        }
                        else if (drag.IsDragging)
                        {
                            drag.EndDrag();

                            // Dock if the toolbar should dock but is not docked. If it is already
                            // docked, DockMoving chooses between readjusting (Still), snapping
                            // back and resetting to Still (LessHalf), or hiding (MoreThanHalf). An
                            // undocked toolbar is only adjusted for overlap.
                            if (_toolbarWindow.ShouldBeDock && !_toolbarWindow.IsDocked)
                            {
                                _toolbarWindow.DockToolbar(false,null);
                            }
                            else if (_toolbarWindow.IsDocked)
                            {
                                if (InkToolbar.Components.DockMovingStat.Still == _toolbarWindow.DragHelper.DockMoving)
                                {
                                    _toolbarWindow.AdjustDockingPos();
                                }
                                else if (InkToolbar.Components.DockMovingStat.LessHalf == _toolbarWindow.DragHelper.DockMoving)
                                {
                                    _toolbarWindow.ResetDockPosition();
                                    _toolbarWindow.DragHelper.DockMoving = InkToolbar.Components.DockMovingStat.Still;
                                }
                                else if (InkToolbar.Components.DockMovingStat.MoreThanHalf == _toolbarWindow.DragHelper.DockMoving)
                                {
                                    _toolbarWindow.HideToolbar();
                                }
                            }
                            else
                            {
                                _toolbarWindow.AdjustToolbarWhenOverlap();
                            }
                        }
                    }
                }

                // Clearing the state lets the same contact id start fresh on its next down.
                rs.Reset();
                return false;
            }
            else if (rs.proxyToMouse)
            {
                if (_allowProxyToMouse)
                {
                    SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.Absolute |
                                                    SendInputUtils.MouseEventFlags.Absolute |
                                                    SendInputUtils.MouseEventFlags.LeftUp,
                                                    _window.PointToScreen(scaledPoint));
                }
                // Proxied contacts reset their state too, whether or not mouse input was sent.
                rs.Reset();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each raise helper invokes its event only when it has subscribers, passing the window,
        /// contact id, point and size through unchanged.
        /// </summary>
        private void RaiseMonitorDownEvent(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorContactDown != null)
            {
                MonitorContactDown(w, contactId, pt, size);
            }
        }
        private void RaiseMonitorMoveEvent(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorContactMove != null)
            {
                MonitorContactMove(w, contactId, pt, size);
            }
        }
        private void RaiseMonitorUpEvent(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorContactUp != null)
            {
                MonitorContactUp(w, contactId, pt, size);
            }
        }
        /// <summary>
        /// Raises the monitor down event
        /// </summary>
        /// <param name="w">WPF window</param>
        /// <param name="contactId">contact id</param>
        /// <param name="pt">contact position</param>
        public override void InsertMonitorDownEvent(Window w, int contactId, Point pt, Size size) 
        {
            // Unlike the SDK path, the point reaches subscribers as given, with no DPI division,
            // and no handler, drag or proxy logic runs.
            RaiseMonitorDownEvent(w, contactId, pt, size);
        }

        /// <summary>
        /// Raises the monitor move event
        /// </summary>
        /// <param name="w">WPF window</param>
        /// <param name="contactId">contact id</param>
        /// <param name="pt">contact position in screen</param>
        public override void InsertMonitorMoveEvent(Window w, int contactId, Point pt, Size size)
        {
            RaiseMonitorMoveEvent(w, contactId, pt, size);
        }

        /// <summary>
        /// Raises the monitor up event
        /// </summary>
        /// <param name="w">WPF window</param>
        /// <param name="contactId">contact id</param>
        public override void InsertMonitorUpEvent(Window w, int contactId, Point pt, Size size)
        {
            RaiseMonitorUpEvent(w, contactId, pt, size);
        }

    }
}
