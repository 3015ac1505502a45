using System;
using com.ibm.team.feeds.model;
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.scm.ui.feeds
{
    /// <summary>
    /// Opens what a source-control alert tells of: delivered change sets in the change set
    /// explorer, a delivered baseline through its link.
    /// </summary>
    internal static class OpenScmEventUtils
    {
        public static void OpenChangeSets(string repositoryUri, string[] changeSetItemIds)
        {
            JazzSccProvider package = JazzSccProvider.Instance;
            if (package != null)
            {
                BaseHandler.ShowChangeSets(repositoryUri, null, changeSetItemIds, package.GetChangeSetExplorerView());
            }
        }

        /// <summary>
        /// The baseline's link is handed to the listeners that open repository links.
        /// </summary>
        public static void OpenBaselineNotification(NewsItem item, string repositoryUri)
        {
            string link = item.getLink();
            if (!String.IsNullOrEmpty(link))
            {
                OpenUrlListenerRegistry.DefaultInstance.NotifyListeners(null, link);
            }
        }
    }
}
