/*
 * Animates an idle toolbar window appearing or leaving by running opacity and both scale axes
 * together over the given duration. When arriving, opacity goes from 0 to 1 while scale shrinks
 * from 1.25 to 1.0. When leaving, opacity goes from 1 to 0 while scale grows from 1.0 to 1.25.
 * Every child uses Stop, so the window's own values return once the storyboard ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace InkToolbars.View.InkToolbar.Animations
{
    public class IdleToolbarAnimation : Storyboard
    {
        /// <summary>
        /// Public and mutable; it is read each time a storyboard is built.
        /// </summary>
        public static double LargeScaleValue = 1.25;

        public IdleToolbarAnimation(IdleToolbarWindow el, double durationMs, bool bArriving )
        {
            double opacityStart = bArriving ? 0.0 : 1.0;
            double opacityEnd = bArriving ? 1.0 : 0.0;

            double scaleStart = bArriving ? 1.0 : LargeScaleValue;
            double scaleEnd = bArriving ? LargeScaleValue : 1.0;


            DoubleAnimation opacityAnim = new DoubleAnimation(opacityStart, opacityEnd, TimeSpan.FromMilliseconds(durationMs));
            opacityAnim.FillBehavior = FillBehavior.Stop;
            Children.Add(opacityAnim);
            Storyboard.SetTarget(opacityAnim, el);
            Storyboard.SetTargetProperty(opacityAnim, new PropertyPath("Opacity"));

            // The scale paths resolve only if the window's RenderTransform is a ScaleTransform.
            DoubleAnimation scaleXAnim = new DoubleAnimation(scaleEnd, scaleStart, TimeSpan.FromMilliseconds(durationMs));
            scaleXAnim.FillBehavior = FillBehavior.Stop;

            Children.Add(scaleXAnim);
            Storyboard.SetTarget(scaleXAnim, el);
            Storyboard.SetTargetProperty(scaleXAnim, new PropertyPath("(Window.RenderTransform).(ScaleTransform.ScaleX)"));

            DoubleAnimation scaleYAnim = new DoubleAnimation(scaleEnd, scaleStart, TimeSpan.FromMilliseconds(durationMs));
            scaleYAnim.FillBehavior = FillBehavior.Stop;
            Children.Add(scaleYAnim);
            Storyboard.SetTarget(scaleYAnim, el);
            Storyboard.SetTargetProperty(scaleYAnim, new PropertyPath("(Window.RenderTransform).(ScaleTransform.ScaleY)"));
        }
    }
}
