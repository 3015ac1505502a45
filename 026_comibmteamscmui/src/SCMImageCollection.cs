using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.ibm.team.scm.ui
{
    /// <summary>
    /// The images that the source control UI carries under resources/images.
    /// </summary>
    public static class SCMImageCollection
    {
        public const string ACTION_CHECK_IN_RESOURCE = "checkin_action.gif";
        public const string ACTION_LOCK_RESOURCE = "lock_action.gif";
        public const string ACTION_UNLOCK_RESOURCE = "unlock_action.gif";
        public const string ADD_TO_IGNORELIST_OVR = "ignored_ovr.gif";
        public const string REMOVE_IGNORELIST_OVR = "version_controlled.gif";
        public const string CURRENT_SANDBOX_ICON = "sandbox_obj.gif";
        public const string SYM_LINK_ICON = "symlink_obj.gif";
        public const string USER = "user_obj.gif";

        public static Uri GetImageUri(string name)
        {
            return new Uri("pack://application:,,,/ScmUILibrary;component/src/resources/images/" + name, UriKind.Absolute);
        }

        public static ImageSource GetImageSource(string name)
        {
            return new BitmapImage(GetImageUri(name));
        }

        /// <summary>
        /// The image as a control, e.g. for the icon of a menu item.
        /// </summary>
        public static Image GetImage(string name)
        {
            return new Image { Source = GetImageSource(name) };
        }
    }
}
