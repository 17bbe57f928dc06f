/*
 * WPF binding converter that returns true when the bound value is null and false otherwise;
 * converting back always throws, so bindings using it must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EvroNo.Client.Converters
{
    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null; // Now a binary value
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException("IsNullConverter can only be used OneWay.");
        }
    }
}
