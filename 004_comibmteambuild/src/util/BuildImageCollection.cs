/*
 * Names the GIF images of the build UI and turns a name into a pack URI or an Image control. The
 * constants are plain file names under src/resources/images in the BuildUI assembly, meant to be
 * passed to the two methods.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace com.ibm.team.build.util
{
    /// <summary>
    /// The images that the build UI carries under resources/images.
    /// </summary>
    public static class BuildImageCollection
    {
        /// <summary>
        /// A new image needs both a constant here and a file at that path in the BuildUI assembly.
        /// </summary>
        public const string BUILDS_FOLDER_ICON = "builds.gif";
        public const string BUILD_QUEUE_ICON = "build_queue.gif";
        public const string FOLDER_ICON = "folder.gif";
        public const string BUILD_ENGINE_ICON = "build_engine.gif";
        public const string BUILD_ENGINE_WARN_ICON = "build_engine_warn.gif";
        public const string BUILD_DEFINITION_ICON = "build_definition.gif";
        public const string BUILD_DEFINITION_WARN_ICON = "build_definition_warn.gif";
        public const string BUILD_DEFINITION_ERROR_ICON = "build_definition_error.gif";
        public const string BUILD_OK_ICON = "build_ok.gif";
        public const string BUILD_WARN_ICON = "build_warn.gif";
        public const string BUILD_ERROR_ICON = "build_error.gif";
        public const string BUILD_INPROGRESS_ICON = "build_inprogress.gif";
        public const string BUILD_PENDING_ICON = "build_pending.gif";
        public const string JUNIT_OK_ICON = "junit_ok.gif";
        public const string JUNIT_ERROR_ICON = "junit_error.gif";
        public const string REQUEST_BUILD = "request_build.gif";
        public const string CANCEL_BUILD = "cancel_build.gif";
        public const string DELETE_BUILD = "delete_build.gif";

        public static Uri GetImageUri(string name)
        {
            return new Uri("pack://application:,,,/BuildUI;component/src/resources/images/" + name, UriKind.Absolute);
        }

        /// <summary>
        /// The image as a control, e.g. for the icon of a menu item.
        /// </summary>
        public static Image GetImage(string name)
        {
            // Each call makes a new Image and BitmapImage, so every menu item or view gets its own
            // control; a WPF element can have only one parent.
            return new Image { Source = new BitmapImage(GetImageUri(name)) };
        }
    }
}
