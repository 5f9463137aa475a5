/*
 * Passes a boolean binding value through unchanged and supports only one-way bindings, since
 * ConvertBack throws.
 */
using System;

namespace Presentation_App.Converters
{
    public class VisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws for null or any non-bool value.
            return (bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
