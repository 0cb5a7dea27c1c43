/*
 * Binding converter that picks one of two brushes by whether the bound value is a sequence with
 * any non-null item. Values that are not enumerable, including null, convert to null. Converting
 * back always yields null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace DalsaBex.WindowsPhone.Controls.Converters
{
    public class GroupToBrushValueConverter : IValueConverter
    {
        public Brush HasItemsBrush { get; set; }
        public Brush NoItemsBrush { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as IEnumerable;
            object answer = null;

            if (list != null)
            {
                // OfType skips null entries, so an empty string or a list holding only nulls gets
                // NoItemsBrush. Only the first item is enumerated.
                answer = list.OfType<object>().FirstOrDefault() == null ? NoItemsBrush : HasItemsBrush;
            }
            return answer;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
