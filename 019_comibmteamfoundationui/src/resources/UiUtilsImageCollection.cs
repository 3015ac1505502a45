/*
 * Builds pack URIs into the UiUtils assembly's images folder and loads them as frozen bitmaps.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.ibm.team.foundation.ui.resources
{
    /// <summary>
    /// The images that this assembly carries under resources/images.
    /// </summary>
    public static class UiUtilsImageCollection
    {
        public static Uri GetImageUri(string name)
        {
            return new Uri("pack://application:,,,/UiUtils;component/src/resources/images/" + name, UriKind.Absolute);
        }

        internal static ImageSource GetImage(string name)
        {
            BitmapImage image = new BitmapImage(GetImageUri(name));
            // A frozen bitmap is read-only and can be used from threads other than the one that
            // made it.
            image.Freeze();
            return image;
        }
    }
}
