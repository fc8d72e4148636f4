using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace InkToolbars.View.InkToolbar.Components
{
    public class CircleButtonContentWidthConverter : IMultiValueConverter
    {
        // This class is to help determine the margin amount to place inside a circle
        // based on a standard margin and the width of an existing element.

        Double factor = ((1 / Math.Cos(Math.PI / 4) - 1) / 2);

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness descMargin = new Thickness(2.0);
            Double childMax = 0.0;

            // Any unexpected input falls back to a margin of 2 and a child width of 0. Width is
            // NaN when it has not been set, and the result is then NaN.
            if (values != null)
            {
                // According to documentation values should be the exact same type as we passed in in XAML therefore
                // the tests in this loop shouldn't fail -- unless XAML creates a new Thickness from the resource instead of
                // bypassing the resource entirely.
                if (values.Length == 2)
                {
                    if (values[0] is Thickness)
                    {
                        descMargin = (Thickness)values[0];
                    }

                    if (values[1] is FrameworkElement)
                    {
                        childMax = (values[1] as FrameworkElement).Width;
                    }
                }
            }

            Double marginMax = Math.Max(Math.Max(descMargin.Left, descMargin.Right), Math.Max(descMargin.Top, descMargin.Bottom));
            Double newMargin = factor * (childMax + 2 * marginMax);

            // Clamped so that a negative margin or width never gives a negative Thickness.
            return new Thickness(Math.Max(0, newMargin));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
