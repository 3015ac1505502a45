using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using com.ibm.team.workitem.ui.navigator;

namespace com.ibm.team.workitem.ui
{
    /// <summary>
    /// The images this assembly carries under src/resources/images/&lt;folder&gt;/&lt;name&gt;
    /// (folders EnabledIcons/, Dialog/, Navigator/, QuickSearch/), as pack URIs or WPF images.
    /// </summary>
    public static class WorkItemImagePool
    {
        /// <summary>The icon of the explorer's pin button.</summary>
        public const string PININPUT_TRUE = "pin_input.gif";

        private const string DEFAULT_ASSEMBLY = "WorkItemUI";

        /// <summary>The pack URI of an image of this assembly.</summary>
        public static Uri GetImageUri(string name, string folder)
        {
            return GetImageUri(name, folder, DEFAULT_ASSEMBLY);
        }

        /// <summary>The pack URI of an image of the named assembly (same folder layout).</summary>
        public static Uri GetImageUri(string name, string folder, string assemblyName)
        {
            return new Uri("pack://application:,,,/" + (assemblyName ?? DEFAULT_ASSEMBLY) + ";component/src/resources/images/"
                + (folder ?? string.Empty) + name, UriKind.Absolute);
        }

        /// <summary>A 16 by 16 image of this assembly (for menu items and buttons).</summary>
        public static Image GetImage(string name, string folder)
        {
            return GetImageFromIconUrl(GetImageUri(name, folder));
        }

        /// <summary>A 16 by 16 image of an icon URL (null without a URL).</summary>
        public static Image GetImageFromIconUrl(Uri iconUrl)
        {
            if (iconUrl == null)
            {
                return null;
            }
            return new Image { Source = new BitmapImage(iconUrl), Width = 16, Height = 16 };
        }

        /// <summary>A 16 by 16 image of an icon URL given as text (null without a valid URL).</summary>
        public static Image GetImageFromIconUrl(string iconUrl)
        {
            Uri uri;
            if (string.IsNullOrEmpty(iconUrl) || !Uri.TryCreate(iconUrl, UriKind.Absolute, out uri))
            {
                return null;
            }
            return GetImageFromIconUrl(uri);
        }

        /// <summary>The icon of a node of the query tree.</summary>
        public static Uri GetIconUriForNavigatorFolders(WorkItemTreeItemType type)
        {
            return new WorkItemTreeItemUtil().GetIconUri(type);
        }
    }
}
