/*
 * Board contacts arrive through the callbacks registered with the connector and are scaled by DPI;
 * mouse input comes through the public methods; both feed Down, Move and Up. Down records the
 * contact handler under the point per contact id, so later moves and the up reach that same
 * handler. When the handler allows window drag and the window implements IDraggableWindow, a
 * DragState per contact decides when movement passes the threshold and whether the release is a
 * flick. Monitor subscribers get every event first, handled or not.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using DraveZo;
using DraveZo.SBSDK;
using DraleRix;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Board input of a small window (idle ball, popout): a contact goes to the IContactHandler
    /// under it, and a handler that allows window drag moves the window through IDraggableWindow,
    /// with a flick on a fast release. Mouse input fed through MouseDown/Move/Up takes the same
    /// path, but only for handlers that drag, since the other controls get the mouse themselves.
    /// </summary>
    public class SimpleDragBoardAwareConsumer : ToolbarConsumer
    {
        private readonly Window _window;
        private readonly IDraggableWindow _draggable;
        private readonly SBSDKConnector _connector;
        private readonly BoardToolbarConsumer _consumer;
        /// <summary>
        /// Contact id to the handler that took its down; only ids found here get moves and ups
        /// forwarded.
        /// </summary>
        private readonly Dictionary<int, IContactHandler> _handlers = new Dictionary<int, IContactHandler>();
        /// <summary>
        /// Holds only contacts whose drag started in Down; entries are removed on the up.
        /// </summary>
        private readonly Dictionary<int, DragState> _dragStates = new Dictionary<int, DragState>();

        public override event MonitorTouchEventHandler MonitorContactDown;
        public override event MonitorTouchEventHandler MonitorContactMove;
        public override event MonitorTouchEventHandler MonitorContactUp;

        public SimpleDragBoardAwareConsumer(Window window, SBSDKConnector connector)
        {
            _window = window;
            // Null when the window does not implement the interface, and then no drag is ever
            // started.
            _draggable = window as IDraggableWindow;
            _connector = connector;
            _consumer = new BoardToolbarConsumer(null, ContactDown, ContactMove, ContactUp);
            // EnsureHandle creates the window handle if needed, so the window can be registered
            // before it is shown.
            IntPtr hWnd = new WindowInteropHelper(window).EnsureHandle();
            connector.RegisterWindow(_consumer, hWnd.ToInt32(), true,
                SBSDKWindowContactProperties.SBSDK_PROPERTIES_UP_DOWN_MOVE, SBSDKWindowGestureProperties.SBSDK_PROPERTIES_SNAP);
        }

        public void MouseDown(Point pt, int contactId)
        {
            // Mouse downs only claim handlers that drag the window.
            Down(contactId, pt, Size.Empty, true);
        }

        /// <summary>isDragStart is true when this move is the one that started the drag.</summary>
        public void MouseMove(Point pt, out bool isDragStart, int contactId)
        {
            isDragStart = Move(contactId, pt, Size.Empty);
        }

        public void MouseUp(Point pt, int contactId)
        {
            Up(contactId, pt, Size.Empty);
        }

        private bool ContactDown(int hWnd, int contactId, Point ptRaw, Size size)
        {
            // Board points are divided by DPI here; mouse points reach Down as given.
            Down(contactId, DPIUtils.DivideByDPI(ptRaw), size, false);
            return false;
        }

        private bool ContactMove(int hWnd, int contactId, Point ptRaw, Size size)
        {
            Move(contactId, DPIUtils.DivideByDPI(ptRaw), size);
            return false;
        }

        private bool ContactUp(int hWnd, int contactId, Point ptRaw, Size size)
        {
            Up(contactId, DPIUtils.DivideByDPI(ptRaw), size);
            return false;
        }

        private void Down(int contactId, Point pt, Size size, bool dragHandlersOnly)
        {
            InsertMonitorDownEvent(_window, contactId, pt, size);
            // Drops any handler left under a reused id, so a down that hits nothing leaves the
            // contact unhandled.
            _handlers.Remove(contactId);

            DependencyObject hit = _window.InputHitTest(pt) as DependencyObject;
            // Either the hit element itself or its nearest parent that is a contact handler.
            IContactHandler handler = hit as IContactHandler ?? (hit != null ? ContactStateInfo.FindContactHandlerParent(hit) : null);
            if (handler == null || (dragHandlersOnly && !handler.EnableWindowDrag))
            {
                return;
            }
            _handlers[contactId] = handler;
            handler.OnContactDown(contactId, _window.TranslatePoint(pt, handler as UIElement), size);

            if (handler.EnableWindowDrag && _draggable != null)
            {
                // A new drag stops any flick still moving the window.
                _draggable.CancelFlick();
                DragState drag = new DragState();
                // The threshold is the board's pixel density times the window's modifier;
                // positions are tracked in screen coordinates.
                drag.StartDrag(_window.PointToScreen(pt),
                    BoardAwareConsumer.GetCalculatedBoardPixelDensity(contactId, _connector) * _draggable.GetDragThresholdModifier());
                _dragStates[contactId] = drag;
                // DragStart is told at the down, before the threshold has been crossed.
                _draggable.DragStart(handler, pt);
            }
        }

        private bool Move(int contactId, Point pt, Size size)
        {
            InsertMonitorMoveEvent(_window, contactId, pt, size);
            IContactHandler handler;
            if (!_handlers.TryGetValue(contactId, out handler))
            {
                return false;
            }
            handler.OnContactMove(contactId, _window.TranslatePoint(pt, handler as UIElement), size);

            DragState drag;
            if (_dragStates.TryGetValue(contactId, out drag) && drag.IsDragging)
            {
                // Returns true only on the move where DidDrag turns from false to true: moves
                // inside the threshold return false, the first one past it true, later ones false
                // again.
                bool wasDragging = drag.DidDrag;
                Point offset;
                if (drag.ContinueDrag(_window.PointToScreen(pt), out offset) && drag.DidDrag)
                {
                    _draggable.DragContinue(handler, pt);
                    return !wasDragging;
                }
            }
            return false;
        }

        private void Up(int contactId, Point pt, Size size)
        {
            InsertMonitorUpEvent(_window, contactId, pt, size);
            IContactHandler handler;
            if (!_handlers.TryGetValue(contactId, out handler))
            {
                return;
            }
            // Removed before the handler is told, so a second up for this id reaches no handler.
            _handlers.Remove(contactId);
            handler.OnContactUp(contactId, _window.TranslatePoint(pt, handler as UIElement), size);

            DragState drag;
            if (_dragStates.TryGetValue(contactId, out drag))
            {
                _dragStates.Remove(contactId);
                drag.EndDrag();
                // When DragState reports a swipe, the window flicks with its speed and vector
                // instead of getting DragEnd.
                if (drag.DidSwipe)
                {
                    _draggable.StartFlick(drag.SwipeSpeed, drag.SwipeVector);
                }
                else
                {
                    _draggable.DragEnd(handler, pt);
                }
            }
        }

        public override void InsertMonitorDownEvent(Window w, int contactId, Point pt, Size size)
        {
            // Raised only when there are subscribers, with the same point given to Down, Move or
            // Up.
            if (MonitorContactDown != null)
                MonitorContactDown(w, contactId, pt, size);
        }

        public override void InsertMonitorMoveEvent(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorContactMove != null)
                MonitorContactMove(w, contactId, pt, size);
        }

        public override void InsertMonitorUpEvent(Window w, int contactId, Point pt, Size size)
        {
            if (MonitorContactUp != null)
                MonitorContactUp(w, contactId, pt, size);
        }
    }
}
