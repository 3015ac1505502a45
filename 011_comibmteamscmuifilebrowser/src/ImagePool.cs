/*
 * Builds pack URIs for icon files in the images folder of this assembly and loads them as WPF
 * images. GetImage wraps GetImageSource, which wraps GetImageUri; both loaders log a caught
 * exception through RTCTrace as a warning and return null instead of rethrowing it.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.scm.ui.filebrowser.resources;

namespace com.ibm.team.scm.ui.filebrowser
{
    public class ImagePool
    {
        public string WORKSPACE_IMAGE = RepositoryBrowserResources.ICON_WORKSPACE;
        public string STREAM_IMAGE = RepositoryBrowserResources.ICON_STREAM;
        public string COMPONENT_IMAGE = RepositoryBrowserResources.ICON_COMPONENT;
        public string FOLDER_IMAGE = RepositoryBrowserResources.ICON_FOLDER;
        public string FILE_IMAGE = RepositoryBrowserResources.ICON_FILE;
        public string SYM_LINK_IMAGE = RepositoryBrowserResources.ICON_SYM_LINK;

        /// <summary>
        ///  Constants used to construct the pack URI to image resources used by this plugin.
        /// </summary>
        private static readonly String ASSEMBLY_PATH = typeof(ImagePool).Assembly.GetName().Name;
        private static readonly String IMAGE_PATH_PREFIX = "pack://application:,,," + "/" + ASSEMBLY_PATH + ";component/images/";
        public const String REPOSITORYFILES_ICON = "filesystem_view.gif";
        
        private const String PACK_NAME = "pack://application:,,,/";
        private const String COMPONENT_RESOURCE_PATH = ";component/images/";
        
        public static Uri GetImageUri(String iconName)
        {
            // iconName is appended unchanged, so it must be a file name relative to the images
            // folder.
            return new Uri(IMAGE_PATH_PREFIX + iconName, UriKind.Absolute);
        }

        public static BitmapImage GetImageSource(String iconName)
        {
            try
            {
                Uri uri = GetImageUri(iconName);
                return new BitmapImage(uri);
            }
            catch (Exception e)
            {
                // If we can't find the icon just return a null icon
                // rather than throwing an exception.
                RTCTrace.Msg(TraceLevel.Warning, "Exception occurred in getting Image: " + e.ToString());
            }

            return null;
        }

        public static Image GetImage(String iconName)
        {
            try
            {
                // Constructs the image directly from the uri.
                Image image = new Image();
                // Source is null when loading failed, and an Image with no source is still
                // returned in that case.
                image.Source = GetImageSource(iconName);
                return image;

            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, ex.ToString());
            }
            // Reached only when creating the Image control or setting its Source throws.
            return null;
        }
    }
}
