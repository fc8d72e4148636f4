using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace libProperties2
{
    /// <summary>
    /// Turns a path or URI string into an image. It never throws on input: empty, null or invalid
    /// values produce an empty BitmapImage.
    /// </summary>
    public class StringToImageSourceValueConverter : IValueConverter
    {
        public object Convert(
               object value, Type targetType,
               object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return new BitmapImage();
            }

            try
            {
                // RelativeOrAbsolute accepts both pack or relative paths and full file URIs. A
                // malformed string throws, and the catch falls back to an empty image.
                return new BitmapImage(new Uri(value.ToString(), UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                return new BitmapImage();
            }
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
