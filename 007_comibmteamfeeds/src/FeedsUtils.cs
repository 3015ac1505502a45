using System;
using System.IO;
using System.Text;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.model;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.feeds
{
    /// <summary>
    /// Helpers of the feeds: URL parts, opening a news item's artifact, and the HTML and images
    /// that the item viewer shows.
    /// </summary>
    public static class FeedsUtils
    {
        private const string STYLE = "<style type=\"text/css\">body { font-family: Segoe UI, Tahoma, sans-serif; font-size: 9pt; margin: 4px; }</style>";

        /// <summary>
        /// The text escaped for a query parameter of a feed URL.
        /// </summary>
        public static string EncodeURLPart(string part)
        {
            return Uri.EscapeDataString(part ?? string.Empty);
        }

        /// <summary>
        /// Opens the artifact the news item links to: in the IDE when a part that opens such URLs
        /// takes it (e.g. a work item editor), else in the web browser. A relative link is taken
        /// relative to the repository URI.
        /// </summary>
        public static void OpenItem(NewsItem item, string repositoryUri)
        {
            string link = item.getLink();
            if (string.IsNullOrEmpty(link))
            {
                return;
            }
            if (!Uri.IsWellFormedUriString(link, UriKind.Absolute) && !string.IsNullOrEmpty(repositoryUri))
            {
                link = new Uri(new Uri(repositoryUri), link).ToString();
            }
            if (!OpenUrlListenerRegistry.DefaultInstance.NotifyListeners(null, link))
            {
                BrowserUtil.OpenInDefaultBrowser(link);
            }
        }

        /// <summary>
        /// The HTML fragment as a page with the viewer's style sheet.
        /// </summary>
        public static string ApplyStyleSheet(string html)
        {
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>" + STYLE + "</head><body>" + html + "</body></html>";
        }

        /// <summary>
        /// Writes the HTML fragment, as a styled page, to a new temporary file and gives its path.
        /// </summary>
        public static string CreateTempHtmlFile(string html)
        {
            string path = Path.Combine(Path.GetTempPath(), "feed" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(path, ApplyStyleSheet(html), Encoding.UTF8);
            return path;
        }

        public static Uri GetBlankIcon()
        {
            return FeedImagePool.GetImageUri(FeedsConstants.BLANK_ICON);
        }

        /// <summary>
        /// The overlay that shows how a news item relates to the user, blank when it does not.
        /// </summary>
        public static Uri GetSecondaryImageUri(string relation)
        {
            return FeedImagePool.GetImageUri(string.IsNullOrEmpty(relation) ? FeedsConstants.BLANK_OVER_ICON : relation + "_ov.gif");
        }

        /// <summary>
        /// A URL that HTML shown in a web browser control can load the image by: the image of the
        /// assembly is copied once into the temporary folder and its file URL returned.
        /// </summary>
        public static string CreateResourceURL(Uri imageUri, string fileName)
        {
            string path = Path.Combine(Path.GetTempPath(), "com.ibm.team.feeds", fileName);
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (Stream image = System.Windows.Application.GetResourceStream(imageUri).Stream)
                using (FileStream file = File.Create(path))
                {
                    image.CopyTo(file);
                }
            }
            return new Uri(path).AbsoluteUri;
        }
    }
}
