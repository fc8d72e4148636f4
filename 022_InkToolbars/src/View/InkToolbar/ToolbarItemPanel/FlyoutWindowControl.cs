/*
 * Owns a single popout window that shows a panel above a toolbar element and keeps it placed as
 * things move. SetHelper creates that window and must be called before any show or update.
 * ShowOrHidePopout finds the top-centre of the attachment element on screen, sizes the panel, and
 * then either toggles the popout off or shows the new content there. While the popout is shown,
 * its offset from the owner window is stored and reapplied whenever the owner moves. A touch
 * outside both the popout and the attachment element hides it. A separate flag lets a capture hide
 * the popout and later restore it without clearing the owner's pin state.
 */
namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DraveZo;
    using SMARTInkWindowTracker;
    using RalsaTra;
    using InkToolbars.Events;
    using InkToolbars.View.InkToolbar.Components;

    internal class FlyoutWindowControl : UserControl
    {
        // forwards the monitor down event of the popout window
        internal event MonitorTouchEventHandler MonitorTouchDown;
        
        /// <summary>
        /// Created by SetHelper and reset to null when the window closes. ShowPopout and
        /// UpdatePopout use it directly, so SetHelper must run before them.
        /// </summary>
        private PenSelectionPanel.PopoutMenuWindow _popoutWindow;
        /// <summary>
        /// Offset of the popout's top-left from the owner window's top-left. It is recorded after
        /// each show or update and reapplied when the owner moves.
        /// </summary>
        private Point? _previousLocation = null;

        private IOverlayHelper _helper;
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;
        private FrameworkElement _attachmentElement;
        /// <summary>
        /// Top-centre of the attachment element in screen coordinates, passed through
        /// DPIUtils.DivideByDPI.
        /// </summary>
        private Point _attachPt;

        /// <summary>
        /// True while the popout is hidden for a capture. It keeps IsVisibleChanged from clearing
        /// the pin flag and lets PanelShowing reopen the popout.
        /// </summary>
        private bool _bHidingForCapture;

        // Event to fire when the toolbar window needs to be resized
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;

        #region Public functions

        public Point AttachPt
        {
            get
            {
                return _attachPt;
            }
        }

        public PenSelectionPanel.PopoutMenuWindow PopoutWindow
        {
            get
            {
                return this._popoutWindow;
            }
        }

        /// <summary>
        /// Update Component Size
        /// </summary>
        /// <param name="dispUtils">Display utilities</param>
        /// <param name="size">Tool bar size</param>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // These are stored even before the window exists, so that SetHelper can apply them
            // when it creates the window.
            _dispUtils = dispUtils;
            _size = size;

            if (_popoutWindow != null)
            {
                this._popoutWindow.CloseButtonMargin = new Thickness((double)dispUtils.GetResource(size, "pensPanelMarginSize"));
                this._popoutWindow.UpdateComponentSize(dispUtils, size);
            }
        }

        /// <summary>
        /// Shows the desired popout or hides it if it is already visible and attached to the element
        /// </summary>
        /// <param name="attachElement">Element to attach to</param>
        /// <param name="el">Content to display</param>
        public void ShowOrHidePopout(FrameworkElement attachElement, PenSelectionPanel.IPopoutPanel el)
        {
            _attachmentElement = attachElement;

            var attachWindow = Window.GetWindow(attachElement);

            // The attachment point is the horizontal centre of the element's top edge; a 40-wide
            // element gives the local point (20, 0).
            _attachPt = new Point(attachElement.ActualWidth / 2, 0);
            _attachPt = attachElement.PointToScreen(_attachPt);


            var l = new Point(0, 0);
            // This is the screen distance from the owner window's origin to the attachment point;
            // e.g. a point at x 520 with the window at 400 gives 120 before scaling.
            double xOffset = _attachPt.X - attachWindow.PointToScreen(l).X;

            _attachPt = DPIUtils.DivideByDPI(_attachPt);
            xOffset = xOffset/DPIUtils.DPIX;

            el.AttachmentPointOffset = xOffset;

            var sizingComponent = el as ISizingComponent;
            if(sizingComponent != null)
            {
                // Sizing is applied before the panel is shown. For FavoriteToolPanel this also
                // clears the previous pick.
                sizingComponent.UpdateComponentSize(this._dispUtils, this._size);
            }

            this.ShowPopout(attachWindow, _attachPt, el);
        }

        public void HidePopout()
        {
            if (this._popoutWindow != null && this._popoutWindow.IsVisible)
            {
                this._popoutWindow.Hide();
               
            }

        }

        /// <summary>
        /// Moves an already shown popout to the element's current top-centre and records the new
        /// offset. It returns early once the element is no longer connected to a presentation
        /// source.
        /// </summary>
        public void UpdatePopout()
        {
            // Exit fast if things have been closed
            if (_attachmentElement == null || PresentationSource.FromVisual(_attachmentElement) == null)
            {
                return;
            }

            _attachPt = new Point(_attachmentElement.ActualWidth / 2, 0);
            _attachPt = _attachmentElement.PointToScreen(_attachPt);

            _attachPt = DPIUtils.DivideByDPI(_attachPt);

            _popoutWindow.UpdateWindowPosition(_attachPt);

            var attachWindow = System.Windows.Window.GetWindow(_attachmentElement);
            // Re-recording the offset keeps later owner moves from snapping the popout back to its
            // old position.
            _previousLocation = new Point(_popoutWindow.Left - attachWindow.Left, _popoutWindow.Top - attachWindow.Top);

            if (this.NeedToolbarWindowResized != null)
            {
                this.NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true, false));
            }
        }

        public bool IsPopoutShowing
        {
            get
            {
                return this._popoutWindow != null && this._popoutWindow.IsVisible;
            }
        }

        /// <summary>
        /// Sets the overlay helper and creates the popout window
        /// </summary>
        /// <param name="helper">Overlay helper</param>
        /// <param name="displayId">Display identifier</param>
        public void SetHelper(IOverlayHelper helper, string displayId)
        {
            this._helper = helper;
            this._popoutWindow = new PenSelectionPanel.PopoutMenuWindow(helper, displayId);
            this._popoutWindow.ContentMarginOverride = new GridLength(2);
            this._popoutWindow.MonitorContactDown += this._popoutWindow_MonitorContactDown;

            // If sizes were given before the window existed, they are applied now; otherwise
            // UpdateComponentSize applies them later.
            if (this._dispUtils != null)
            {
                this._popoutWindow.UpdateComponentSize(this._dispUtils, this._size);
            }

            this._popoutWindow.Closed += this._popoutWindow_Closed;
            this._popoutWindow.IsVisibleChanged += this._popoutWindow_IsVisibleChanged;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Shows or updates the popout panel
        /// </summary>
        /// <param name="w">Attached window</param>
        /// <param name="ptTarget">Point to attach to</param>
        /// <param name="el">Panel to display</param>
        private void ShowPopout(System.Windows.Window w, Point ptTarget, PenSelectionPanel.IPopoutPanel el)
        {
            // A visible popout is always hidden first. If it already holds this panel, the call
            // ends there, so a second press on the same element closes it; a different panel
            // replaces the content instead.
            if (this._popoutWindow.IsVisible || el == null)
            {
                this.HidePopout();
                if (w != null)
                {
                    w.LocationChanged -= this.ParentWindow_LocationChanged;
                }

                if (this._popoutWindow.ContentElement == el)
                {
                    // Toggling the popout.  No need to show
                    return;
                }
            }

            // Making the toolbar window the owner keeps the popout above it, and the popout is
            // minimized along with it.
            this._popoutWindow.Owner = w;
            this._popoutWindow.SetContentPanel(ptTarget, el);
            if (w != null)
            {
                Pin.SetPinFlyoutOpen(w);
                // Detaching before attaching keeps a single LocationChanged subscription across
                // repeated shows.
                w.LocationChanged -= this.ParentWindow_LocationChanged;
                w.LocationChanged += this.ParentWindow_LocationChanged;
            }


            this._popoutWindow.Show();

            el.Showing();

            // The offset is taken after Show, when the window's Left and Top reflect the placement
            // made by SetContentPanel.
            _previousLocation = new Point(_popoutWindow.Left - w.Left, _popoutWindow.Top - w.Top);
            // Alert the parent toolbar window that the window has been resized.
            if (this.NeedToolbarWindowResized != null)
            {
                this.NeedToolbarWindowResized(this, new ToolbarWindowResizingEventArgs(true, false));
            }
        }

        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            var w = sender as System.Windows.Window;
            if (this._popoutWindow != null && this._popoutWindow.IsVisible)
            {

                // The offset is null until the first show, so owner moves before that leave the
                // popout where it is.
                if (this._previousLocation != null && this._previousLocation.HasValue)
                {
                    this._popoutWindow.Left = w.Left + this._previousLocation.Value.X;
                    this._popoutWindow.Top = w.Top + this._previousLocation.Value.Y;
                }
            }
        }


        /// <summary>
        /// Hides the Popout
        /// </summary>
        internal void PanelHiding(bool bHidingForCapture = false)
        {
            if (this._popoutWindow != null && this._popoutWindow.IsVisible)
            {
                // The flag is recorded only when a visible popout is actually hidden, so
                // PanelShowing never reopens a popout that was not shown.
                _bHidingForCapture = bHidingForCapture;
                var panelElement = this._popoutWindow.ContentElement as PenSelectionPanel.IPopoutPanel;
                if (panelElement != null)
                {
                    panelElement.PanelHiding();
                }
				this.HidePopout();
            }
            else 
            {
                // A normal hide of a hidden popout clears the capture flag. A capture hide of a
                // hidden popout leaves the flag as it was.
                if (!bHidingForCapture)
                {
                     _bHidingForCapture = bHidingForCapture;
                }
            }
        }
     
		internal void PanelShowing()
        {
            // The flag is cleared before Show, so a later hide without capture is treated
            // normally.
            if (this._popoutWindow != null && _bHidingForCapture == true)
            {
                _bHidingForCapture = false;
                this._popoutWindow.Show();
            }
        }

        /// <summary>
        /// pt is in w's coordinates and is translated into each window before hit testing. Touches
        /// on the attachment element or its descendants are ignored, so that element's own press
        /// can toggle through ShowOrHidePopout rather than being hidden here and then shown again.
        /// </summary>
        internal void WindowContactDown(Window w, int contactId, Point pt, System.Windows.Size size)
        {
            if (w != null && this._popoutWindow != null && this._popoutWindow.IsVisible)
            {
                var translatedPoint = w.TranslatePoint(pt, this._popoutWindow);
                bool bInPopup = false;
                
                if (this._popoutWindow.InputHitTest(translatedPoint) != null)
                {
                    bInPopup = true;
                }

                if (!bInPopup && _attachmentElement != null)
                {
                    var attachedWindow = System.Windows.Window.GetWindow(_attachmentElement);
                    if (attachedWindow != null)
                    {
                        translatedPoint = w.TranslatePoint(pt, attachedWindow);

                        var element = attachedWindow.InputHitTest(translatedPoint) as DependencyObject;

                        if (element != null && ParentMatch(_attachmentElement, element))
                        {
                            return;
                        }
                    }

                    // Called without the capture flag, so the hide also clears the pin flag
                    // through IsVisibleChanged.
                    this.PanelHiding();
                }
            }
        }

        /// <summary>
        /// Determines if the target matches child or any if its parents
        /// </summary>
        /// <param name="target">Target to attach to</param>
        /// <param name="child">Dependency object to check</param>
        /// <returns>True when match is found.  False otherwise</returns>
        private bool ParentMatch(DependencyObject target, DependencyObject child)
        {
            // Walks up the visual tree until it reaches target, or until it runs out of parents.
            // The child itself is compared with target first, then its ancestors.
            if (child == null)
            {
                return false;
            }

            if (target == child)
            {
                return true;
            }

            var parent = VisualTreeHelper.GetParent(child);

            if (target == parent)
            {
                return true;
            }

            // The recursion ends at the root, where GetParent returns null and the null check
            // returns false.
            return this.ParentMatch(target, parent);
        }

        private void _popoutWindow_MonitorContactDown(Window w, int contactId, Point pt, System.Windows.Size size)
        {
            if (this.MonitorTouchDown != null)
            {
                // The popout's contact-down arguments are passed on unchanged to MonitorTouchDown
                // subscribers.
                this.MonitorTouchDown(w, contactId, pt, size);
            }
        }

        private void _popoutWindow_Closed(object sender, EventArgs e)
        {
            this._popoutWindow.MonitorContactDown -= this._popoutWindow_MonitorContactDown;
            this._popoutWindow.Closed -= this._popoutWindow_Closed;
            // WPF cannot show a closed window again, so the field is cleared and SetHelper must
            // create a new window before the next show.
            this._popoutWindow = null;
        }

        private void _popoutWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the popout becomes hidden. During a capture hide, the pin flag set in
            // ShowPopout is left in place.
            if (this._popoutWindow != null && !(bool)e.NewValue && this._attachmentElement != null)
            {
                var attachedWindow = System.Windows.Window.GetWindow(this._attachmentElement);
                if (attachedWindow != null && !this._bHidingForCapture)
                {
                    Pin.ClearPinFlyoutOpen(attachedWindow);
                }
            }
        }
        #endregion
   }
}
