/*
 * Fades several elements to one shared opacity. It adds one animation per element, each running
 * from that element's current value to toValue over durationMs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace InkToolbars.View.InkToolbar.Animations
{
    public class MultipleElementsOpacityStoryboard : Storyboard
    {
        public MultipleElementsOpacityStoryboard(double toValue, double durationMs, params UIElement[] uiElementsToAnimate)
        {
            // The array must not be null; an empty array yields a storyboard with no children.
            foreach (UIElement element in uiElementsToAnimate)
            {
                DoubleAnimation opacityAnim = new DoubleAnimation(toValue, TimeSpan.FromMilliseconds(durationMs));
                Storyboard.SetTarget(opacityAnim, element);
                Storyboard.SetTargetProperty(opacityAnim, new PropertyPath("Opacity"));
                Children.Add(opacityAnim);
            }
        }
    }
}
