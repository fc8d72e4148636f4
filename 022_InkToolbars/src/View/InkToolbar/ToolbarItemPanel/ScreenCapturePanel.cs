using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DraveZo;
using DraleRix;
using UTAPI;
using UTEnum;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;
using InkToolbars.View.InkToolbar.ToolbarItemPanel.PenSelectionPanel;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Capture screen panel
    /// </summary>
    public partial class ScreenCapturePanel : UserControl, IToolbarItemPanel, ISizingComponent, PenSelectionPanel.IPopoutPanel
    {
        #region ivar

        /**
         * DisplayUtils is a collection of many different size calculations and other stuff
         * that gets used throughout the toolbar.
         **/
        DisplayUtils _dispUtils;

        /**
         * Toolbar's current size
         **/
        ToolbarSize _size; 
        
        /**
         * SBSDK connector, initialized or not
         **/
        SBSDKConnector _sbsdkConnector;

        #endregion

        #region creation

        /// <summary>
        /// Basic constructor
        /// </summary>
        public ScreenCapturePanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Function to set sbsdkconnector, used for launch tools;
        /// </summary>
        /// <param name="sbsdkConnector">SBSDKConnector object</param>
        public void SetSBSDKConnector(SBSDKConnector sbsdkConnector)
        {
            this._sbsdkConnector = sbsdkConnector;
        }

        #endregion

        #region ISizingComponent members

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            // Resizes only on the first call or when the toolbar size changes; a new DisplayUtils
            // with the same size is ignored once one is stored.
            if (_dispUtils == null || _size != size)
            {
                _dispUtils = dispUtils;
                _size = size;
                this.UpdateComponentSizeInternal();
            }

        }

        private void UpdateComponentSizeInternal()
        {
            if (_dispUtils == null)
            {
                return;
            }

            captureTitle.Style = (Style) _dispUtils.GetResource(_size, "PenSelectionStyle");
            captureTitle.Text = StringConstants.STR_CAPTURE;

            double panelMarginSize = (double)_dispUtils.GetResource(_size, "pensPanelMarginSize");

            marginLeft.Width = new GridLength(panelMarginSize);
            marginRight.Width = marginLeft.Width;
            // The top margin is four times the side margin, leaving room above the title; with a
            // margin of 5 the top row is 20 and the others 5.
            marginTop.Height = new GridLength(panelMarginSize * 4);
            marginBottom.Height = new GridLength(panelMarginSize);

            InitializeButton(btnCaptureRectangle);
            InitializeButton(btnCaptureFreehand);
            InitializeButton(btnCaptureWindow);
            InitializeButton(btnCaptureDisplay);
        }

        private void InitializeButton(BoardToggleButton button)
        {
            // The button content must be a Rectangle, as declared in the XAML; any other content
            // makes the cast null and the assignment throws.
            double widthRectangle = (double)_dispUtils.GetResource(_size, "doubleToolbarImageSize");
            ((button).Content as System.Windows.Shapes.Rectangle).Width = widthRectangle;
            ((button).Content as System.Windows.Shapes.Rectangle).Height = widthRectangle;

            // The stamp button margin resource is scaled by the size factor, e.g. 4 with a factor
            // of 1.5 gives 6 on every side.
            double margin = (double)_dispUtils.GetResource(_size, "doubleStampButtonMargin") * _dispUtils.GetSizeFactor(_size);
            button.Margin = new Thickness(margin);
            button.Style = (Style)_dispUtils.GetResource(_size, "CircleButtonStyle");
            button.Background = System.Windows.Media.Brushes.Tomato;
        }

        #endregion

        #region events

        /// <summary>
        /// Shared Click handler for all four capture buttons; the sender is matched against each
        /// named button to pick the tool and the tracking label.
        /// </summary>
        private void button_Click(Object sender, RoutedEventArgs e)
        {
            string str = "";
            // Defaults to full display capture, so a sender that matches no button still launches
            // that tool, but str stays empty and no tracking event is logged.
            FavoriteSpecialToolType toolType = FavoriteSpecialToolType.CaptureEntireScreen;

            //User Tracking variables
            ScreenCaptureLib.CaptureTargetSink captureEvent = new ScreenCaptureLib.CaptureTargetSink();
            
            if (sender == btnCaptureRectangle)
            {
                str = "Rectangle";
                toolType = FavoriteSpecialToolType.CaptureRectangle;
            }
            if (sender == btnCaptureWindow)
            {
                str = "Window";
                toolType = FavoriteSpecialToolType.CaptureActiveWindow;
            }
            if (sender == btnCaptureDisplay)
            {
                str = "Display";
                toolType = FavoriteSpecialToolType.CaptureEntireScreen;
            }
            if (sender == btnCaptureFreehand)
            {
                str = "Freehand";
                toolType = FavoriteSpecialToolType.CaptureFreehand;
            }

            // The connector may still be null if SetSBSDKConnector was never called; it is passed
            // through as is.
            ToolLaunchUtils.LaunchSpecialTool(null, toolType, _sbsdkConnector);

            // Clears the checked state of every toggle button in the grid after launching, so the
            // panel never shows a mode as still selected next time it opens.
            foreach (UIElement element in captureGrid.Children)
            {
                if (element is BoardToggleButton)
                {
                    (element as BoardToggleButton).IsChecked = false;
                }
            }

            // Logging happens only when the sender was one of the four known buttons.
            if (str != "")
            {
                //User Tracking event
                Event eventT = new Event(UTEnum.Events.WB_CAPTURE, Methods.CLICK);
                eventT.push(Params.TYPE, str);
                // The capture target is read from a freshly created sink, so it reflects that
                // sink's state at construction, not the tool just launched.
                eventT.push(Params.TARGET, captureEvent.Target.ToString());
                eventT.log();
            }
        }

        #endregion

        #region IPopoutPanel members

        /// <summary>
        /// The corner of the popout panel that we attach to
        /// </summary>
        public AttachmentPointDirection AttachmentPointDirection
        {
            get
            {
                // The attachment point is fixed at Bottom; the setter ignores assigned values.
                return AttachmentPointDirection.Bottom;
            }
            set
            {
                // Do nothing, because we always stay at the attachment point we were set to
            }
        }

        /// <summary>
        /// The center of the popout panel relative to the center of attachment point
        /// </summary>
        public Double AttachmentPointOffset
        {
            get
            {
                // The offset is fixed at 15; the setter ignores assigned values.
                return 15;
            }
            set
            {
                // Do nothing, because we always stay at the attachment point we were set to
            }
        }

        /// <summary>
        /// What to do when we're about to show the panel
        /// </summary>
        public void Showing()
        {
        }

        public bool ShouldLeftAlignArrow()
        {
            // Don't want to center it
            return false;
        }

        /// <summary>
        /// The arguments are unused; the size comes from a forced layout pass, so it reflects
        /// whatever size UpdateComponentSize last applied.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            this.UpdateLayout();
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            return new Size(width, height);
        }

        public void WheelToggle()
        {
        }

        #endregion

        #region panel events
        /**
         * On panel hiding event
         **/
        public void PanelHiding()
        {
        }
        #endregion

        #region ToolbarConsumer overrides
        public void AddingAsChild(ToolbarConsumer consumer)
        {
        }
        public void RemovingAsChild(ToolbarConsumer consumer)
        {
        }
        #endregion
    }
}
