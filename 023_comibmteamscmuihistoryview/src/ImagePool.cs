/*
 * Builds WPF pack URIs, image sources and Image controls for icons stored as resources under
 * images/ in an assembly, and also builds plain relative path strings. The constants name the icon
 * folders and files. Overloads without an assembly name use the assembly containing this class and
 * delegate to the overloads that take one, so every image path is built in GetImageUri. Only
 * GetRelativeImagePath adds a missing slash, so other callers pass folder constants that already
 * end in one.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.ibm.team.scm.ui.historyview
{
    public static class ImagePool
    {

        public const String PACK_NAME = "pack://application:,,,/";
        public const String COMPONENT_RESOURCE_PATH = ";component/images/";
        public const String RESOURCE_PATH = "resources/";
        public const String FORWARD_SLASH = "/";
        public const String BACKWARD_SLASH = @"\";
        public const String ENABLED = "EnabledIcons/";
        public const String DISABLED = "DisabledIcons/";
        public const String OBJS = "Objects/";
        public const String NAVIGATOR = "Navigator/";

        public const String REFRESH_QUERY = "refresh.gif";
        public const String IN_STREAM = "stream.gif";
        public const String IN_HIGHER = "histstream.gif";
        public const String IN_REPOSITORY = "histrepo.gif";
        public const String VIEW_HISTORY = "historyview.gif";
        public const String BASELINE = "baseline_obj.gif";
        public const String CHANGE_SET = "change_obj.gif";
        public const String CHANGE_SET_WITH_WORK_ITEM = "chng-plus_obj.gif";
        public const String CHANGE_SET_WITH_WORK_ITEMS = "chng-plus-many_obj.gif";
        public const String VIEW_MENU_ICON = "view_menu.gif";
        public const String SHOW_CHECKIN_HISTORY_CHECKED_ICON = "checked.gif";
        public const String DELETE_ICON = "delete_edit.gif";

        /// <summary>
        /// Uses the assembly's simple name, which is what the component segment of a pack URI
        /// expects.
        /// </summary>
        public static Uri GetImageUri(String iconName, String relativePath)
        {
            String assemblyName = typeof(ImagePool).Assembly.GetName().Name;
            return GetImageUri(iconName, relativePath, assemblyName);
        }
        public static Uri GetImageUri(String iconName, String relativePath, String assemblyName)
        {
            String path = PACK_NAME + assemblyName + COMPONENT_RESOURCE_PATH + relativePath + iconName;
            return new Uri(path, UriKind.Absolute);
        }
        public static String GetResourcePath(String iconName, String relativePath)
        {
            // Gives a path under resources/, not a pack URI and not under images/, e.g.
            // resources/Objects/baseline_obj.gif.
            return RESOURCE_PATH + relativePath + iconName;
        }
        public static ImageSource GetImageSource(String iconName, String relativePath, String assemblyName)
        {
            Uri u = GetImageUri(iconName, relativePath, assemblyName);
            return new BitmapImage(u);
        }
        public static ImageSource GetImageSource(String iconName, String relativePath)
        {
            String assemblyName = typeof(ImagePool).Assembly.GetName().Name;
            return GetImageSource(iconName, relativePath, assemblyName);
        }
        public static System.Windows.Controls.Image GetImage(String iconName, String relativePath, String assemblyName)
        {
            ImageSource ic = GetImageSource(iconName, relativePath, assemblyName);
            // Each call creates a new Image control, and a WPF element can have only one visual
            // parent, so results are not shared between places.
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            image.Source = ic;
            return image;
        }
        public static System.Windows.Controls.Image GetImage(String iconName, String relativePath)
        {
            String assemblyName = typeof(ImagePool).Assembly.GetName().Name;
            return GetImage(iconName, relativePath, assemblyName);
        }

        public static String GetRelativeImagePath(String iconName, String relativePath)
        {
            // Appends a forward slash only when neither kind of slash ends the folder, so
            // "Navigator" and "Navigator/" both give "Navigator/refresh.gif".
            if (!relativePath.EndsWith(FORWARD_SLASH) && !relativePath.EndsWith(BACKWARD_SLASH))
            {
                relativePath = relativePath + FORWARD_SLASH;
            }
            return relativePath + iconName;
        }
    }
}
