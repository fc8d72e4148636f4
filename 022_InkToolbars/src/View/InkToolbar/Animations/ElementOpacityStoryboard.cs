/*
 * Builds a one-animation storyboard that takes a target's Opacity from its current value to
 * toValue over durationMs milliseconds. The property path is resolved when the storyboard begins,
 * so the target must have an Opacity property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace InkToolbars.View.InkToolbar.Animations
{
    public class ElementOpacityStoryboard : Storyboard
    {
        public ElementOpacityStoryboard(DependencyObject el, double toValue, double durationMs)
        {
            DoubleAnimation opacityAnim = new DoubleAnimation(toValue, TimeSpan.FromMilliseconds(durationMs));
            Children.Add(opacityAnim);
            Storyboard.SetTarget(opacityAnim, el);
            Storyboard.SetTargetProperty(opacityAnim, new PropertyPath("Opacity"));
        }
    }
}
