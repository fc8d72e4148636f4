using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DraveZo;

namespace VellaNia
{
    /// <summary>
    /// Interaction logic for OverlayMenu.xaml
    /// </summary>
    public partial class OverlayMenu : UserControl, ISizingComponent
    {
        private ToolbarSize _showSize;
        private DisplayUtils _displayUtils;
        public event EventHandler MenuShowing;
        public event EventHandler WindowCaptureTriggered;
        public event RoutedEventHandler DisableInk;
        public event RoutedEventHandler ClearInk;
        private bool _bCaptureStarting = false;
        private bool _bOverlayMenuVisible = false;


        public OverlayMenu()
        {
            InitializeComponent();
            TranslateContents();
            IsForNote = false;
            AttachedWindowPtr = IntPtr.Zero;
        }

        public bool IsForNote
        {
            set;
            get;
        }

        public IntPtr AttachedWindowPtr
        {
            set;
            get;
        }

        /// <summary>
        /// Update the size and style of the menu components
        /// </summary>
        public void UpdateComponentSize(DisplayUtils displayUtils, ToolbarSize size)
        {
            this._displayUtils = displayUtils;
            this._showSize = size;
            // Each GetResource result is cast directly, so a missing or wrongly typed resource
            // throws here.
            menuImage.Width = (double)this._displayUtils.GetResource(this._showSize, "OverlayIndicatorWidth");
            menuImage.Height = (double)this._displayUtils.GetResource(this._showSize, "OverlayIndicatorHeight");
            captureInk.Width = (double)this._displayUtils.GetResource(this._showSize, "CaptureWidth");
            captureInk.Height = (double)this._displayUtils.GetResource(this._showSize, "CaptureHeight");
            disableInk.Width = (double)this._displayUtils.GetResource(this._showSize, "DisableInkWidth");
            disableInk.Height = (double)this._displayUtils.GetResource(this._showSize, "DisableInkHeight");
            clearInk.Width = (double)this._displayUtils.GetResource(this._showSize, "ClearInkWidth");
            clearInk.Height = (double)this._displayUtils.GetResource(this._showSize, "ClearInkHeight");
            overlayMenuButton.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayMenuMainButtonStyle");
            captureInkButton.Style = clearInkButton.Style = disableInkButton.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayMenuButtonStyle");
            clearInkLabel.Style = captureInkLabel.Style = disableInklabel.Style = (Style)this._displayUtils.GetResource(this._showSize, "OverlayLabelStyle");
            
            // Set the size of the connector triangle and its position.
            double w = (double)this._displayUtils.GetResource(this._showSize, "vConnectorWidth");
            // The connector is a triangle w wide and w/2 tall, pointing up at the menu button.
            polyConnectorV.Width = w;
            polyConnectorV.Height = w/2;

            List<Point> vertexList = new List<Point>();
            vertexList.Add(new Point(0, w/2));
            vertexList.Add(new Point(w, w/2));
            vertexList.Add(new Point(w/2, 0));
            // The first vertex is repeated to close the outline.
            vertexList.Add(new Point(0, w/2));

            polyConnectorV.Points = new PointCollection(vertexList);

            // The right margin lines the triangle up under the centre of the menu image, plus 2;
            // with a 40 wide image and w of 10 it is 17.
            polyConnectorV.Margin = new Thickness(0, 0, (menuImage.Width - w) / 2 + 2, 0);
            
            // Disable ink is hidden for notes only when sizing runs, so IsForNote has to be set
            // before UpdateComponentSize.
            if (IsForNote)
            {
                disableInkButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Translate the contents based on local culture
        /// </summary>
        private void TranslateContents()
        {
            clearInkLabel.Content = StringConstants.STR_CLEARALLINK;
            disableInklabel.Content = StringConstants.STR_DISABLEINK;
            {
                // The capture button is made visible whenever the labels are translated,
                // overriding its collapsed default in the XAML.
                captureInkButton.Visibility = Visibility.Visible;
                captureInkLabel.Content = StringConstants.STR_CAPTURE_INK;
            }
            
            if (LocalizationUtils.GetInstance().CheckLangRtoL())
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                // The labels receive the same flow direction explicitly, alongside the control
                // itself.
                this.disableInklabel.FlowDirection = this.captureInkLabel.FlowDirection = this.clearInkLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.disableInklabel.FlowDirection = this.captureInkLabel.FlowDirection = this.clearInkLabel.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Click to display/close context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoardButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.contextMenu.Visibility == Visibility.Visible)
            {
                DismissContextMenu();
            }
            else
            {
                ShowContextMenu();
            }
        }

        /// <summary>
        /// Click the Disable the ink
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void disableInkButton_Click(object sender, RoutedEventArgs e)
        {
            if (DisableInk != null)
            {
                // The handler is raised before the menu is dismissed, so listeners see it still
                // open.
                DisableInk(sender, e);
            }
            DismissContextMenu();
        }

        /// <summary>
        /// Click to clear all ink
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void clearInkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ClearInk != null)
            {
                ClearInk(sender, e);
            }
            DismissContextMenu();
        }

        /// <summary>
        /// Click to trigger a window capture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEvent"></param>
        private void captureInkButton_Click(object sender, RoutedEventArgs routedEvent)
        {
            // Unlike clear and disable, capture leaves the menu open; CaptureStarting is what
            // hides it.
            if (this.WindowCaptureTriggered != null)
            {
                WindowCaptureTriggered(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Dismiss the overlay menu
        /// </summary>
        public void Dismiss()
        {
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show OverlayMenu
        /// </summary>
        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dismiss context menu
        /// </summary>
        public void DismissContextMenu()
        {
            this.contextMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Show conttext menu
        /// </summary>
        internal void ShowContextMenu()
        {
            // MenuShowing is raised before the menu becomes visible, so listeners can react first.
            if (this.MenuShowing != null)
            {
                MenuShowing(this, EventArgs.Empty);
            }

            this.contextMenu.Visibility = Visibility.Visible;
            // Focus goes to the context menu panel, which is marked Focusable in the XAML.
            this.contextMenu.Focus();
        }

        /// <summary>
        /// Capture start, hide overlay menu
        /// </summary>
        public void CaptureStarting()
        {
            // Only sets the flag; CaptureEnded clears it and nothing in this class reads it.
            _bCaptureStarting = true;
            if (this.contextMenu.Visibility == Visibility.Visible)
            {
                this.contextMenu.Visibility = Visibility.Collapsed;
            }
            if (this.Visibility == Visibility.Visible)
            {
                // Remembers that the menu was shown, so CaptureEnded restores it only in that case
                // and a hidden menu stays hidden.
                _bOverlayMenuVisible = true;
                this.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Capture end, show overlay menu again if needed
        /// </summary>
        public void CaptureEnded()
        {
            if (_bCaptureStarting)
            {
                _bCaptureStarting = false;
            }
            // The context menu is not reopened; only the main menu returns.
            if (_bOverlayMenuVisible)
            {
                _bOverlayMenuVisible = false;
                this.Visibility = Visibility.Visible;
            }
        }
    }
}
