using System;
using System.Windows.Data;
using System.Globalization;

namespace libProperties2 {
	class ThicknessToRoundingRadiusValueConverter : IValueConverter {

		#region IValueConverter Members

		/// <summary>
		/// Half of the thickness, e.g. 6 becomes 3. The value must be a boxed float, or the cast
		/// throws.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return ((float)value) / 2f;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
	}

	class ThicknessModifierValueConverter : IValueConverter {

		#region IValueConverter Members

		/// <summary>
		/// Adds the binding parameter parsed as a float, e.g. value 2 with parameter "1.5" gives
		/// 3.5. Parsing uses the invariant culture, not the culture argument.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			float modifier = float.Parse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			return ((float)value) + modifier;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
		#endregion
	}
}
