using System;
using System.Windows.Data;

namespace libProperties2
{
    /// <summary>
    /// Shifts a double down by a fixed amount, for example 120.0 with LowerTo 20 gives 100.0. The
    /// value must be a boxed double or the cast throws.
    /// </summary>
    internal class LowerDoubleValueConverter : IValueConverter
    {
        public double LowerTo { get; set; }

        public object Convert(
               object value, Type targetType,
               object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - LowerTo;
        }

        public object ConvertBack(
           object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so a two-way binding through this converter fails on
            // write-back.
            throw new NotSupportedException();
        }
    }
}
