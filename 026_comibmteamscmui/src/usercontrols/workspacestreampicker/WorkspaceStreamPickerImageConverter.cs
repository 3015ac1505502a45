/*
 * Chooses the icon for a list entry bound to a WorkspaceStreamItem. Entries whose details are
 * marked as a stream get the stream icon and all others get the workspace icon, while null and the
 * shared separator item get no image. The icons are loaded once per converter instance from
 * relative URIs that join the folder constant and a file name. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class WorkspaceStreamPickerImageConverter : IValueConverter
    {

        WorkspaceStreamItem DummyWorkspace = WorkspaceStreamPickerConstants.DUMMY_WORKSPACE;

        /// <summary>
        /// For example the stream icon URI is ..\\..\\images\\stream_obj.gif.
        /// </summary>
        BitmapImage streamIcon = new BitmapImage(new Uri(WorkspaceStreamPickerConstants.RELATIVEPATH + WorkspaceStreamPickerConstants.STREAM_ICON, UriKind.Relative));
        BitmapImage workspaceIcon = new BitmapImage(new Uri(WorkspaceStreamPickerConstants.RELATIVEPATH + WorkspaceStreamPickerConstants.WORKSPACE_ICON, UriKind.Relative));
        BitmapImage separatorIcon = new BitmapImage(new Uri(WorkspaceStreamPickerConstants.RELATIVEPATH + WorkspaceStreamPickerConstants.SEPARATOR_ICON, UriKind.Relative));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // The separator is caught before Workspace.Stream is read, so it gets no icon.
            if ((WorkspaceStreamItem)value == DummyWorkspace)
            {
                return null;
            }
            if (((WorkspaceStreamItem)value).Workspace.Stream)
            {
                return streamIcon;
            }
            else
            {
                return workspaceIcon;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
