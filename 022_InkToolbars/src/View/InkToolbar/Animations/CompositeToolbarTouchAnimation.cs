/*
 * Builds one storyboard that reflects whether the toolbar is touched. It fades one element toward
 * a touched or normal opacity and animates ShadowWidth on each given grid to a size-specific
 * width. All animations share the duration resource.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DraveZo;
using InkToolbars.View.BoardAwareControls;

namespace InkToolbars.View.InkToolbar.Animations
{
    public class CompositeToolbarTouchAnimation : Storyboard
    {
        public CompositeToolbarTouchAnimation(DisplayUtils dispUtils, ToolbarSize size, bool bIsTouched, UIElement opacityTarget, params ShadowedBoardGrid[] shadowGrids)
        {
            TimeSpan durationTime = TimeSpan.FromMilliseconds((double)dispUtils.GetResource(size, "doubleWheelFeedbackAnimationDurationMs"));

            //Animating the opacity of the toolbar
            double startingOpacity = bIsTouched ? 0.4 : 0.9;
            // Only a To value is given, so the fade starts from the element's current opacity and
            // ends at 0.4 when touched or 0.9 otherwise.
            DoubleAnimation opacityAnim = new DoubleAnimation(startingOpacity, durationTime);
            Storyboard.SetTarget(opacityAnim, opacityTarget);
            Storyboard.SetTargetProperty(opacityAnim, new PropertyPath("Opacity"));
            Children.Add(opacityAnim);

            //Animating the shadow width of the toolbar
            double shadowWidthResource = (double)dispUtils.GetResource(size, bIsTouched ? "doubleShadowWidthTouched" : "doubleShadowWidthNormal");

            // A null array adds no shadow animations; otherwise each grid gets its own animation,
            // all running to the same width.
            if (shadowGrids != null)
            {
                foreach (ShadowedBoardGrid grid in shadowGrids)
                {
                    DoubleAnimation shadowAnim = new DoubleAnimation(shadowWidthResource, durationTime);
                    Storyboard.SetTarget(shadowAnim, grid);
                    Storyboard.SetTargetProperty(shadowAnim, new PropertyPath("ShadowWidth"));
                    Children.Add(shadowAnim);
                }
            }
        }
    }
}
