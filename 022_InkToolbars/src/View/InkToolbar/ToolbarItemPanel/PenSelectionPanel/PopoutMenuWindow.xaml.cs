using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using InkToolbars.View.BoardAwareControls;
using DraveZo;
using SMARTInkWindowTracker;
using RalsaTra;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel
{
    /// <summary>
    /// Interaction logic for PopoutMenuWindow.xaml
    /// </summary>
    public partial class PopoutMenuWindow : Window, ISizingComponent, IDraggableWindow, IToolbarWindow
    {
        #region Fields

        /// <summary>
        /// Set only through UpdateComponentSize; while it is null, UpdateComponentSizeInternal does
        /// nothing, so spacers and the close button keep their XAML values.
        /// </summary>
        private DisplayUtils _dispUtils;
        private ToolbarSize _size;

        private IOverlayHelper _helper = null;
        private SimpleDragBoardAwareConsumer _consumer;

        private UIElement _element = null;

        /// <summary>
        /// DPI factors for the display, filled by SetContentPanel. The arrow margins divide
        /// window-space offsets by these to get back into the unscaled grid space.
        /// </summary>
        private double _scaleX = 1;
        private double _scaleY = 1;

        private string _displayId = null;
        private IntPtr _hWnd = IntPtr.Zero;

        /// <summary>
        /// True between a mouse or stylus down on this window and the matching up; only while it is
        /// set are moves and ups forwarded to the drag consumer.
        /// </summary>
        private bool _bIsDragging = false;
        #endregion

        #region Constructors

        /// <summary>
        /// The display id picks the DPI factors and the working area used to keep the window on
        /// screen. InitializeComponent must run before the font and margin setup below, because
        /// they touch named elements.
        /// </summary>
        public PopoutMenuWindow(IOverlayHelper helper, string displayId)
        {
            _helper = helper;
            _displayId = displayId;

            this.InitializeComponent();

            System.Windows.Media.FontFamily currentFontFamily = LocalizationUtils.GetInstance().GetProperFontFamily(false);
            if (currentFontFamily != null)
			{
                this.FontFamily = currentFontFamily;
            }

            // Null means the spacer size comes from the "pensPanelMarginSize" resource rather than
            // from the content.
            this.ContentMarginOverride = null;
            this.CloseButtonMargin = new Thickness(0.0);
        }

        public event MonitorTouchEventHandler MonitorContactDown;

        #endregion

        #region Properties

		public Thickness CloseButtonMargin { get; set; }

        public UIElement ContentElement
        {
            get
            {
                return _element;
            }
        }

        public double ScaleY
        {
            get
            {
                return _scaleY;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Swaps the hosted content for ipp, shows the arrow on the side ipp asks for, rescales to
        /// the display DPI, then resizes and places the window so the arrow points at ptAttachment.
        /// The layout and size pass must come before positioning, because the position uses
        /// ActualWidth and ActualHeight.
        /// </summary>
        public void SetContentPanel(Point ptAttachment, IPopoutPanel ipp)
        {
            UIElement uiElement = ipp as UIElement;

            // RemovingAsChild is called on the element being removed.
            if ((_element != null) && (this.contextMenuGrid.Children.Contains(_element)))
            {
                IPopoutPanel oldPanel = _element as IPopoutPanel;
                if (oldPanel != null)
                {
                    oldPanel.RemovingAsChild(_consumer);
                }

                this.contextMenuGrid.Children.Remove(_element);
            }

            _element = uiElement;

            if (uiElement != null)
            {
                // _consumer is created in Window_Loaded, so before the window has loaded it is
                // still null when it is passed here.
                ipp.AddingAsChild(_consumer);

                // Add the new element as content for this popout window
                this.contextMenuGrid.Children.Insert(1, uiElement);
                // Column 1 and row 2 sit between the spacers, below the close button in row 1.
                Grid.SetColumn(uiElement, 1);
                Grid.SetRow(uiElement, 2);
            }

            if (ipp != null)
            {
                // Clears the margins left by the last placement so that a stale arrow offset is
                // not carried into the layout pass that follows.
                this.borderRightPath.Margin = new Thickness(0.0);
                this.borderRightPathStroke.Margin = new Thickness(0.0);

                this.borderTopPath.Margin = new Thickness(0.0);
                this.borderTopPathStroke.Margin = new Thickness(0.0);

                this.borderBottomPath.Margin = new Thickness(0.0);
                this.borderBottomPathStroke.Margin = new Thickness(0.0);

                // If the content element is specifying a direction to attach then we need to update this window to match.
                if (ipp.AttachmentPointDirection == AttachmentPointDirection.Right)
                {
                    this.borderBottomPath.Visibility = Visibility.Hidden;
                    this.borderBottomPathStroke.Visibility = Visibility.Hidden;

                    this.borderRightPath.Visibility = Visibility.Visible;
                    this.borderRightPathStroke.Visibility = Visibility.Visible;

                    this.borderTopPath.Visibility = Visibility.Hidden;
                    this.borderTopPathStroke.Visibility = Visibility.Hidden;
                }
                else if (ipp.AttachmentPointDirection == AttachmentPointDirection.Bottom)
                {
                    this.borderBottomPath.Visibility = Visibility.Hidden;
                    this.borderBottomPathStroke.Visibility = Visibility.Hidden;

                    this.borderRightPath.Visibility = Visibility.Hidden;
                    this.borderRightPathStroke.Visibility = Visibility.Hidden;

                    this.borderTopPath.Visibility = Visibility.Visible;
                    this.borderTopPathStroke.Visibility = Visibility.Visible;
                }
                else
                {
                    this.borderBottomPath.Visibility = Visibility.Visible;
                    this.borderBottomPathStroke.Visibility = Visibility.Visible;

                    this.borderRightPath.Visibility = Visibility.Hidden;
                    this.borderRightPathStroke.Visibility = Visibility.Hidden;

                    this.borderTopPath.Visibility = Visibility.Hidden;
                    this.borderTopPathStroke.Visibility = Visibility.Hidden;
                }
            }

            // Scale by display DPI
            DPIUtils.GetCurrentDisplayDPIFactor(_displayId, out _scaleX, out _scaleY);

            // Surround by a grid
            this.contextMenuGrid.LayoutTransform = new ScaleTransform(_scaleX, _scaleY);

            // Layout must be current here, so that the sizing pass and TranslatePoint in the
            // positioning step see the new content and scale.
            this.UpdateLayout();
            this.UpdateComponentSizeInternal();
            this.SetPositionWithAdjustForDisplayRect(ptAttachment);
        }

        public void UpdateWindowPosition(Point ptAttach)
        {
            this.UpdateLayout();
            this.SetPositionWithAdjustForDisplayRect(ptAttach);
        }

        /// <summary>
        /// Turns the attachment point into the window's top-left corner. The offset is the arrow's
        /// distance along the edge that faces the anchor. In right-to-left languages it is measured
        /// from the other side; for example, with Bottom, ActualWidth 200 and offset 30, Left = x -
        /// 170 instead of x - 30. The 5.0 pads the Right and default cases.
        /// </summary>
        private Point CalculateWindowPos(Point ptAttach, AttachmentPointDirection direction, double offset)
        {
            Point ptPos = ptAttach;

            if (direction == AttachmentPointDirection.Right)
            {
                if (LocalizationUtils.GetInstance().CheckLangRtoL())
                {
                    ptPos.Offset(0.0, -offset - 5.0);
                }
                else
                {
                    ptPos.Offset(-this.ActualWidth, -offset - 5.0);
                }
            }
            else if (direction == AttachmentPointDirection.Bottom)
            {
                if (LocalizationUtils.GetInstance().CheckLangRtoL())
                {
                    ptPos.Offset(-this.ActualWidth + offset, -this.ActualHeight);
                }
                else
                {
                    ptPos.Offset(-offset, -this.ActualHeight);
                }
            }
            else
            {
                if (LocalizationUtils.GetInstance().CheckLangRtoL())
                {
                    ptPos.Offset(-this.ActualWidth + offset + 5.0, 0.0);
                }
                else
                {
                    ptPos.Offset(-offset - 5.0, 0.0);
                }
            }

            return ptPos;
        }

        public GridLength? ContentMarginOverride { get; set; }

        /// <summary>
        /// Applies the DisplayUtils resources to the spacers and the close button, then lets the
        /// content resize itself. It returns early until UpdateComponentSize has supplied a
        /// DisplayUtils.
        /// </summary>
        protected void UpdateComponentSizeInternal()
        {
            if (this._dispUtils == null)
            {
                return;
            }

            // Determine flow direction
            this.contextMenuGrid.FlowDirection = this._dispUtils.FlowDirection;

            // Get the spacer size
            if (!this.ContentMarginOverride.HasValue)
            {
                Double spacerWidth = (Double)this._dispUtils.GetResource(this._size, "pensPanelMarginSize");

                // This fits nice and tight around the content
                this.leftSpacer.Width = new GridLength(spacerWidth);
            }
            else
            {
                // Override sent in by element
                this.leftSpacer.Width = this.ContentMarginOverride.Value;
            }

            // All four spacers follow the left one, so the border stays even on every side.
            this.rightSpacer.Width = leftSpacer.Width;
            this.topSpacer.Height = leftSpacer.Width;
            this.bottomSpacer.Height = leftSpacer.Width;

            // Setup the size on the close button
            Double remexcloseButtonWidth = (Double)this._dispUtils.GetResource(this._size, "doublePushPinImageSize");
            this.closeButton.Style = (Style)this._dispUtils.GetResource(this._size, "XButtonStyle");
            this.closeButton.FontFamily = new FontFamily("Segoe UI Symbol, Wingdings 2");
            this.closeButton.FontSize = (Double)this._dispUtils.GetResource(this._size, "pensPanelCloseButtonFontSize");
            this.closeButton.Width = remexcloseButtonWidth;
            this.closeButton.Height = remexcloseButtonWidth;
            this.closeButton.Margin = CloseButtonMargin;

            // Now get content UI to do its part
            if (this._element is ISizingComponent sizingElement)
            {
                sizingElement.UpdateComponentSize(this._dispUtils, this._size);
            }

            // The Show/Hide below moves the window far off screen, so the current Left is saved
            // first and restored at the end.
            Double initialLeft = this.Left;
            
            // Bug in WPF -- To get size correct the window needs to be placed off screen, shown, and then
            // offscreen again
            this.Left = -10000;
            Show();
            UpdateLayout();
            Hide();

            // Reset Left position
            this.Left = initialLeft;
        }

        #endregion Methods

        #region ISizingComponent Members

        /// <summary>
        /// Only re-runs sizing on the first call or when the size changes. A new DisplayUtils
        /// passed with the same size is ignored.
        /// </summary>
        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            if ((this._dispUtils == null) || (this._size != size))
            {
                this._dispUtils = dispUtils;
                this._size = size;

                this.UpdateComponentSizeInternal();
            }
        }

        #endregion

        #region Window events

        /// <summary>
        /// Places the window next to ptAttachment, then pulls it back inside the display's working
        /// area. The arrow offset is moved by the same amount, so the arrow still points at the
        /// anchor. It does nothing when the content is not an IPopoutPanel.
        /// </summary>
        private void SetPositionWithAdjustForDisplayRect(Point ptAttachment)
        {
            IPopoutPanel ipp = this._element as IPopoutPanel;

            if (ipp == null)
            {
                return;
            }

            double offset = 0.0;

            // Query element for attachment pt
            if (ipp.AttachmentPointDirection == AttachmentPointDirection.Right)
            {
                // For Right, only the Y of the translated point is used, which is the arrow's
                // height in window coordinates.
                Point ptAttachInContainerSpace = new Point(ipp.AttachmentPointOffset, ipp.AttachmentPointOffset);
                ptAttachInContainerSpace = this._element.TranslatePoint(ptAttachInContainerSpace, this);

                offset = ptAttachInContainerSpace.Y;
            }
            else if (ipp.AttachmentPointDirection == AttachmentPointDirection.Bottom)
            {
                offset = ipp.AttachmentPointOffset;
            }
            else
            {
                // For the default case, the offset is measured back from the content's right edge
                // and then converted to window X.
                Point ptAttachInContainerSpace = new Point(((FrameworkElement)this._element).ActualWidth - ipp.AttachmentPointOffset, 0.0);
                ptAttachInContainerSpace = this._element.TranslatePoint(ptAttachInContainerSpace, this);

                offset = ptAttachInContainerSpace.X;
            }

            // Calculate the new position
            Point ptPos = this.CalculateWindowPos(ptAttachment, ipp.AttachmentPointDirection, offset);

            // This first placement is temporary. Its Left and Top are only used to measure how far
            // the window overflows the display.
            this.Left = ptPos.X;
            this.Top = ptPos.Y;

            // Now check if this window extends beyond the borders of the reference display, and adjust if necessary.

            // Convert to System.Windows.Rect
            Rect displayRect = RectHelpers.RectFromRectangle(DisplayMapper.GetWorkingAreaForDisplayAsRectangle(this._displayId));

            if (ipp.AttachmentPointDirection == AttachmentPointDirection.Right)
            {
                // Moving the window down by the overflow means moving the arrow up by the same
                // amount; for example, 20 px above the top turns an offset of 50 into 30. If the
                // offset goes negative, it is set to 10 so the arrow stays on the window.
                if (this.Top < displayRect.Top)
                {
                    offset -= displayRect.Top - this.Top;

                    // Make sure this indicator is going to be visible
                    if (offset < 0.0)
                    {
                        offset = 10.0;
                    }
                }
                else if ((this.Top + this.ActualHeight) > displayRect.Bottom)
                {
                    // If the arrow is pushed past the window's height, it is pinned 10 px inside
                    // the far edge.
                    offset += (this.Top + this.ActualHeight) - displayRect.Bottom;

                    // Make sure this indicator is going to be visible
                    if (offset > this.ActualHeight)
                    {
                        offset = this.ActualHeight - 10.0;
                    }
                }
            }
            else
            {
                // The sign is reversed for right-to-left, because CalculateWindowPos measures the
                // offset from the other side in that case.
                if (this.Left < displayRect.Left)
                {
					if (LocalizationUtils.GetInstance().CheckLangRtoL())
					{
						offset += displayRect.Left - this.Left;
					}
					else
					{
						offset -= displayRect.Left - this.Left;
					}

                    // Make sure this indicator is going to be visible
                    if (offset > this.ActualWidth)
                    {
                        offset = this.ActualWidth - 10.0;
                    }
                }
                else if ((this.Left + this.ActualWidth) > displayRect.Right)
                {
                    // Overflow on the right changes the offset (reversed for right-to-left), so the
                    // window shifts left while the arrow stays on the anchor.
                    if (LocalizationUtils.GetInstance().CheckLangRtoL())
                    {
                        offset -= (this.Left + this.ActualWidth) - displayRect.Right;
                    }
                    else
                    {
                        offset += (this.Left + this.ActualWidth) - displayRect.Right;
                    }

                    // Make sure this indicator is going to be visible
                    if (offset < 0.0)
                    {
                        offset = 10.0;
                    }
                }
            }

            // Recalculate the window position
            ptPos = this.CalculateWindowPos(ptAttachment, ipp.AttachmentPointDirection, offset);

            // Set window position
            this.Left = ptPos.X;
            this.Top = ptPos.Y;

            // Position the pointy indicating the window position
            if (ipp.AttachmentPointDirection == AttachmentPointDirection.Right)
            {
                // The arrow margins are set inside the scaled layout, so window-space offsets are
                // divided by the scale. The -1 on the fill overlaps the border line so the join
                // does not show.
                this.borderRightPath.Margin = new Thickness(-1.0, (offset / _scaleY) - (this.borderRightPath.ActualHeight / 2.0), 0, 0);
                this.borderRightPathStroke.Margin = new Thickness(0.0, (offset / _scaleY) - (this.borderRightPath.ActualHeight / 2.0), 0, 0);
            }
            else if (ipp.AttachmentPointDirection == AttachmentPointDirection.Bottom)
            {
                // The 8.0 is half of the arrow's 16-unit width in its path data, so the arrow's
                // tip sits on the offset.
                this.borderTopPath.Margin = new Thickness((offset - this.leftSpacer.ActualWidth) / _scaleX - 8.0, -1.0, 0, 0);
                this.borderTopPathStroke.Margin = new Thickness((offset - this.leftSpacer.ActualWidth) / _scaleX - 8.0, 0.0, 0, 0);
            }
            else
            {
                this.borderBottomPath.Margin = new Thickness((offset / _scaleX) - (this.borderBottomPath.ActualWidth / 2.0), 0, 0, -1.0);
                this.borderBottomPathStroke.Margin = new Thickness((offset / _scaleX) - (this.borderBottomPath.ActualWidth / 2.0), 0, 0, 0);
            }
        }

        /// <summary>
        /// The handle only exists once the window is loaded, so the extended style is set here.
        /// WS_EX_NOACTIVATE stops touches on the popup from taking focus, and WS_EX_TOOLWINDOW
        /// keeps it out of the task switcher.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Create the drag consumer
            this._consumer = new SimpleDragBoardAwareConsumer(this, this._helper.GetSBSDKConnector());
            this._consumer.MonitorContactDown += new MonitorTouchEventHandler(_consumer_MonitorContactDown);

            this._hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // Change windows style to Tool and no Activate
            INativeInterop nativeInterop = NativeInterop.GetInstance();
            nativeInterop.SetWindowLong(this._hWnd, NativeInterop.GWL_EXSTYLE, nativeInterop.GetWindowLong(this._hWnd, NativeInterop.GWL_EXSTYLE) | NativeInterop.WS_EX_TOOLWINDOW | NativeInterop.WS_EX_NOACTIVATE);
        }

        private void _consumer_MonitorContactDown(Window w, Int32 contactId, Point pt, Size size)
        {
            // Just pass this along
            if (MonitorContactDown != null)
            {
                MonitorContactDown(w, contactId, pt, size);
            }
        }

        #endregion

        #region UI Events

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Just hide the window
            this.Hide();
        }
        #endregion

        #region IDraggableWindow Members

        /// <summary>
        /// Get a drag threshold modifier
        /// </summary>
        /// <returns></returns>
        /// <remarks>Must either return a positive, non-zero finite value or will throw exception</remarks>
        public double GetDragThresholdModifier()
        {
            // No modification is needed
            return 1.0;
        }

        /// <summary>
        /// Fired when the window begins to be dragged
        /// </summary>
        /// <param name="src"></param>
        /// <param name="ptWindow">The point of contact in window coordinates</param>
        public void DragStart(IContactHandler src, Point ptWindow)
        {
        }

        /// <summary>
        /// Fired each time the window is dragged
        /// </summary>
        /// <param name="ich"></param>
        /// <param name="ptWindow">The new point of contact in window coordinates</param>
        /// <returns>return true if the window will handle the drag else return false.</returns>
        public bool DragContinue(IContactHandler ich, Point ptWindow)
        {
            return false;
        }

        /// <summary>
        /// Fired when the window is being dropped
        /// </summary>
        /// <param name="ich"></param>
        /// <param name="ptWindow"></param>
        public void DragEnd(IContactHandler ich, Point ptWindow)
        {
        }

        public void StartFlick(double speed, Vector direction)
        {
        }

        public void CancelFlick()
        {
        }

        public Window Window
        {
            get
            {
                return this;
            }
        }

        #endregion

        #region Stylus/Touch Events

        /// <summary>
        /// Mouse events promoted from a stylus carry a StylusDevice and are skipped here, because
        /// the stylus handlers already forward them. Handled stays false so child controls still
        /// get the click.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Don't respond to stylus down here
            if (e.StylusDevice == null)
            {
                // Just save off the position
                _bIsDragging = true;

                Point pt = e.GetPosition(this);
                // event type (down) is hardcoded because we're pushing a mouse event to the consumer
                this._consumer.MouseDown(pt, -5);

                // Capture keeps moves and the up coming to this window when the pointer leaves it
                // mid-drag.
                this.CaptureMouse();
            }

            e.Handled = false;
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Don't respond to stylus events here
            if (e.StylusDevice == null)
            {
                if (_bIsDragging)
                {
                    bool bCancelFlick = false;

                    // event type (move) is hardcoded because we're pushing a mouse event to the consumer
                    this._consumer.MouseMove(e.GetPosition(this), out bCancelFlick, -5);
                }
            }

            e.Handled = false;
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Don't respond to stylus up here
            if (e.StylusDevice == null)
            {
                if (_bIsDragging)
                {
                    // event type (up) is hardcoded because we're pushing a mouse event to the consumer
                    this._consumer.MouseUp(e.GetPosition(this), -5);
                }

                // Capture is released and the flag cleared even when no drag was active, so a
                // stray up always leaves a clean state.
                this.ReleaseMouseCapture();
                _bIsDragging = false;
            }

            e.Handled = false;
        }

        #endregion

        #region IToolbarWindow Members

        public string DisplayId
        {
            get
            {
                return this._displayId;
            }
            set
            {
            }
        }

        public ToolbarType ToolbarType
        {
            get
            {
                return ToolbarType.None;
            }
            set
            {
            }
        }

        public IntPtr WindowHandle
        {
            get
            {
                return this._hWnd;
            }
        }

        public void HideToolbar()
        {
        }

        public void ShowFavoritePanel()
        {
        }

        #endregion

        /// <summary>
        /// The stylus is forwarded through the same mouse calls, with the same -5 event type as the
        /// mouse path.
        /// </summary>
        private void Window_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // Save off the position
            _bIsDragging = true;

            Point pt = e.GetPosition(this);
            // event type (down) is hardcoded because we're pushing a mouse event to the consumer
            this._consumer.MouseDown(pt, -5);

            this.CaptureStylus();
        }

        private void Window_PreviewStylusMove(object sender, StylusEventArgs e)
        {
            if (_bIsDragging)
            {
                bool bCancelFlick = false;

                // event type (move) is hardcoded because we're pushing a mouse event to the consumer
                this._consumer.MouseMove(e.GetPosition(this), out bCancelFlick, -5);
            }
        }

        private void Window_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (_bIsDragging)
            {
                // event type (up) is hardcoded because we're pushing a mouse event to the consumer
                this._consumer.MouseUp(e.GetPosition(this), -5);
            }

            this.ReleaseStylusCapture();
            _bIsDragging = false;
        }
    }
}
