/*
 * WPF binding converter that renders a contributor working copy as text: its HTML-decoded name,
 * then " - " and its HTML-decoded process area names separated by commas; any other value passes
 * through unchanged, and converting back is not supported.
 */
using System;
using com.ibm.team.process.common;
using System.Windows.Data;
using System.Globalization;
using System.Web;

namespace com.ibm.team.process.ui.utils
{
    public class ContributorWorkingCopyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ContributorWorkingCopy)
            {
                ContributorWorkingCopy contributor = (ContributorWorkingCopy)value;
                string result = HttpUtility.HtmlDecode(contributor.Name);

                // With a null or empty area list the result is just the decoded name.
                if (contributor.ProcessAreas != null)
                {
                    foreach (ProcessAreaWorkingCopy pa in contributor.ProcessAreas)
                    {
                        int index = contributor.ProcessAreas.IndexOf(pa);
                        if (index == 0)
                            result += " - ";
                        result += HttpUtility.HtmlDecode(pa.Name);
                        // Trace: name N with areas X and Y gives "N - X, Y".
                        if (index != contributor.ProcessAreas.Count - 1)
                            result += ", ";
                    }
                }
                return result;
            }
            // Null and values of other types are returned as given.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
