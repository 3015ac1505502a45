/*
 * Chooses the text brush for a list entry: light gray for the shared separator item, black for
 * everything else. The separator is recognised by reference against the instance from the
 * constants class, and only one-way conversion is supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class WorkspaceStreamPickerFontColorConverter : IValueConverter
    {

        WorkspaceStreamItem DummyWorkspace = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;
        /// <summary>
        /// Brushes are made once per converter instance and reused for every entry.
        /// </summary>
        Brush BlackBrush = new SolidColorBrush(Colors.Black);
        Brush GrayBrush = new SolidColorBrush(Colors.LightGray);
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value passes the cast and gets black.
            if ((WorkspaceStreamItem)value == DummyWorkspace)
            {
                return GrayBrush;
            }
            else
            {
                return BlackBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
