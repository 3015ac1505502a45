using System;
using System.IO.Packaging;

namespace com.ibm.team.process.ui.teamadvisor.util
{
    /// <summary>
    /// The images of the team advisor, which this assembly carries under resources/images.
    /// </summary>
    public static class ImageUtil
    {
        public const string OPERATION_OBJ = "operation_obj.png";
        public const string ERROR_OBJ = "error_obj.png";
        public const string WARNING_OBJ = "warning_obj.png";
        public const string SUCCESS_OBJ = "success_obj.png";
        public const string ERROR_OVR = "error_ovr.png";
        public const string WARN_OVR = "warn_ovr.png";
        public const string SUCCESS_OVR = "success_ovr.png";

        public static Uri GetImageUri(string name)
        {
            // Reading the scheme from PackUriHelper registers it, so the URI parses before any WPF
            // application exists.
            return new Uri(PackUriHelper.UriSchemePack + "://application:,,,/com.ibm.team.process.ui.teamadvisor.data;component/src/resources/images/" + name, UriKind.Absolute);
        }
    }
}
