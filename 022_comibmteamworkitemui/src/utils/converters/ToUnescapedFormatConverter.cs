/*
 * A one-way WPF value converter that HTML-decodes the value's string form, so "&amp;" shows as
 * "&"; a null value gives null, and ConvertBack returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Web;

namespace com.ibm.team.workitem.ui.utils.converters
{
    public class ToUnescapedFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value != null)
            {
                return HttpUtility.HtmlDecode(value.ToString());
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // We don't need to implement this method since it is one
            // way conversion.
            return value;
        }
    }
}
