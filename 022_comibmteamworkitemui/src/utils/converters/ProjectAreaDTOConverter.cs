/*
 * A WPF value converter for showing project areas as text: a ProjectAreaDTO becomes its Name, and
 * any other value becomes its ToString text.
 */
using System;
using com.ibm.team.process.@internal.common.rest;

// ReSharper disable once CheckNamespace
namespace com.ibm.team.workitem.ui
{

    namespace utils.converters
    {
        public class ProjectAreaDTOConverter : System.Windows.Data.IValueConverter
        {

            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is ProjectAreaDTO)
                {
                    return ((ProjectAreaDTO)value).Name;
                }
                return value.ToString();
            }

            /// <summary>
            /// Converting back always throws, so only bindings that go from source to target can
            /// use this converter.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
