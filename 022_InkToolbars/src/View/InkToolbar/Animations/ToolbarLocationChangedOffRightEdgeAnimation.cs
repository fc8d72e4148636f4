using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using DraveZo;
using InkToolbars.View.InkToolbar;

namespace InkToolbars.View.InkToolbar.Animations
{
    /// <summary>
    /// If you add one or more collapsed buttons and the tools won't fit on the
    /// screen anymore, this animation expands the toolbar to accomodate
    /// still showing the same number of tools and still fitting on the screen.
    /// 
    /// Also used when you switch from touch mode back to expanded mode.
    /// </summary>
    internal class ToolbarLocationChangedOffRightEdgeAnimation : Storyboard
    {

        /// <summary>
        /// The final Left the caller applies once the animation ends.
        /// </summary>
        public double TargetWindowLeft
        {
            get; set;
        }

        public ToolbarLocationChangedOffRightEdgeAnimation(DisplayUtils dispUtils, ToolbarSize size, double neededSpace, ColumnDefinition colDef, Window toolbarWindow)
        {
            TimeSpan durationTime = TimeSpan.FromMilliseconds((double)dispUtils.GetResource(size, "doubleWheelFeedbackAnimationDurationMs"));

            //Animating the Left of the toolbar window
            double windowLeftStart = toolbarWindow.Left;
            // A positive neededSpace moves the window left by that many pixels. For example, Left
            // 900 with neededSpace 120 ends at 780.
            double windowLeftEnd = toolbarWindow.Left - neededSpace;
            TargetWindowLeft = windowLeftEnd;

            DoubleAnimation leftAnim;
            leftAnim = new DoubleAnimation(windowLeftStart, windowLeftEnd, durationTime);
            Storyboard.SetTarget(leftAnim, toolbarWindow);
            Storyboard.SetTargetProperty(leftAnim, new PropertyPath("Left"));
            Children.Add(leftAnim);
        }
    }
}
