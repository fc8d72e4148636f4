/*
 * Storyboard that slides a toolbar window vertically by neededSpace over the wheel feedback
 * duration; a positive value moves it down. TargetWindowTop holds the final Top so callers can
 * apply it once the animation ends.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

using DraveZo;

namespace InkToolbars.View.InkToolbar.Animations
{
    class ToolbarLocationChangedOffTopEdgeAnimation : Storyboard
    {
        public double TargetWindowTop { get; set; }
        public ToolbarLocationChangedOffTopEdgeAnimation(DisplayUtils dispUtils, ToolbarSize size, double neededSpace, System.Windows.Controls.ColumnDefinition colDef, Window toolbarWindow)
        {

            var animationDuration = TimeSpan.FromMilliseconds((double)dispUtils.GetResource(size, "doubleWheelFeedbackAnimationDurationMs"));

            double toolbarWindowTopSource = toolbarWindow.Top;
            // Both ends are fixed at construction: Top 0 and neededSpace 30 animate from 0 to 30.
            double toolbarWindowTopTarget = toolbarWindow.Top + neededSpace;
            TargetWindowTop = toolbarWindowTopTarget;
            DoubleAnimation toolbarWindowTopAnimation = new DoubleAnimation(toolbarWindowTopSource, toolbarWindowTopTarget, animationDuration);
            Storyboard.SetTarget(toolbarWindowTopAnimation, toolbarWindow);
            Storyboard.SetTargetProperty(toolbarWindowTopAnimation, new PropertyPath("Top"));
            this.Children.Add(toolbarWindowTopAnimation);
        }
    }
}
