/*
 * Animates the opacity of a panel's background brush, not of the panel itself, from the brush's
 * current value to targetOpacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace InkToolbars.View.InkToolbar.Animations
{
    public class PanelBackgroundOpacityAnimation : Storyboard
    {
        public PanelBackgroundOpacityAnimation(Panel p, double targetOpacity, double durationMs)
        {
            // This path resolves only when the panel's Background is a SolidColorBrush.
            PropertyPath pp = new PropertyPath("(Panel.Background).(SolidColorBrush.Opacity)");
            
            DoubleAnimation backgroundOpacity = new DoubleAnimation(targetOpacity, TimeSpan.FromMilliseconds(durationMs));
            Storyboard.SetTargetProperty(backgroundOpacity, pp);
            Storyboard.SetTarget(backgroundOpacity, p);
            Children.Add(backgroundOpacity);
        }
    }
}
