/*
 * Converts a path or URI string from a binding into an image source, for one-way bindings. A
 * single shared instance is created in the static constructor.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Evdetec.ED.Main
{
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class ImageUrlConverter : IValueConverter
    {
        static ImageUrlConverter()
        {
            Instance = new ImageUrlConverter();
        }

        public static ImageUrlConverter Instance { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must not be null, and its text may be a relative or an absolute URI.
            Uri uri = new Uri(value.ToString(), UriKind.RelativeOrAbsolute);
            return new BitmapImage(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported, so writing back from target to source throws.
            throw new NotImplementedException();
        }
    }
}
