using System;
using System.IO.Packaging;

namespace com.ibm.team.process.ui
{
    /// <summary>
    /// The images that this assembly carries under resources/images.
    /// </summary>
    public static class ProcessImageCollection
    {
        public static Uri GetImageUri(string name)
        {
            // Reading the scheme from PackUriHelper registers it, so the URI parses before any WPF
            // application exists.
            return new Uri(PackUriHelper.UriSchemePack + "://application:,,,/ProcessUI;component/src/resources/images/" + name, UriKind.Absolute);
        }
    }
}
