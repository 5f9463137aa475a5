/*
 * Parses a bound string, such as a color name or hex code, into a Color with ColorTypeConverter;
 * converting back always yields the string White.
 */
using Microsoft.Maui.Graphics.Converters;

namespace Presentation_App.Converters
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value makes the cast throw InvalidCastException.
            return new ColorTypeConverter().ConvertFromInvariantString((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "White";
        }
    }
}
