/*
 * Turns a `WorkItemHistoryWrapper` into display content for binding, picking the form from the
 * converter parameter. A wrapper whose item id is the no-current-work sentinel always shows its
 * summary in angle brackets, whatever the parameter. The parameter "Icon" gives a bitmap of the
 * type's icon; any other string gives the id, a colon and the decoded summary. Other values or a
 * non-string parameter give an empty string.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.utils.converters
{
    public class WorkItemDisplayConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //assume value is a history item
            if (value is WorkItemHistoryWrapper)
            {
                WorkItemHistoryWrapper historyWrapper = (WorkItemHistoryWrapper)value;
                // For example, a sentinel wrapper with summary "None" displays as "< None >".
                if (historyWrapper != null && historyWrapper.ItemId.Equals("_NO_CURRENT_WORK_ID_"))
                {
                    return "< " + historyWrapper.Summary + " >";
                }

                if (parameter is string)
                {
                    string wants = (string)parameter;
                    if (wants == "Icon")
                    {
                        try
                        {
                            // With no icon URL an empty bitmap is returned, and a load failure is
                            // traced and also gives an empty bitmap.
                            return historyWrapper.Type.IconURL != null ? new BitmapImage(historyWrapper.Type.IconURL) : new BitmapImage();
                        }
                        catch (Exception exception)
                        {
                            RTCTrace.Msg(TraceLevel.Warning, exception.Message);
                            //Cannot find a better way to present an unknown image
                            return new BitmapImage();
                        }
                    }
                    else
                    {
                        // Summaries are HTML-decoded before display, so "&amp;" shows as "&".
                        return historyWrapper.Id + WorkItemUIResources.COLON + HttpUtility.HtmlDecode(historyWrapper.Summary);
                    }
                }
            }
            //Give up on this
            return string.Empty;
        }

        /// <summary>
        /// The conversion is one-way, so a binding that writes back gets a `NotSupportedException`.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
