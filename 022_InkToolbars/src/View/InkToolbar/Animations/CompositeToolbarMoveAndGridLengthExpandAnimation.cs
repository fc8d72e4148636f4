/*
 * Widens a grid column while moving the window left by the same amount, so the window's right edge
 * stays where it was as the column grows. Both animations run together in one storyboard and share
 * a duration taken from the size-specific resources. The end values are computed once in the
 * constructor and exposed through the two read-only properties.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using DraveZo;
using InkToolbars.View.InkToolbar;

namespace InkToolbars.View.InkToolbar.Animations
{
    internal class CompositeToolbarMoveAndGridLengthExpandAnimation : Storyboard
    {
        double _targetColWidth;
        double _targetWindowLeft;

        public CompositeToolbarMoveAndGridLengthExpandAnimation(DisplayUtils dispUtils, ToolbarSize size,
            double colWidthStart, double colWidthEnd,
            ColumnDefinition colDef, Window toolbarWindow)
        {
            // The resource must hold a boxed double, or the unboxing cast throws; the same key is
            // used by the other toolbar storyboards.
            TimeSpan durationTime = TimeSpan.FromMilliseconds((double)dispUtils.GetResource(size, "doubleWheelFeedbackAnimationDurationMs"));

            //Animating the Left of the toolbar window
            double windowLeftStart = toolbarWindow.Left;
            // Example: Left 500 and a column going from 40 to 100 give an end Left of 440, so the
            // window moves left by the 60 pixels the column gains; a shrinking column moves the
            // window right instead.
            double windowLeftEnd = toolbarWindow.Left - (colWidthEnd - colWidthStart);
            _targetWindowLeft = windowLeftEnd;

            DoubleAnimation leftAnim;
            leftAnim = new DoubleAnimation(windowLeftStart, windowLeftEnd, durationTime);
            Storyboard.SetTarget(leftAnim, toolbarWindow);
            Storyboard.SetTargetProperty(leftAnim, new PropertyPath("Left"));
            Children.Add(leftAnim);

            //Animation the GridLength of the selected col
            _targetColWidth = colWidthEnd;

            // ColumnDefinition.Width is a GridLength, so the custom GridLengthAnimation drives it
            // instead of a DoubleAnimation; both lengths are built as pixel values.
            GridLengthAnimation gridLengthAnimation = new GridLengthAnimation();
            gridLengthAnimation.From = new GridLength(colWidthStart, GridUnitType.Pixel); 
            gridLengthAnimation.To = new GridLength(colWidthEnd, GridUnitType.Pixel); 
            gridLengthAnimation.Duration = durationTime;
 
            Storyboard.SetTarget(gridLengthAnimation, colDef);
            Storyboard.SetTargetProperty(gridLengthAnimation, new PropertyPath("Width"));
            Children.Add(gridLengthAnimation);
        }

        public double TargetColWidth
        {
            get { return _targetColWidth; }
        }

        public double TargetWindowLeft
        {
            get { return _targetWindowLeft; }
        }
    }
}
