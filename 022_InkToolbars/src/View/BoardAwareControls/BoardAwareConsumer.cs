/*
 * Routes board contacts for one WPF window. The constructor registers the window with the SBSDK
 * connector through a BoardToolbarConsumer, which calls back ContactDown, ContactMove and
 * ContactUp. On down, the point is hit-tested and the nearest IContactHandler, if any, is stored
 * per contact id in _redirectionState. Later move and up calls for that id go to the same handler,
 * which may also drag the window through a per-contact DragState. Contacts that hit no handler are
 * marked for mouse proxying, which sends synthetic mouse input only after AllowProxyToMouse has
 * been called. Down always raises its Monitor event, while move and up raise theirs only for ids
 * that already have state.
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
	public class BoardAwareConsumer : ToolbarConsumer
	{
		#region  Members

        /// <summary>
        /// Stores the special device ID given to us by SBSDK for mouse messages
        /// </summary>
        public const int MouseContactId = -5;

        /// <summary>
        /// Monitor events let listeners observe contacts without taking part in routing. The
        /// InsertMonitor*Event methods below raise the same events for callers that supply their
        /// own window and point.
        /// </summary>
        public override event DraveZo.MonitorTouchEventHandler MonitorContactDown;
        public override event DraveZo.MonitorTouchEventHandler MonitorContactMove;
        public override event DraveZo.MonitorTouchEventHandler MonitorContactUp;
        
	    private BoardToolbarConsumer _consumer;
		private SBSDKConnector _connector;
        private Window _window;
		/// <summary>
		/// Holds, per contact id, the handler that received the down or the flag that the contact
		/// is proxied to the mouse. Entries are created on down and never removed; ContactUp calls
		/// Reset on them instead.
		/// </summary>
		private Dictionary<int, RedirectionState> _redirectionState = new Dictionary<int, RedirectionState>();
        /// <summary>
        /// Window-drag state per contact id, created lazily by GetDragState.
        /// </summary>
        private Dictionary<int, DragState> _dragStates = new Dictionary<int, DragState>();
        /// <summary>
        /// Off by default, so unhandled contacts are only marked for proxying and no mouse input is
        /// sent.
        /// </summary>
        private bool _allowProxyToMouse = false;
        private double _totalOffset;
		#endregion

		#region  Constructors

		public BoardAwareConsumer(Window window, SBSDKConnector connector) : this(window, connector, null)
		{
		}

        public BoardAwareConsumer(Window window, SBSDKConnector connector, SBSDKConsumer consumer)
		{
            // Wraps the optional existing consumer together with this object's three contact
            // callbacks, so the connector's contact messages for the window reach ContactDown,
            // ContactMove and ContactUp.
            _consumer = new BoardToolbarConsumer(consumer, 
                new SBSDKConsumer.ContactConsumerDelegate(ContactDown), 
                new SBSDKConsumer.ContactConsumerDelegate(ContactMove), 
                new SBSDKConsumer.ContactConsumerDelegate(ContactUp));

            _connector = connector;
			_window = window;
			// EnsureHandle creates the native window handle if the window has not been shown yet,
			// so registration can happen before Show.
			IntPtr ptr = new WindowInteropHelper(window).EnsureHandle();
            // Registers the handle for raw contacts and all gestures.
            connector.RegisterWindow(_consumer, ptr.ToInt32(), true, SBSDKWindowContactProperties.WCP_RAWCONTACTS, SBSDKWindowGestureProperties.WGP_ALLGESTURES);
		}

		#endregion

		#region  Properties

		/// <summary>
		/// This consumer will work with consumers that already exist on the window
		/// This returns the Genric Consumer that was created for this window to and was passed
		///    to the Connector used in the RegisterWindow call
		/// </summary>
        public GenericConsumer Consumer
		{
			get { return _consumer; }
		}

        /// <summary>
        /// This is a one-way switch; no shown member turns proxying back off.
        /// </summary>
        public void AllowProxyToMouse()
        {
            _allowProxyToMouse = true;
        }

		#endregion

		#region  Methods

        /// <summary>
        /// Creates the state on first use, so callers get an instance for any contact id.
        /// </summary>
        private DragState GetDragState(int contactId)
        {
            if (!_dragStates.ContainsKey(contactId))
                _dragStates[contactId] = new DragState();
            return _dragStates[contactId];
        }

		/// <summary>
		/// Passes the raw point through DPIUtils.DivideByDPI, raises MonitorContactDown, then
		/// hit-tests the window. It always returns false, whether the contact went to a handler or
		/// to mouse proxying.
		/// </summary>
		public bool ContactDown(Int32 hWnd, Int32 contactId, Point ptRaw, Size size)
		{
            // A contact id seen before reuses its existing state object.
            if (!this._redirectionState.ContainsKey(contactId))
                this._redirectionState[contactId] = new RedirectionState();

            RedirectionState redirection = this._redirectionState[contactId];

            Point pt = DPIUtils.DivideByDPI(ptRaw);

            this.RaiseMonitorDownEvent(_window, contactId, pt, size);

			IInputElement inputElement = _window.InputHitTest(pt);
            if (inputElement != null)
            {
                DependencyObject dependencyObject = inputElement as DependencyObject;
                if (dependencyObject != null)
                {
                    // A hit on a non-visual element, such as a ContentElement, is replaced by its
                    // logical parent before the ancestor search for a handler.
                    if (!(dependencyObject is System.Windows.Media.Visual || dependencyObject is System.Windows.Media.Media3D.Visual3D))
                        dependencyObject = System.Windows.LogicalTreeHelper.GetParent(dependencyObject);

                    // FIND A CONTACT HANDLER

                    IContactHandler contactHandler = inputElement as IContactHandler;
					// The hit element itself wins if it is a handler; otherwise the nearest
					// handler ancestor is used.
					if (contactHandler == null)
                        contactHandler = ContactStateInfo.FindContactHandlerParent(dependencyObject);

					if (contactHandler != null)
					{
                        // The handler gets the point in its own coordinates. It is remembered so
                        // that move and up for this id reach it without a new hit test.
                        contactHandler.OnContactDown(contactId, this._window.TranslatePoint(pt, contactHandler as UIElement), size);
						redirection.contactHandler = contactHandler;

                        // Brings the window to the foreground when the handler asks for activation
                        // on touch.
                        if (contactHandler.ActivateWindowOnDrag)
                        {
                            IntPtr ptr = new WindowInteropHelper(this._window).EnsureHandle();
                            NativeInteropHelpers.ForceWindowIntoForeground(ptr, null);
                        }

                        if (contactHandler.EnableWindowDrag)
                        {
                            // The drag starts from the screen-space point with the board's
                            // pixels-per-centimetre. For the mouse contact id this density is 0.
                            GetDragState(contactId).StartDrag(_window.PointToScreen(pt), GetCalculatedBoardPixelDensity(contactId, this._connector));
                        }

                        return false;
					}
                }
			}

            // This is reached only when no handler was found. The left-button press is sent at the
            // screen point only if AllowProxyToMouse was called.
            redirection.proxyToMouse = true;
            if (redirection.proxyToMouse && this._allowProxyToMouse)
                SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MouseEventFlagLeftDown,
                    _window.PointToScreen(pt));
			return false;
		}
        
		/// <summary>
		/// Returns true only when the id has no state from a down, or when its state holds neither
		/// a handler nor the proxy flag. Handled or proxied moves return false.
		/// </summary>
		public bool ContactMove(Int32 hWnd, Int32 contactId, Point ptRaw, Size size)
		{
			if (this._redirectionState.ContainsKey(contactId))
			{
                Point pt = DPIUtils.DivideByDPI(ptRaw);

                this.RaiseMonitorMoveEvent(_window, contactId, pt, size);
				RedirectionState redirection = this._redirectionState[contactId];

                if (redirection != null && redirection.contactHandler != null)
				{
                    redirection.contactHandler.OnContactMove(contactId, _window.TranslatePoint(pt, redirection.contactHandler as UIElement), size);

                    if (redirection.contactHandler.EnableWindowDrag)
                    {
                        var dragState = GetDragState(contactId);
                        // If the down did not start a drag, one is started here with a fixed
                        // density.
                        if (!dragState.IsDragging)
                            dragState.StartDrag(_window.PointToScreen(pt), 13.45d);

                        Point cp;
                        // The point from ContinueDrag goes through DivideByDPI and is added to the
                        // window position, so the window follows the contact. For example, an
                        // offset of (10, -4) moves Left by 10 and Top by -4.
                        if (dragState.IsDragging && dragState.ContinueDrag(_window.PointToScreen(pt), out cp) && dragState.DidDrag)
                        {
                            cp = DPIUtils.DivideByDPI(cp);
                            _totalOffset += cp.X;
                            _window.Left += cp.X;
                            _window.Top += cp.Y;
                        }
                    }

                    return false;
				}
                    
                // Proxied contacts produce mouse moves only while proxying is allowed, but they
                // return false either way.
                if (redirection.proxyToMouse)
				{
                    if (this._allowProxyToMouse)
                        SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MouseEventFlagMouseMove, 
                            _window.PointToScreen(pt));
					return false;
				}
			}
			
            return true;
		}

		/// <summary>
		/// Mirrors ContactMove. Handled and proxied ups return false and reset the contact's state;
		/// ids without state, or with neither a handler nor the proxy flag, return true without a
		/// reset.
		/// </summary>
		public bool ContactUp(Int32 hWnd, Int32 contactId, Point ptRaw, Size size)
		{
			// Cleared on every up, for any contact id, before the id check.
			_totalOffset = 0.0;
			
            if (this._redirectionState.ContainsKey(contactId))
			{
                Point pt = DPIUtils.DivideByDPI(ptRaw);
                
                this.RaiseMonitorUpEvent(_window, contactId, pt, size);
				RedirectionState redirection = this._redirectionState[contactId];

                if (redirection != null && redirection.contactHandler != null)
				{
                    redirection.contactHandler.OnContactUp(contactId, _window.TranslatePoint(pt, redirection.contactHandler as UIElement), size);

                    if (redirection.contactHandler != null && redirection.contactHandler.EnableWindowDrag)
                    {
                        var dragState = GetDragState(contactId);
                        if (dragState.IsDragging)
                            dragState.EndDrag();
                    }

                    // The state entry is kept and reset, not removed, so the next down with this
                    // id reuses it.
                    redirection.Reset();
                    return false;
				}
                    
                if (redirection.proxyToMouse)
				{
                    if (this._allowProxyToMouse)
                        SendInputUtils.DoSendMouseInput(SendInputUtils.MouseEventFlags.MouseEventFlagLeftUp, 
                            _window.PointToScreen(pt));
                    redirection.Reset();
					return false;
				}
			}
            return true;
		}

        /// <summary>
        /// Gives pixels per centimetre for the board that produced the contact: board rectangle
        /// width divided by board width in cm. For example, a 1920-pixel-wide rectangle and 160 cm
        /// give 12. Returns 0 for the mouse contact id, a null connector, a zero board width, or an
        /// empty or zero-width rectangle.
        /// </summary>
        public static double GetCalculatedBoardPixelDensity(int contactId, SBSDKConnector connector)
		{
            double result = 0.0;

            if (contactId != BoardAwareConsumer.MouseContactId && connector != null)
			{
                BoardInfo boardInfo = BoardInfo.GetInstance();

                int nBoardID = connector.GetBoardIdFromPointerId(contactId);

                double boardWidthCM = boardInfo.GetBoardWidthCM(nBoardID);
                Rect boardRect = RectHelpers.RectFromRectangle(boardInfo.GetBoardRect(nBoardID, false));

                if (boardWidthCM != 0 && boardRect.IsEmpty == false && boardRect.Width > 0.0)
                    result = boardRect.Width / boardWidthCM;
			}

			return result;
		}

        /// <summary>
        /// The raise helpers check for subscribers first, so raising with no listeners does
        /// nothing.
        /// </summary>
        private void RaiseMonitorDownEvent(Window w, int contactId, Point pt, Size size)
        {
            if (this.MonitorContactDown != null)
                this.MonitorContactDown(w, contactId, pt, size);
        }

        private void RaiseMonitorMoveEvent(Window w, int contactId, Point pt, Size size)
        {
            if (this.MonitorContactMove != null)
                this.MonitorContactMove(w, contactId, pt, size);
        }

        private void RaiseMonitorUpEvent(Window w, int contactId, Point pt, Size size)
        {
            if (this.MonitorContactUp != null)
                this.MonitorContactUp(w, contactId, pt, size);
        }

        public override void InsertMonitorDownEvent(Window w, int contactId, Point pt, Size size)
        {
            this.RaiseMonitorDownEvent(w, contactId, pt, size);
        }

        public override void InsertMonitorMoveEvent(Window w, int contactId, Point pt, Size size)
        {
            this.RaiseMonitorMoveEvent(w, contactId, pt, size);
        }

        public override void InsertMonitorUpEvent(Window w, int contactId, Point pt, Size size)
        {
            this.RaiseMonitorUpEvent(w, contactId, pt, size);
        }

		#endregion
	}
}
