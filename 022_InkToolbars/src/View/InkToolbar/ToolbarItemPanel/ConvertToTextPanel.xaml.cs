/*
 * Panel that wraps an ink-to-text child control and hands it sizing, overlay and hiding calls. It
 * passes the child's window-resize requests up through its own event. When loaded, it finds the
 * nearest TrayControl ancestor and forwards that tray's state changes to the child.
 */
using System;
using RalsaTra;
using System.Windows;
using System.Windows.Controls;
using DraveZo;
using VelleVioWindowTracker;
using InkToolbars.Events;
using InkToolbars.View.BoardAwareControls;
using System.Diagnostics.Contracts;

namespace InkToolbars.View.InkToolbar.ToolbarItemPanel
{
    /// <summary>
    /// Interaction logic for ConvertToTextPanel.xaml
    /// </summary>
    public partial class ConvertToTextPanel : UserControl, IToolbarItemPanel, ISizingComponent
    {
        internal event ToolbarWindowResizingHandler NeedToolbarWindowResized;
        private TrayControl _trayControl;

        public ConvertToTextPanel()
        {
            InitializeComponent();
            // Hooked in the constructor so that resize requests from the child reach listeners of
            // this panel's event, with the child still as sender.
            inkToTextControl.NeedToolbarWindowResized += new ToolbarWindowResizingHandler(inkToTextControl_NeedToolbarWindowResized);
        }

        public bool ShouldLeftAlignArrow()
        {
            return false;
        }

        /// <summary>
        /// Width depends on display metrics and toolbar size, but height comes from the child
        /// alone.
        /// </summary>
        public Size GetRequiredSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            return new Size(
                    inkToTextControl.GetRequiredWidth(dispUtils, size),
                    inkToTextControl.GetRequiredHeight());
        }

        public void UpdateComponentSize(DisplayUtils dispUtils, ToolbarSize size)
        {
            inkToTextControl.UpdateComponentSize(dispUtils, size);
        }

        public void SetOverlayHelper(IOverlayHelper helper)
        {
            inkToTextControl.SetOverlayHelper(helper);
        }

        void inkToTextControl_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            // Skips raising the event when nobody is subscribed, so the request is then dropped.
            if (NeedToolbarWindowResized != null)
            {
                NeedToolbarWindowResized(sender, e);
            }
        }

        /// <summary>
        /// Walks up the logical tree and caches the first TrayControl found. If there is none, it
        /// returns null and walks again on the next call.
        /// </summary>
        private TrayControl GetTrayControl()
        {
            if (_trayControl != null)
            {
                return _trayControl;
            }

            DependencyObject parent = LogicalTreeHelper.GetParent(this);
            while (parent != null && _trayControl == null)
            {
                _trayControl = parent as TrayControl;
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return _trayControl;
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            GetTrayControl();

            if (_trayControl != null)
            {
                _trayControl.OnTrayStateChange += new TrayControl.TrayStateChangeDelegate(OnTrayStateChange);
            }
        }

        private void OnTrayStateChange(InteractionState oldState, InteractionState newState, bool animationComplete)
        {
            // Only the start of a state change is forwarded to the child; the notification sent
            // when the animation completes is ignored.
            if(animationComplete)
            {
                return;
            }

            inkToTextControl.OnTrayStateChange(oldState, newState, animationComplete);
        }

        public void WheelToggle()
        {
        }

        public void PanelHiding()
        {
            // When called off the UI thread, it re-queues itself on the dispatcher without
            // waiting, so the child is only touched on its own thread.
            if (this.Dispatcher.CheckAccess())
            {
                inkToTextControl.PanelHiding();
            }
            else
            {
                this.Dispatcher.BeginInvoke((Action)PanelHiding);
            }
        }
    }
}
