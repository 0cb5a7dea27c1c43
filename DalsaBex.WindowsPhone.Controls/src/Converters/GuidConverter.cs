/*
 * Converts a bound value to a Guid by parsing its string form, and converts a Guid back to text;
 * anything unparsable gives Guid.Empty.
 */
using System;
using System.Windows.Data;

namespace DalsaBex.WindowsPhone.Controls.Converters
{
    public class GuidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws on ToString and, like a malformed string, falls through to
                // Guid.Empty.
                return new Guid(value.ToString());
            }
            catch { return Guid.Empty; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Guid)
                return ((Guid)value).ToString();
            // Any value that is not a Guid converts back to an empty string.
            return string.Empty;
        }
    }
}
