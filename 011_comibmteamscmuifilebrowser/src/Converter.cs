/*
 * Turns a RepositoryItemViewModel bound in XAML into its icon image by passing the node's Icon
 * name to ImagePool.GetImageSource; a null node or an empty Icon yields null, so no image is
 * shown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace com.ibm.team.scm.ui.filebrowser
{
    /// <summary>
    /// Converts a tree node to the image source of its icon.
    /// </summary>
    [ValueConversion(typeof(RepositoryItemViewModel), typeof(ImageSource))]
    internal class Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-null value of any other type makes this cast throw InvalidCastException.
            RepositoryItemViewModel node = (RepositoryItemViewModel)value;
            if (String.IsNullOrEmpty(node.Icon))
            {
                return null;
            }

            return ImagePool.GetImageSource(node.Icon);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported; writing a value back through this converter
            // throws.
            throw new NotSupportedException();
        }
    }
}
