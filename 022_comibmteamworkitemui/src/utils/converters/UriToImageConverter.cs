/*
 * One-way WPF converter. A Uri becomes a BitmapImage of that address; if construction throws, the
 * message is traced as a warning and an empty BitmapImage is returned instead. Any value that is
 * not a Uri, including null, also yields an empty BitmapImage. ConvertBack always throws, with a
 * resource message.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.utils.converters
{
    internal class UriToImageConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result;

            if (value is Uri)
            {
                try
                {
                    Uri uri = (Uri)value;
                    result = new BitmapImage(uri);
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.Message);
                    result = new BitmapImage();
                }
            }
            else
            {
                return new BitmapImage();
            }

            return result;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception(WorkItemUIResources.ConverterException);
        }
    }
}
