/*
 * Provides an animation timeline for GridLength values such as column widths, which the built-in
 * double animations cannot drive. It interpolates in a straight line between its From and To
 * dependency properties using the clock's progress, and it always produces pixel lengths.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.Animations
{
	 public class GridLengthAnimation : AnimationTimeline
	 {
	 
			/// <summary>
			/// Only the numeric Value is read during animation, and the unit type is ignored. An
			/// unset From reads as a default GridLength whose Value is 0.
			/// </summary>
			public GridLength From
			{
				 get { return (GridLength)GetValue(FromProperty); }
				 set { SetValue(FromProperty, value); }
			}

			public GridLength To
			{
				 get { return (GridLength)GetValue(ToProperty); }
				 set { SetValue(ToProperty, value); }
			}

			// By default, the return type is the type on which this Timeline 
			// operates (it is GridLength in this example).
			public override Type TargetPropertyType
			{
				 get { return typeof(GridLength); }
			}

			// We must override this for animations. 
			protected override Freezable CreateInstanceCore()
			{
				 return new GridLengthAnimation();
			}

			/// <summary>
			/// Both properties are registered without metadata, so their defaults are
			/// default(GridLength).
			/// </summary>
			static GridLengthAnimation()
			{
				 FromProperty =
					 DependencyProperty.Register(
						  "From",
						  typeof(GridLength),
							typeof(GridLengthAnimation)
					 );

				 ToProperty = DependencyProperty.Register(
						"To",
						typeof(GridLength),
							typeof(GridLengthAnimation)
				 );
			}

			// This method is the heart of an animation...
			public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
			{
                // The origin and destination values passed in are ignored; only From and To are
                // used.
                GridLength fromValue = ((GridLength)GetValue(GridLengthAnimation.FromProperty));
                GridLength toValue = ((GridLength)GetValue(GridLengthAnimation.ToProperty));

                double fromValueDouble = fromValue.Value;
                double toValueDouble = toValue.Value;

                // Both branches give the same point on the line. Example: From 100, To 40 at
                // progress 0.25 gives 0.75 × 60 + 40 = 85, which equals 100 − 0.25 × 60.
                if (fromValueDouble > toValueDouble)
                {
                    return new GridLength(( 1 - animationClock.CurrentProgress.Value) * (fromValueDouble - toValueDouble) + toValueDouble, GridUnitType.Pixel);
                }

				 return new GridLength(animationClock.CurrentProgress.Value * (toValueDouble - fromValueDouble) + fromValueDouble, GridUnitType.Pixel);
			}

    
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;
    }
}
