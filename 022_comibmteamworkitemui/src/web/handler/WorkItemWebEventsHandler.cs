/*
 * Opens work item links clicked in the web browser and records them in the work item history. A
 * key matcher decides which clicks reach this handler. The handler opens the link through the
 * provider, then starts a non-blocking background operation that fetches the item by number and
 * adds a history entry when the item has a summary. As an IOpenUrlListener, the class also reports
 * whether a URL belongs to a logged-in managed repository and opens such URLs as web pages.
 */
using System;
using System.Web;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.process.ui.events;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.operationhandlers;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.wrappers;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.workitem.ui.web.handler
{
    internal class WorkItemKeyMatcher : WebBrowserClickEventKeyMatcher
    {
        private const string WORKITEM_WEB_URI_KEY = "#action=com.ibm.team.workitem.viewWorkItem";

        public bool Matches(string repositoryURL, String uri)
        {
            // Accepts a click only when a repository URL is present and the link contains either
            // the view-work-item action fragment or the work item type name.
            return ((!String.IsNullOrEmpty(repositoryURL)) && (!string.IsNullOrEmpty(uri)) && (uri.Contains(WORKITEM_WEB_URI_KEY) || uri.Contains("com.ibm.team.workitem.WorkItem")));
        }
    }
    public class WorkItemWebEventsHandler : IOpenUrlListener
    {
        public WorkItemWebEventsHandler()
        {
            // Registers the click handler together with the matcher that filters which links reach
            // it.
            WebBrowserEventMediator.DefaultInstance.AddClickListener(WebBrowserWorkItemLinkClicked, new WorkItemKeyMatcher());
        }

        private void WebBrowserWorkItemLinkClicked(Object sender, WebBrowserEventArgument e)
        {
            // Links the provider can open itself go through OpenUrl_OpenUrl with no dependency
            // object. Any other link is opened as a web URL, where new Uri throws
            // UriFormatException if Href is not an absolute URI.
            if (VisualStudioWorkItemWebUIProvider.Instance.OpenUrl_CanOpenUrl(e.Href))
            {
                VisualStudioWorkItemWebUIProvider.Instance.OpenUrl_OpenUrl(null, e.Href);
            }
            else 
            {
                VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(new Uri(e.Href));
            }

            HiddenProgressViewer viewer = new HiddenProgressViewer();
            OperationRunner<Object, Object> runner = new OperationRunner<Object, Object>(viewer);
            //need a custom viewer which renders nothing as this is not blocking or returning UI results.
            runner.IsBlocking = false;
            // ThrowExceptions is turned on only when the UI provider reports that it does not
            // support multi-threaded UI.
            if (!ClientUIEnvironment.CurrentClientUIProvider.SupportsMultiThreadedUI())
                runner.ThrowExceptions = true;

            runner.Run((nullObject, monitor) =>
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ADDING_WORK_ITEM_HISTORY, 5);
                try
                {
                    //we need to do in the runner as getWorkItem could take awhile and we don't want the web page to be delayed in rendering.
                    //this is only used for UI history tracking purposes.
                    ITeamRepository repo = WorkItemURIUtil.GetRepository(e.RepositoryURL);
                    // When the link yields no number, the fetch is skipped, but the finally block
                    // still completes the monitor.
                    int? workId = WorkItemURIUtil.GetId(e.Href);
                    if (workId != null)
                    {
                        WorkItemDTO workItem = WorkItemClient.DefaultInstance.GetWorkItemById(workId.ToString(), repo, true, false, false, false, new SubProgressMonitor(monitor, 10));
                        string summary = null;
                        // The summary is the first attribute keyed "summary", and its value is
                        // cast to ContentDTO. A history entry is added only when that content is
                        // non-empty.
                        if (workItem.Attributes != null && workItem.Attributes.Length > 0)
                        {
                            foreach (AttributeEntry attribute in workItem.Attributes)
                            {
                                if (attribute.Key.Equals("summary"))
                                {
                                    summary = ((ContentDTO)attribute.Value).Content;
                                    break;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(summary))
                        {
                            WorkItemHistoryWrapper history = new WorkItemHistoryWrapper(workItem.ItemId, summary, workId.Value, repo);
                            WIHistoryManager.DefaultInstance.AddHistoryEntry(history);
                        }
                    }
                }
                finally
                {
                    // Runs even if the fetch throws, so the progress monitor is always ended.
                    monitor.Worked(10);
                    monitor.Done();
                }
                return null;
            }, null, null);
            
        }

        public bool CanOpen(string url)
        {
            // Yields null unless the URL belongs to a managed repository that is logged in, and
            // DoesMatch then returns false.
            ITeamRepository repo = GetConnectedRepositoryForUri(url);

            return DoesMatch(repo, url);
        }


        /// <summary>
        /// Check if URL belongs to a managed repo and then return it, else return null.
        /// </summary>
        private static ITeamRepository GetConnectedRepositoryForUri(String uri)
        {
            ITeamRepository repo;
            // All three conditions must hold: the lookup succeeds, it returns a repository, and
            // that repository is logged in.
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(uri, out repo) && (repo != null) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN))
            {
                return repo;
            }
            return null;
        }

        private static Boolean DoesMatch(ITeamRepository repo, String url)
        {
            return ((repo != null) && url.StartsWith(GetRepoURL(repo, url)) && (repo.State == TeamRepositoryState.STATE_LOGGED_IN));
        }

        private static String GetRepoURL(ITeamRepository repo, String url)
        {
            // Uses the server's public URI instead of the connection URI when the URL starts with
            // it, then adds a trailing slash if one is missing.
            String repoURI = repo.ConnectionInfo.RepositoryURI;
            if (url.StartsWith(repo.ServerInfo.PublicUri))
            {
                repoURI = repo.ServerInfo.PublicUri;
            }


            if (!(repoURI.EndsWith("/")))
            {
                repoURI += "/";
            }

            return repoURI;
        }

        public bool Open(System.Windows.DependencyObject dependencyObject, string url)
        {
            // Always reports the URL as handled after opening it as a web page.
            VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(new Uri(url));

            return true;
        }

    }
}
