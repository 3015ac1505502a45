using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.@internal.common.rest;

// ReSharper disable once CheckNamespace
namespace com.ibm.team.workitem.ui
{

    namespace wrappers
    {
        public class WorkItemMenuWrapper
        {
            private readonly object describingObject;
            private readonly string name;
            private readonly RoutedEventHandler menuClickedEventHandler;

            /// <summary>
            /// Holds the object a menu entry stands for, its label, icon and click handler; name
            /// serves as both ToString and DisplayName.
            /// </summary>
            public WorkItemMenuWrapper(object describingObject, string name, Image icon, RoutedEventHandler menuClickedEventHandler)
            {
                this.describingObject = describingObject;
                this.name = name;
                Icon = icon;
                this.menuClickedEventHandler = menuClickedEventHandler;
            }

            public object DescribingObject => describingObject;

            public Image Icon { get; set; }

            public RoutedEventHandler MenuClickedEventHandler => menuClickedEventHandler;

            public override string ToString()
            {
                return name;
            }

            public string DisplayName => name;
        }
    }

    namespace utils.converters
    {
        public class ProjectAreaDTOConverter : System.Windows.Data.IValueConverter
        {

            #region IValueConverter Members

            /// <summary>
            /// Shows a project area's name; any other value is shown through ToString, and a null
            /// value throws.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is ProjectAreaDTO)
                {
                    return ((ProjectAreaDTO)value).Name;
                }
                return value.ToString();
            }

            /// <summary>
            /// One-way only; binding back to the source throws.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
