using System;
using System.Web;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.utils.converters
{
    /// <summary>
    /// A one-way WPF converter that turns a `WorkItemSummary` into display content for rows in the
    /// result list. The separator summary becomes a heading label whatever the parameter is. The
    /// parameter "Icon" gives the type's icon bitmap, any other string gives text, and other values
    /// give an empty string.
    /// </summary>
    public class WorkItemSummaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is WorkItemSummary)
            {
                WorkItemSummary workItemSummary = (WorkItemSummary)value;
                if (workItemSummary.Equals(WorkItemSelector.RepositoryMatchSeparator))
                {
                    return WorkItemUIResources.WorkItemSelector_REPOSITORY_MATCHES_LABEL;
                }

                if (parameter is String)
                {
                    String parm = (String)parameter;
                    if ("Icon".Equals(parm))
                    {
                        try
                        {
                            // No icon URL gives an empty `BitmapImage`. A URL that fails to load
                            // is logged as a warning and also gives an empty image, so the binding
                            // still gets a value.
                            return (workItemSummary.Type.IconURL != null) ? new BitmapImage(workItemSummary.Type.IconURL) : new BitmapImage();
                        }
                        catch(Exception e)
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.Message);
                            return new BitmapImage();
                        }
                    }

                    // For example, id 42 with summary "a &amp; b" gives "42", then the colon
                    // resource, then "a & b", with HTML entities decoded.
                    return workItemSummary.Id + WorkItemUIResources.COLON + HttpUtility.HtmlDecode(workItemSummary.Summary);
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
