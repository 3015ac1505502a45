/*
 * Pass-through value converter: Convert returns the bound value unchanged, and ConvertBack always
 * throws, so only one-way bindings work. A shared instance is exposed through the static Instance
 * field.
 */
using System;
using System.Windows.Data;
using com.ibm.team.filesystem.ui.resources;

namespace com.ibm.team.filesystem.ui.util
{
    public class GetImageSource : IValueConverter
    {
        public static GetImageSource Instance = new GetImageSource();

         public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception(FilesystemUIResources.NotImplemented);
        }
    }
}
