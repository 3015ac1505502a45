using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.ibm.team.filesystem.changesummary.view
{
    /// <summary>
    /// The images of the change summary, loaded from this assembly's images folder.
    /// </summary>
    internal static class ImagePool
    {
        public static ImageSource GetImageSource(String iconName)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + typeof(ImagePool).Assembly.GetName().Name + ";component/images/" + iconName, UriKind.Absolute));
        }
    }
}
