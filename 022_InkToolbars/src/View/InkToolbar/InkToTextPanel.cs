/*
 * Shows the ink-to-text control in a flyout pop-out attached to the toolbar wheel, and keeps the
 * toolbar window clear of the working area's top edge while the pop-out opens. The constructor
 * wires the control's keyboard and text-insertion events so that either one hides the pop-out. It
 * also hooks the flyout's resize request. UpdateComponentSize must run before InkToTextSelected,
 * because selection reapplies the stored display utilities and size to the control. When the
 * flyout asks for room, the panel measures how far the pop-out would rise above the working area
 * and moves the host window by that amount with a storyboard, then pins its Top when the
 * storyboard completes.
 */
using System;
using DraveZo;
using System.Windows;
using InkToolbars.Events;
using MixpanelUsage;
using SMARTInkWindowTracker;
using RalsaTra;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using InkToolbars.View.InkToolbar.Animations;
using InkToolbars.View.InkToolbar.ToolbarItemPanel;

namespace InkToolbars.View.InkToolbar
{
    public class InkToTextPanel
    {
        private InkToTextControl _inkToTextControl;
        private FlyoutWindowControl _flyoutControl;
		private DisplayUtils _displayUtils;
        private string _displayId;
        private ToolbarSize _toolbarSize;
        private Window _hostWindow;

        public InkToTextPanel(IOverlayHelper helper, string displayId, ExtendedToolbarWindow toolbarWindow, Window hostWindow)
        {
            _hostWindow = hostWindow;
            _displayId           = displayId;
            _inkToTextControl    = new InkToTextControl();
            _inkToTextControl.toolbarWindow = toolbarWindow;
            _inkToTextControl.KeyboardIsShown += _inkToTextControl_KeyboardIsShown;
            _inkToTextControl.TextInsertionStarted += _inkToTextControl_TextInsertionStarted;
            _inkToTextControl.SetOverlayHelper(helper);

            _flyoutControl       = new FlyoutWindowControl();
            _flyoutControl.NeedToolbarWindowResized += _flyoutControl_NeedToolbarWindowResized;
            _flyoutControl.SetHelper(helper, displayId);
        }

        public void UpdateComponentSize(DisplayUtils displayUtils, ToolbarSize toolbarSize)
        {
            _displayUtils = displayUtils;
            _toolbarSize = toolbarSize;
            _inkToTextControl.UpdateComponentSize(displayUtils, toolbarSize);
            _flyoutControl.UpdateComponentSize(displayUtils, toolbarSize);
        }

        /// <summary>
        /// Resets the control and reapplies the last size from UpdateComponentSize, then passes the
        /// wheel center and toggles the pop-out. The tool-change usage event is sent only when
        /// usage tracking is enabled.
        /// </summary>
        public async void InkToTextSelected(FrameworkElement attachElement, Point wheelCenterPoint)
        {
            _inkToTextControl.ResetTIP();
            _inkToTextControl.UpdateComponentSize(_displayUtils, _toolbarSize);

            _inkToTextControl.SetWheelCenterPoint(wheelCenterPoint);
            _flyoutControl.ShowOrHidePopout(attachElement, _inkToTextControl);

            if (MixpanelUtils.IsUsageTrackingEnabled())
            {
                await MixpanelUtils.GetInstance().SendToolChangeEvent("Ink To Text");
            }
        }
        
        public bool IsPanelShowing()
        {
            return _flyoutControl.IsPopoutShowing;
        }

        /// <summary>
        /// Text insertion is treated the same as the keyboard appearing: both hide the pop-out.
        /// </summary>
        void _inkToTextControl_TextInsertionStarted()
	    {
		    _inkToTextControl_KeyboardIsShown();
	    }

        private void _inkToTextControl_KeyboardIsShown()
        {
            _flyoutControl.HidePopout();
        }

	    public void PanelHiding()
	    {
		    _flyoutControl.PanelHiding(false);
	    }

        private Storyboard MoveToolbarOffTopEdgeAnimation(double neededSpace)
        {
            Storyboard anim = new ToolbarLocationChangedOffTopEdgeAnimation(_displayUtils, _toolbarSize, neededSpace, null, _hostWindow);
            anim.Completed += topAnimation_completed;
            return anim;
        }

        /// <summary>
        /// The storyboard currently moving the host window. It is kept so that a new resize request
        /// can remove an unfinished one, and so that the completion handler can read its target
        /// top.
        /// </summary>
        private Storyboard _moveToolbarBottomAnimation;

        /// <summary>
        /// Clears the field before removing the storyboard. It then writes the target top straight
        /// to the window so the position holds once the animation no longer controls Top.
        /// </summary>
        void topAnimation_completed(object sender, EventArgs e)
        {
            Storyboard animationStoryboard = _moveToolbarBottomAnimation;
            _moveToolbarBottomAnimation = null;
            if (animationStoryboard != null)
            {
                animationStoryboard.Remove();
                _hostWindow.Top = (animationStoryboard as ToolbarLocationChangedOffTopEdgeAnimation).TargetWindowTop;
            }
        }

        void _flyoutControl_NeedToolbarWindowResized(object sender, ToolbarWindowResizingEventArgs e)
        {
            // The pop-out opens above the attach point, so its top would sit at AttachPt.Y minus
            // its height. For example, an attach Y of 150, a height of 200 and a working-area top
            // of 0 give 0 - (150 - 200) = 50 units needed. When the pop-out fits, the value stays
            // 0 and nothing moves.
            double top = _flyoutControl.AttachPt.Y;
            double popOutHeight = _flyoutControl.PopoutWindow.Height;
            var workingArea = DisplayMapper.GetWorkingAreaForDisplay(_displayId);
            double workingAreaTop = workingArea.Top;
            double possibleRoomNeeded = 0;

            if ((top - popOutHeight) < workingAreaTop)
                possibleRoomNeeded = (workingAreaTop - (top - popOutHeight));

            if (possibleRoomNeeded > 0)
            {
                // Removes any earlier storyboard first so that two animations never drive the
                // window's Top at once.
                if (_moveToolbarBottomAnimation != null) _moveToolbarBottomAnimation.Remove();

                _moveToolbarBottomAnimation = MoveToolbarOffTopEdgeAnimation(possibleRoomNeeded);
                _moveToolbarBottomAnimation.Begin();
            }
        }
    }
}
