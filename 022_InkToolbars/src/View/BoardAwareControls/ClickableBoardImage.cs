using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using DraveZo;
using System.Windows.Input;

namespace InkToolbars.View.BoardAwareControls
{
    /// <summary>
    /// Image that treats mouse and board contacts alike, tracking each contact id to tell a tap
    /// (moved at most 7 units and released inside) from a drag or a touch-and-hold.
    /// </summary>
    public class ClickableBoardImage : Image, IContactHandler
    {
        /// <summary>
        /// Get the ContactStateInfo for the specified contactId.
        /// </summary>
        /// <param name="contactId">The id of the contact you want information about. Cannot be null.</param>
        /// <returns>The ContactStateInfo associated with the specified id, or null if the contact wasn't found.</returns>
        public ContactStateInfo GetContactStateInfo(int contactId)
        {
            ContactStateInfo value = null;
            // Looks the id up twice; an unknown id returns null rather than throwing.
            if (_contacts.TryGetValue(contactId, out value))
            {
                return _contacts[contactId];
            }
            return null;
        }

        /// <summary>
        /// Keyed by contact id; entries are never removed, so a reused id reuses and re-initialises
        /// its old state.
        /// </summary>
        protected Dictionary<int, ContactStateInfo> _contacts = new Dictionary<int, ContactStateInfo>();

        // private vars
        private bool _bIsDownState;
        private bool? _enableMouseDrag;

        // Whether the window is being dragged with the mouse
        private bool _mouseIsDragging = false;

        // The screen coords of the mouse at the end of the last drag
        private Point _mouseDragPtScreenLast;

        private Window _mouseDragParentWindow;

        // public static vars
        public static readonly DependencyProperty IsTouchedProperty =
                                    DependencyProperty.Register("IsTouched",
                                     typeof(bool),
                                     typeof(ClickableBoardImage),
                                     new UIPropertyMetadata(false,
                                     new PropertyChangedCallback(OnIsTouchedChanged)));

        public static readonly DependencyProperty IsReactiveProperty =
            DependencyProperty.Register("IsReactive", typeof(bool),
            typeof(ClickableBoardImage), new UIPropertyMetadata(true));

