/*
 * Recognizes URLs that point to an SCM workspace on a repository the client manages and is logged
 * in to, then opens them. A URL qualifies when it starts with the repository root plus the
 * workspace item path. The root is the server's public URI when the URL begins with it, and the
 * connection URI otherwise. Opening fetches the workspace under a progress dialog through an
 * operation runner. The completion callback opens the workspace in the client, or shows the URL in
 * the web UI when nothing was fetched or the fetch failed.
 */
namespace com.ibm.team.scm.ui.handlers
{
    using System;
    using System.IO;
    using System.Windows;

    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui.operationrunner;


    using com.ibm.team.repository.common;

    using com.ibm.team.repository.client;

    using com.ibm.team.scm.common;
    using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.scm.client;
    using com.ibm.team.scm.ui.resources;
    using com.ibm.team.scm.rest.dto;

    using com.ibm.team.foundation.ui.handlers;
    using com.ibm.team.process.ui.utils;


    internal class ScmUrlOpenHandler : IOpenUrlListener
    {
        /// <summary>
        /// Path segment after the repository root; whatever follows it in a URL is taken as the
        /// workspace item id.
        /// </summary>
        static string SCM_WS_SERVICE = "resource/itemOid/com.ibm.team.scm.Workspace/";

        public bool CanOpen(string url)
        {
            // A null repository, meaning unmanaged or not logged in, makes IsWorkspaceUrl return
            // false.
            var repo = GetConnectedRepositoryForUri(url);
            return IsWorkspaceUrl(repo, url);
        }

        /// <summary>
        /// Yields the managing repository only when it is logged in; every other case gives null,
        /// so callers treat the URL as not theirs.
        /// </summary>
        private static ITeamRepository GetConnectedRepositoryForUri(string uri)
        {
            ITeamRepository repo;
            if (TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(uri, out repo))
            {
                if (repo != null)
                {
                    if (repo.State == TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        return repo;
                    }
                }
            }

            return null;
        }

        public bool Open(DependencyObject dependencyObject, string url)
        {
            var repo = GetConnectedRepositoryForUri(url);
            if (repo != null)
            {
               return Open(repo, url);
            }
            return false;
        }

        /// <summary>
        /// False for non-workspace URLs; otherwise the result is OpenWorkspace's, which is true
        /// whatever the fetch later yields.
        /// </summary>
        public bool Open(ITeamRepository repo, string url)
        {
            return IsWorkspaceUrl(repo, url) && OpenWorkspace(url);
        }

        /// <summary>
        /// Same test as IsWorkspaceUrl, with the logged-in state also required.
        /// </summary>
        private static bool DoesMatch(ITeamRepository repo, string url)
        {
            return repo.State == TeamRepositoryState.STATE_LOGGED_IN && IsWorkspaceUrl(repo, url);
        }

        private static bool IsWorkspaceUrl(ITeamRepository repo, string url)
        {
            return repo != null && !String.IsNullOrEmpty(url) && url.StartsWith(GetRepoURL(repo, url) + SCM_WS_SERVICE);
        }

        /// <summary>
        /// Appending a missing trailing slash lets the root join SCM_WS_SERVICE directly; a root
        /// ending in "ccm" becomes "ccm/" before the service path is added.
        /// </summary>
        private static string GetRepoURL(ITeamRepository repo, string url)
        {
            var repoURL = repo.ConnectionInfo.RepositoryURI;
            if(url.StartsWith(repo.ServerInfo.PublicUri))
            {
                repoURL = repo.ServerInfo.PublicUri;
            }
            if (!repoURL.EndsWith("/"))
            {
                repoURL += "/";
            }
            return repoURL;
        }

        private static bool OpenWorkspace(string url)
        {
            //Progress
            var mon = new ProgressMonitorDialog(null, ScmUIResources.FETCHING);
            // WorkerGetWorkspace fetches with the URL as input, and WorkerOpenWorkspace receives
            // the URL, the result, the cancel flag and any exception.
            var fetchWs = new OperationRunner<string, WorkspaceWrapper>(mon);
            fetchWs.Run(WorkerGetWorkspace, url, WorkerOpenWorkspace);
            return true;
        }

        private static WorkspaceWrapper WorkerGetWorkspace(string url, IProgressMonitor monitor)
        {
            // Work totals 100 units: 25 once the repository is found and 50 for the server fetch;
            // Done closes out the remainder.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING, 100);
            try
            {
                // The repository is resolved again because only the URL reaches the worker; if it
                // has logged out since, the result is null and the web UI fallback follows.
                var repo = GetConnectedRepositoryForUri(url);
                if (repo != null)
                {
                    monitor.Worked(25);
                    // Everything after the first occurrence of the service path becomes the item
                    // id, including any trailing query text.
                    var wsItemId = url.Substring(url.IndexOf(SCM_WS_SERVICE) + SCM_WS_SERVICE.Length);
                    var wsDiscoveryDTO = ScmClient.DefaultInstance.GetWorkspace(repo, wsItemId, new SubProgressMonitor(monitor, 50));
                    if (wsDiscoveryDTO != null)
                    {
                        return new WorkspaceWrapper(repo.ConnectionInfo.RepositoryURI, wsItemId, wsDiscoveryDTO.Workspace.Name, wsDiscoveryDTO.Workspace, wsDiscoveryDTO, wsDiscoveryDTO.Workspace.Stream);
                    }
                }
                return null;
            }
            finally
            {
                // Done runs on every exit, including null results and exceptions.
                monitor.Done();
            }
        }

        private static void WorkerOpenWorkspace(string wsUrl, WorkspaceWrapper wrapper, bool isCanceled, Exception exception)
        {
            if (isCanceled)
                return;
            // Cancellation does nothing; a missing workspace or an error falls back to the browser
            // view of the same URL.
            if (wrapper == null || exception != null)
            {
                OpenInWebUI(wsUrl);
            }
            else
            {
                new OpenWorkspaceCommandHandler(wrapper, null).ExecuteCommandExplicitly(wrapper);
            }
        }

        private static void OpenInWebUI(string url)
        {
            WebUIUtils.OpenInWebUI(url);
        }
    }
}
