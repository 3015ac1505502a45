/*
 * Opens change sets in the explorer view from three sources. These are link clicks in an embedded
 * web browser, double-clicks on search results, and URLs passed in through CanOpen and Open. The
 * constructor registers with the web browser mediator, filtered by ChangeSetKeyMatcher, and with
 * the search results mediator. Browser links are parsed as '&'-separated key=value tokens, while
 * resource URLs are parsed by locating the item OID service path and the query string. Every path
 * ends in BaseHandler.ShowChangeSets with a repository URL, an optional workspace ID and one or
 * more change set IDs.
 */
using com.ibm.team.filesystem.changeset.handler;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.search.data;
using com.ibm.team.foundation.search.events;
using com.ibm.team.process.ui.events;
using com.ibm.team.RTC.NET.diagnostic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace com.ibm.team.filesystem.changeset.ui
{
    public class ChangeSetDisplay : IOpenUrlListener
    {
        


        /// <summary>
        /// These keys and the path fragment locate IDs in link text. The parsers add 1 to a key's
        /// length to skip the single character, normally '=', that follows it.
        /// </summary>
        private const String CS_TOKEN = "changeSetItemId";
        private const String WS_TOKEN = "workspaceItemId";
        private const String SCM_CS_SERVICE = "resource/itemOid/com.ibm.team.scm.ChangeSet/";
        private const String SCM_WS_TOKEN = "workspace";

        private readonly IChangeSetExplorerViewProvider viewProvider;

        public ChangeSetDisplay(IChangeSetExplorerViewProvider changeSetExplorerViewProvider)
        {
            viewProvider = changeSetExplorerViewProvider;
            WebBrowserEventMediator.DefaultInstance.AddClickListener(WebBrowserChangeSetLinkClicked, new ChangeSetKeyMatcher());
            SearchResultsEventMediator.DefaultInstance.DoubleClicked += SearchResultMouseDoubleClick;
        }

        
        /// <summary>
        /// The preference is checked here as well as in ChangeSetKeyMatcher; with it off, clicks do
        /// nothing. A repository URL and a change set ID are both required, while the workspace ID
        /// may stay null.
        /// </summary>
        private void WebBrowserChangeSetLinkClicked(Object sender, WebBrowserEventArgument e)
        {
            if (!com.ibm.team.scm.common.preferences.ScmPreferences.Instance.ShowChangeSetFromWebUILinks)
            {           
                return;    
            }
            String csID = null;
            String wsId = null;

            GetParametersFromURI(e.Href, out csID, out wsId);

            if (!string.IsNullOrEmpty(e.RepositoryURL) && !string.IsNullOrEmpty(csID))
            {
                handler.BaseHandler.ShowChangeSets(e.RepositoryURL,
                                        wsId,
                                        new String[] { csID },
                                        viewProvider.GetChangeSetExplorerView());
            }
        }

        /// <summary>
        /// Example: an href ending in "&amp;changeSetItemId=_a&amp;workspaceItemId=_w" splits into
        /// tokens. The token "changeSetItemId=_a" yields "_a" and "workspaceItemId=_w" yields "_w".
        /// Text before the first '&amp;' forms a token too, so a key there matches only if the href
        /// starts with it.
        /// </summary>
        private static void GetParametersFromURI(String href, out String changeSetID, out String workspaceID)
        {
            changeSetID = null;
            workspaceID = null;

            if (string.IsNullOrEmpty(href))
            {
                return;
            }

            String[] parameterTokens = href.Split(new Char[] {'&'});
            foreach(String token in parameterTokens)
            {
                // The length check skips a token that is the bare key, since nothing would follow
                // the separator.
                if (token.StartsWith(CS_TOKEN) && token.Length > CS_TOKEN.Length)
                {
                    changeSetID = token.Substring(CS_TOKEN.Length + 1);
                }
                else if (token.StartsWith(WS_TOKEN) && token.Length > WS_TOKEN.Length)
                {
                    workspaceID = token.Substring(WS_TOKEN.Length + 1);
                }
                // Scanning stops once both IDs are non-empty. Until then, a repeated key
                // overwrites the earlier value.
                if (!string.IsNullOrEmpty(changeSetID) && !string.IsNullOrEmpty(workspaceID))
                {
                    return;
                }
            }
        }


        private void SearchResultMouseDoubleClick(Object sender, SearchResultsEventArgument e)
        {

            DisplaySelectedItems(e.RepositoryURL, e.ObjectList);
        }


        /// <summary>
        /// Keeps only results whose ObjectType is "ChangeSet" and whose DTO is a ChangeSetSyncDTO.
        /// All collected IDs are opened together in one call without a workspace. Nothing opens
        /// when no IDs were found or the URL is null, and exceptions are traced as warnings instead
        /// of being shown.
        /// </summary>
        private void DisplaySelectedItems(String rURL, IEnumerable<ISearchResultObject> items)
        {
            try 
            {
                List<String> changeSetIDS = new List<string>();
                if (items != null) 
                {
                    foreach (ISearchResultObject obj in items) 
                    {
                        if (obj.ObjectType.Equals("ChangeSet")) 
                        { 
                            ChangeSetSyncDTO changeSet = obj.DTO as ChangeSetSyncDTO;
                            if (changeSet != null) 
                            { 
                                changeSetIDS.Add(changeSet.ChangeSetItemId);
                            }
                        }
                    }
                }
                if (changeSetIDS.Count > 0 && rURL != null) 
                {
                    BaseHandler.ShowChangeSets(rURL, null, changeSetIDS.ToArray(), viewProvider.GetChangeSetExplorerView());
                }
            }
            catch (Exception ex) 
            {
                RTCTrace.Msg(TraceLevel.Warning, "Exception while opening changeSets :" + ex);
            }

        }



        /// <summary>
        /// True only when the URL belongs to a managed, logged-in repository and starts with that
        /// repository's root followed by the change set item OID path.
        /// </summary>
        public bool CanOpen(string url)
        {

            com.ibm.team.repository.common.ITeamRepository repo = GetConnectedRepositoryForUri(url);

            return DoesMatch(repo, url);
        }

        /// <summary>
        /// Returns the repository only if the client reports the URI as managed and the repository
        /// is non-null and logged in; otherwise returns null.
        /// </summary>
        private static com.ibm.team.repository.common.ITeamRepository GetConnectedRepositoryForUri(string uri)
        {
            com.ibm.team.repository.common.ITeamRepository repo;

            bool managed = com.ibm.team.repository.client.TeamPlatform.GetTeamRepositoryClient().DoesArtifactBelongToaManagedRepository(uri, out repo);

            if (managed && repo != null && repo.State == com.ibm.team.repository.common.TeamRepositoryState.STATE_LOGGED_IN)
            {
                return repo;
            }

            return null;
        }


        private static bool DoesMatch(com.ibm.team.repository.common.ITeamRepository repo, string url)
        {


            // A null repository short-circuits before GetRepoURL touches it.
            bool match = repo != null &&
                    url.StartsWith(GetRepoURL(repo, url) + SCM_CS_SERVICE) && repo.State == com.ibm.team.repository.common.TeamRepositoryState.STATE_LOGGED_IN;



            return match;
        }

        /// <summary>
        /// Prefers the server's public URI when the URL starts with it, and the connection URI
        /// otherwise. A slash is appended if missing, so the service path can be concatenated
        /// directly; a root "P" becomes "P/".
        /// </summary>
        private static string GetRepoURL(com.ibm.team.repository.common.ITeamRepository repo, string url)
        {
            string repoUrl = repo.ConnectionInfo.RepositoryURI;
            if (url.StartsWith(repo.ServerInfo.PublicUri))
            {
                repoUrl = repo.ServerInfo.PublicUri;
            }

            if (!repoUrl.EndsWith("/"))
            {
                repoUrl = repoUrl + "/";
            }

            return repoUrl;
        }


        public bool Open(DependencyObject dependencyObject, string url)
        {

            com.ibm.team.repository.common.ITeamRepository repo = GetConnectedRepositoryForUri(url);

            // The connection URI, not the public URI, is passed as the repository URL for showing
            // the change sets.
            return repo != null && Open(repo.ConnectionInfo.RepositoryURI, url);
        }

        /// <summary>
        /// Returns true only when a change set ID was parsed and ShowChangeSets did not throw;
        /// failures are traced and yield false.
        /// </summary>
        private bool Open(string rUrl, string url)
        {


            string csID = null;
            string wsID = null;

            GetParametersFromURL(url, out csID, out wsID);

            try
            {
                if (!String.IsNullOrEmpty(csID))
                {
                    com.ibm.team.filesystem.changeset.handler.BaseHandler.ShowChangeSets(
                                rUrl,
                                wsID,
                                new String[] { csID }, viewProvider.GetChangeSetExplorerView());
                    return true;
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Exception while opening changeSets :" + ex);
            }

            return false;


        }

        /// <summary>
        /// Example: for a URL ending in "/com.ibm.team.scm.ChangeSet/_a?workspace=_w", the ID is
        /// "_a", the text between the service path and '?', and the workspace is "_w". Without a
        /// '?', everything after the service path is the ID and the workspace stays null.
        /// </summary>
        private static void GetParametersFromURL(String url, out String changeSetID, out String workspaceID)
        {
            changeSetID = null;
            workspaceID = null;

            if (string.IsNullOrEmpty(url))
            {
                return ;
            }

            
            int serviceIndex = url.IndexOf(SCM_CS_SERVICE);
            int paramIndex = url.IndexOf("?");
            // When the service path is absent, changeSetID stays null but the rest of the URL is
            // still scanned for a workspace. With no '?' either, the index is -1 and the whole URL
            // is split.
            if (serviceIndex != -1 && paramIndex != -1)
            {
                int len = paramIndex - (serviceIndex + SCM_CS_SERVICE.Length);
                changeSetID = url.Substring(serviceIndex + SCM_CS_SERVICE.Length, len);
            }
            else if( paramIndex == -1 && serviceIndex != -1 && url.Length > serviceIndex)
            { 
                changeSetID = url.Substring(serviceIndex + SCM_CS_SERVICE.Length);
                return;
            }

            // Only the query string is split, so its first parameter is read as well.
            String[] parameterTokens = url.Substring(paramIndex + 1).Split(new Char[] { '&' });
            foreach (String token in parameterTokens)
            {
                // The first matching token with a non-empty value ends the scan, so later
                // workspace parameters are ignored.
                if (token.StartsWith(SCM_WS_TOKEN) && token.Length > SCM_WS_TOKEN.Length)
                {
                    workspaceID = token.Substring(SCM_WS_TOKEN.Length + 1);
                }
                if (!string.IsNullOrEmpty(workspaceID))
                {
                    return;
                }
            }
        }


        

    }
}