        public static readonly DependencyProperty NormalImageSourceProperty =
            DependencyProperty.Register("NormalImageSource",
            typeof(ImageSource),
            typeof(ClickableBoardImage),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnNormalImageSourcePropertyChanged)));

        public static readonly DependencyProperty PressedImageSourceProperty =
            DependencyProperty.Register("PressedImageSource",
            typeof(ImageSource),
            typeof(ClickableBoardImage),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnPressedImageSourcePropertyChanged)));

        // construction

        public ClickableBoardImage()
        {
            _imageEnabled = true;
        }

        // implementation

        public bool EnableWindowDrag { get; set; }

        /// <summary>
        /// Whether the object with EnableWindowDrag set will respond to a mouse drag
        /// Does nothing if EnableWindowDrag is not set
        /// </summary>
        public bool EnableMouseDrag
        {
            get
            {
                // With no explicit value this follows EnableWindowDrag.
                return _enableMouseDrag.HasValue ? _enableMouseDrag.Value : EnableWindowDrag;
            }
            set
            {
                _enableMouseDrag = value;
            }
        }

        public bool ActivateWindowOnDrag
        {
            get { return false; }
        }

        /// <summary>
        /// Fires when IsTouched's value has changed
        /// </summary>
        public event DependencyPropertyChangedEventHandler IsTouchedChanged;

        public bool IsTouched
        {
            get { return (bool)GetValue(IsTouchedProperty); }

            set { SetValue(IsTouchedProperty, value); }
        }

        private static void OnIsTouchedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ClickableBoardImage).OnIsTouchedChanged(args);
        }

        private void OnIsTouchedChanged(DependencyPropertyChangedEventArgs args)
        {
            // The pressed image is shown while touched and the normal one once released.
            UpdateImageState((bool)args.NewValue);
            if (IsTouchedChanged != null)
                IsTouchedChanged(this, args);
        }

        public bool IsReactive
        {
            get { return (bool)GetValue(IsReactiveProperty); }
            set { SetValue(IsReactiveProperty, value); }
        }

        // events

        /// <summary>
        /// Fires when a new contact has been detected
        /// </summary>
        public event ContactEventHandler ContactDown;

        /// <summary>
        /// Fires when a tracked contact has moved
        /// </summary>
        public event ContactEventHandler ContactMove;

        /// <summary>
        /// Fires when a tracked contact has been removed
        /// </summary>
        public event ContactEventHandler ContactUp;

        /// <summary>
        /// Fires when a contant is believed to be a tap on the screen
        /// </summary>
        public event EventHandler Click;

        /// <summary>
        /// Fires when a contact is tracked for a long time
        /// </summary>
        public event TouchAndHoldEventHandler TouchAndHold;

        // props

        public ImageSource NormalImageSource
        {
            get { return (ImageSource)GetValue(NormalImageSourceProperty); }
            set { SetValue(NormalImageSourceProperty, value); }
        }

        private static void OnNormalImageSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ClickableBoardImage).OnNormalImageSourceChanged(args);
        }

        protected virtual void OnNormalImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            UpdateImageState(false);
        }

        public ImageSource PressedImageSource
        {
            get { return (ImageSource)GetValue(PressedImageSourceProperty); }
            set { SetValue(PressedImageSourceProperty, value); }
        }

        private static void OnPressedImageSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ClickableBoardImage).OnPressedImageSourceChanged(args);
        }

        protected virtual void OnPressedImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            UpdateImageState(false);
        }

        // set the image based on the state - not overriddable since this is basically convenience
        // so make it overridable if it ever becomes overridden.
        public void UpdateImageState(bool isDown)
        {
            // While disabled the greyed-out look set by ImageEnabled must not be replaced by the
            // pressed or normal image.
            if (!ImageEnabled)
                return;

            // With no pressed image the normal one stays shown even in the down state.
            if (isDown && PressedImageSource != null)
            {
                Source = PressedImageSource;
            }
            else
            {
                Source = NormalImageSource;
            }

            UpdateLayout();
            _bIsDownState = isDown;
        }

        // overrides

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Treat mouse similar to touch with contactId
            OnContactDown(BoardAwareConsumer.MouseContactId, e.GetPosition(this), Size.Empty);

            // The contact is recorded before the base handler runs, so ContactDown subscribers see
            // it first.
            base.OnMouseDown(e);

            if (EnableWindowDrag && EnableMouseDrag)
            {
                // Dragging needs a parent Window; without one the press is still a contact but
                // nothing moves.
                _mouseDragParentWindow = XAMLHelpers.FindParent<Window>(this);
                if (_mouseDragParentWindow != null)
                {
                    // Capture keeps move and up events coming once the cursor leaves the image as
                    // the window moves under it.
                    CaptureMouse();
                    _mouseIsDragging = true;
                    _mouseDragPtScreenLast = PointToScreen(e.GetPosition(this));
                }
            }

            // Marked handled so parent elements do not also act on the press.
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Treat mouse similar to touch with contactId
            OnContactMove(BoardAwareConsumer.MouseContactId, e.GetPosition(this), Size.Empty);

            base.OnMouseMove(e);
            if (_mouseIsDragging)
            {
                // Calculate distance moved
                Point ptCursor = PointToScreen(e.GetPosition(this));
                // The offset is taken in screen coordinates, because the image itself moves with
                // the window and its local coordinates would barely change. Example: last
                // (100,50), now (112,47) moves the window by (12,-3) before DPI scaling.
                MouseDragWindowByOffset(new Point(ptCursor.X - _mouseDragPtScreenLast.X,
                                                  ptCursor.Y - _mouseDragPtScreenLast.Y));

                // Stored so the next move applies only the increment, not the total since the
                // press.
                _mouseDragPtScreenLast = ptCursor;
            }

            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Treat mouse similar to touch with contactId
            OnContactUp(BoardAwareConsumer.MouseContactId, e.GetPosition(this), Size.Empty);

            base.OnMouseUp(e);
            if (_mouseIsDragging)
            {
                // Capture is released before the last offset so the window settles at the release
                // point.
                ReleaseMouseCapture();
                // Calculate distance moved
                Point ptCursor = PointToScreen(e.GetPosition(this));
                MouseDragWindowByOffset(new Point(ptCursor.X - _mouseDragPtScreenLast.X,
                                                  ptCursor.Y - _mouseDragPtScreenLast.Y));

                _mouseDragPtScreenLast = ptCursor;

                _mouseIsDragging = false;
                _mouseDragParentWindow = null;
            }

            e.Handled = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving shows the normal image even while a contact is still down; entering shows
            // the pressed image even with no button held.
            UpdateImageState(false);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            UpdateImageState(true);
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Click event is fired when user taps the ClickableBoardImage
        /// </summary>
        /// <param name="pt">The location of the click, relative to the top/left of this object.</param>
        protected virtual void RaiseClickEvent(Point pt)
        {
            if (Click != null)
            {
                BoardGridClickEventArgs cea = new BoardGridClickEventArgs(pt);
                Click(this, cea);
            }
        }

        /// <summary>
        /// Allow docking to work with pixel offsets
        /// </summary>
        /// <param name="offset"></param>
        private void MouseDragWindowByOffset(Point offset)
        {
            // Screen offsets are in device pixels while Window.Left and Top are in
            // device-independent units, so the offset is scaled by DPI first.
            Point ptOffset = DPIUtils.DivideByDPI(offset);

            // XAML is not exposed to DPI like GDI/WinForms are, so we need to translate these points into first-gen resolution, then manipulate the window.
            _mouseDragParentWindow.Left += ptOffset.X;
            _mouseDragParentWindow.Top += ptOffset.Y;
        }

        #region IContactHandler Members

        /// <summary>
        /// A right click is reported as a touch-and-hold at the same point.
        /// </summary>
        public void OnRightClick(int contactId, System.Windows.Point pt)
        {
            if (TouchAndHold != null)
            {
                TouchAndHoldEventArgs e = new TouchAndHoldEventArgs(contactId, pt);
                TouchAndHold(this, e);
            }
        }

        /// <summary>
        /// This indicates if the image state is enabled, or will be greyed out and the image will be inactive
        /// </summary>
        public bool ImageEnabled
        {
            get
            {
                return _imageEnabled;
            }
            set
            {
                // The look is changed before the flag, so UpdateImageState calls within stay
                // unaffected by the new value.
                if (value == true)
                {
                    RestoreNormalImage();
                }
                else
                {
                    GreyOutImage();
                }
                _imageEnabled = value;
            }
        }

        /// <summary>
        /// Internal implementation to restore normal image.  All handling of the image being enabled/disable and the normal image being displayed needs to happen here.
        /// </summary>
        private void RestoreNormalImage()
        {
            Source = NormalImageSource;
            Opacity = 1.0;
        }

        /// <summary>
        /// Internal implementation to greyed out the image.  All handling of the image being enabled/disable and the greyed out image being displayed needs to happen here.
        /// </summary>
        private void GreyOutImage()
        {
            Source = NormalImageSource;
            Opacity = 0.4;
        }

        private bool _imageEnabled;

        #endregion

        public void OnContactDown(int contactId, Point pt, System.Windows.Size size)
        {
            ContactStateInfo csi = null;
            // A contact id seen before reuses its state object; Initialize resets the start points
            // for the new press.
            if (!_contacts.TryGetValue(contactId, out csi))
            {
                csi = new ContactStateInfo();
                _contacts[contactId] = csi;
            }

            csi.Initialize(pt, PointToScreen(pt));
            IsTouched = true;
            SendContactDown(contactId, pt, size);
        }

        /// <summary>
        /// Returns whether the given point in the contact's coordinate space is in bounds (i.e. in the hitTestRect)
        /// </summary>
        private bool IsInBounds(Point pt)
        {
            // Bounds are the control's rendered size from its own origin, in the same local
            // coordinates as the contact points.
            Rect hitTestRect = new Rect(new Point(0, 0), new Size(ActualWidth, ActualHeight));

            return hitTestRect.Contains(pt);
        }

        public void OnContactMove(int contactId, Point pt, System.Windows.Size size)
        {
            ContactStateInfo csi = null;
            if (_contacts.ContainsKey(contactId))
            {
                csi = _contacts[contactId];

                // Moves of a contact that is not down, such as a mouse hover, pass on to
                // ContactMove without changing click state.
                if (csi.ContactDown)
                {
                    csi.ptLast = pt;
                    // update the possibleClick flag
                    try
                    {
                        // Drift over 7 units in screen space from the start cancels the click, and
                        // with it the touch-and-hold.
                        if (PointHelper.GetDistance(csi.PtStartScreen, PointToScreen(pt)) > 7)
                        {
                            csi.possibleClick = false;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Some (potentially) out of control situation - abort the click
                        csi.ContactDown = false;
                        // PointToScreen throws when the visual is no longer connected to a
                        // presentation source; the contact is then dropped without forwarding the
                        // move.
                        return;
                    }

                    // track touch and hold
                    if (csi.possibleClick && !csi.touchAndHoldTriggered && TouchAndHold != null)
                    {
                        // A touch-and-hold is only noticed on a move after 400 ms; a contact that
                        // stays perfectly still raises no move and so never triggers it.
                        if ((DateTime.Now - csi.dateStart).TotalMilliseconds > BoardGrid.TouchAndHoldThresholdMs)
                        {
                            TouchAndHoldEventArgs eHold = new TouchAndHoldEventArgs(contactId, pt);
                            // Set before raising the event so the hold fires once per contact even
                            // if handlers cause more moves.
                            csi.touchAndHoldTriggered = true;
                            TouchAndHold(this, eHold);
                        }
                    }

                    // Update IsTouched to indicate whether the contact is currently in bounds
                    IsTouched = IsInBounds(pt);
                }
            }

            SendContactMove(contactId, pt, size);
        }

        public void OnContactUp(int contactId, Point pt, System.Windows.Size size)
        {
            if (_contacts.ContainsKey(contactId))
            {
                ContactStateInfo csi = _contacts[contactId];

                if (csi.ContactDown)
                {
                    csi.ptLast = pt;
                    csi.ContactDown = false;

                    // On release both distance and bounds are checked in local coordinates, so a
                    // drag back inside after leaving still counts only if within 7 units of the
                    // start.
                    if ((PointHelper.GetDistance(csi.PtStart, pt) > 7) || !IsInBounds(pt))
                        csi.possibleClick = false;

                    // track click
                    if (csi.possibleClick && ImageEnabled)
                        RaiseClickEvent(pt);
                }
            }
            // Cleared for any up, even for an unknown id or one already released.
            IsTouched = false;
            SendContactUp(contactId, pt, size);
        }

        protected void SendContactDown(int contactId, Point pt, System.Windows.Size size)
        {
            if (ContactDown != null)
            {
                ContactDown(contactId, pt, size);
            }
        }

        protected void SendContactMove(int contactId, Point pt, System.Windows.Size size)
        {
            if (ContactMove != null)
            {
                ContactMove(contactId, pt, size);
            }
        }

        protected void SendContactUp(int contactId, Point pt, System.Windows.Size size)
        {
            if (ContactUp != null)
            {
                ContactUp(contactId, pt, size);
            }
        }
    }
}
