/*
 * Handles clicks on web links that point to a work item by numeric id in a repository the user is
 * logged in to. The matcher accepts an href only if that repository is known and logged in, the
 * href starts with the view-work-item fragment and the text after it parses as an integer. Handler
 * then reads the id again and opens that single work item against the same repository.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.process.ui.events;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.workitem.ui.utils;
using System.Windows;

namespace com.ibm.team.workitem.ui.operationhandlers
{
    /// <summary>
    /// Event Handler for web links that navigate to work items (addressed by id) in this repository.
    /// </summary>
    public class WorkItemHrefClickHandler
    {
        internal class WorkItemKeyMatcher : WebBrowserClickEventKeyMatcher
        {
            private const String WORKITEM_WEB_URI_KEY = "#action=com.ibm.team.workitem.viewWorkItem&id=";
            /// <summary>
            /// Accepts only if the repository URL is non-empty and resolves to a logged-in
            /// repository, and the uri is non-empty, starts with the key and yields an id.
            /// </summary>
            public Boolean Matches(String repositoryURL, String uri)
            {
                if (repositoryURL != null && !("".Equals(repositoryURL)) && GetRepository(repositoryURL) != null &&
                    GetRepository(repositoryURL).State == TeamRepositoryState.STATE_LOGGED_IN && uri != null && !("".Equals(uri)) && uri.StartsWith(WORKITEM_WEB_URI_KEY))
                {
                    return GetId(uri) != null;
                }
                return false;
            }
            internal static int? GetId(String url)
            {
                try
                {
                    // Reads everything after the key as the id:
                    // "#action=com.ibm.team.workitem.viewWorkItem&id=42" gives "42" and then 42.
                    // Extra trailing text such as "42&x", or an empty remainder, makes Parse
                    // throw, so the method returns null.
                    int startIdx = url.IndexOf(WORKITEM_WEB_URI_KEY) + WORKITEM_WEB_URI_KEY.Length;
                    String shortId = url.Substring(startIdx);

                    return Int32.Parse(shortId);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            internal static ITeamRepository GetRepository(String repoURL)
            {
                return TeamRepositoryClient.DefaultInstance.GetTeamRepository(repoURL);
            }
        }

        /// <summary>
        /// Expects only hrefs the matcher has accepted, since it reads the parsed id's Value
        /// directly and resolves the repository from the same URL.
        /// </summary>
        internal static void Handler(object sender, WebBrowserEventArgument e)
        {
            // A list of exactly one id, because OpenWorkItems takes a collection.
            List<int> ids = new List<int>(1);
            ids.Add(WorkItemKeyMatcher.GetId(e.Href).Value);
            WorkItemsUIUtil.OpenWorkItems(sender as DependencyObject, ids, WorkItemKeyMatcher.GetRepository(e.RepositoryURL));
        }
    }
}
