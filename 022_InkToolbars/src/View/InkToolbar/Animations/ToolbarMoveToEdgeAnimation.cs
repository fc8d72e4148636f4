/*
 * Storyboard that slides a toolbar window sideways by neededSpace, left or right, after a start
 * delay, with an optional vertical shift. Both moves share one sine ease-out, one duration and one
 * delay, so they finish together. The dock button case uses the longer delay resource.
 * TargetWindowLeft and TargetWindowTop record the end position for the caller.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DraveZo;

namespace InkToolbars.View.InkToolbar.Animations
{
    public class ToolbarMoveToEdgeAnimation : Storyboard
    {
        public double TargetWindowLeft { get; set; }
        public double TargetWindowTop { get; set; }

        public ToolbarMoveToEdgeAnimation(DisplayUtils dispUtils, ToolbarSize size, double neededSpace, bool moveRight, Window toolbarWindow, bool isDockButton, double optYOffset = 0)
        {

            double animationDurationms = (double)dispUtils.GetResource(size, "doubleWheelFeedbackAnimationDurationMs");
            double animationDelayDurationms = 0;
            if (!isDockButton)
            {
                animationDelayDurationms = (double)dispUtils.GetResource(size, "doubleWheelMoveToEdgeAnimationDelayDurationMs");
            }
            else
            {
                animationDelayDurationms = (double)dispUtils.GetResource(size, "doubleWheelMoveToEdgeAnimationLongerDelayDurationMs");
            }

            var animationDuration = TimeSpan.FromMilliseconds(animationDurationms);
            var animationDelayDuration = TimeSpan.FromMilliseconds(animationDelayDurationms);

            // Both ends come from the window's position at construction time, so moving the window
            // before Begin does not change them.
            double toolbarWindowLeftSource = toolbarWindow.Left;
            double toolbarWindowLeftTarget = 0;
            
         
            SineEase mEase = new SineEase();
            mEase.Ease(1);
            mEase.EasingMode = EasingMode.EaseOut;

            // Left 100 and neededSpace 40 give a target of 140 when moving right and 60 when
            // moving left.
            if (moveRight)
            {
                toolbarWindowLeftTarget = toolbarWindow.Left + neededSpace;
            }
            else
            {
                toolbarWindowLeftTarget = toolbarWindow.Left - neededSpace;
            }

            TargetWindowLeft = toolbarWindowLeftTarget;
            DoubleAnimation toolbarWindowLeftAnimation = new DoubleAnimation(toolbarWindowLeftSource, toolbarWindowLeftTarget, animationDuration);
            toolbarWindowLeftAnimation.BeginTime = animationDelayDuration;
            toolbarWindowLeftAnimation.EasingFunction = mEase;
            Storyboard.SetTarget(toolbarWindowLeftAnimation, toolbarWindow);
            Storyboard.SetTargetProperty(toolbarWindowLeftAnimation, new PropertyPath("Left"));

            // TargetWindowTop is set even when no vertical animation is added, and then it equals
            // the current Top.
            TargetWindowTop = toolbarWindow.Top + optYOffset;
            // An offset within 0.01 of zero adds no Top animation.
            if (!optYOffset.Near(0, 0.01))
            {
                double toolbarWindowTopSource = toolbarWindow.Top;
                double toolbarWindowTopTarget = TargetWindowTop;
                DoubleAnimation toolbarWindowTopAnimation = new DoubleAnimation(toolbarWindowTopSource, toolbarWindowTopTarget, animationDuration);
                toolbarWindowTopAnimation.BeginTime = animationDelayDuration;
                toolbarWindowTopAnimation.EasingFunction = mEase;
                Storyboard.SetTarget(toolbarWindowTopAnimation, toolbarWindow);
                Storyboard.SetTargetProperty(toolbarWindowTopAnimation, new PropertyPath("Top"));
                this.Children.Add(toolbarWindowTopAnimation);
            }

            this.Children.Add(toolbarWindowLeftAnimation);
        }




    }
}
