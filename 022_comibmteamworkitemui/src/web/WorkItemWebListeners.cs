using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.favorites;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.ui.web.handler;
using com.ibm.team.workitem.ui.web.internalimpl;
using com.ibm.team.workitem.ui.wrappers;

namespace com.ibm.team.workitem.ui.web
{
    /// <summary>
    /// Runs the work item command of a context menu item that the work item contributions added
    /// to a web page (see WorkItemMenuContributionOnWebListener), when the user chooses it there.
    /// </summary>
    public class WorkItemCommandOnWebListener
    {
        private static readonly object lockInstance = new object();
        private static WorkItemCommandOnWebListener instance;

        public static WorkItemCommandOnWebListener DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    return instance ?? (instance = new WorkItemCommandOnWebListener());
                }
            }
        }

        private WorkItemCommandOnWebListener()
        {
            WebBrowserEventMediator.DefaultInstance.WebBrowserMenuCommandEvent += OnMenuCommand;
        }

        private static void OnMenuCommand(object sender, WebBrowserMenuCommandEventArgs e)
        {
            ContributedMenuItem item = e.MenuItem;
            RoutedCommand command = item != null ? item.Command as RoutedCommand : null;
            if (command == null || e.Handled)
            {
                return;
            }
            try
            {
                // The item's own bindings handle the command, so the item is the target.
                if (command.CanExecute(item.CommandParameter, item))
                {
                    command.Execute(item.CommandParameter, item);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "WorkItemCommandOnWebListener: the command failed: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Adds the work items of links in a web page to the user's favorites, when the page asks
    /// (the links by item id or by number, as in the work item context menu of the page).
    /// </summary>
    public class AddWorkItemToFavoriteOnWebListener
    {
        private const string WORK_ITEM_LINK_TYPE = "com.ibm.team.workitem.WorkItem";
        private const string ITEM_OID_PREFIX = "/resource/itemOid/com.ibm.team.workitem.WorkItem/";

        private static readonly object lockInstance = new object();
        private static AddWorkItemToFavoriteOnWebListener instance;

        public static AddWorkItemToFavoriteOnWebListener DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    return instance ?? (instance = new AddWorkItemToFavoriteOnWebListener());
                }
            }
        }

        private AddWorkItemToFavoriteOnWebListener()
        {
            WebBrowserEventMediator.DefaultInstance.WebBrowserFavoritesRequestEvent += OnFavoritesRequest;
        }

        private static void OnFavoritesRequest(object sender, WebBrowserFavoritesRequestEventArgs e)
        {
            if (e.RepoUrl == null || !WORK_ITEM_LINK_TYPE.Equals(e.LinkType))
            {
                return;
            }
            List<Wrapper> favorites = new List<Wrapper>();
            foreach (string url in e.Links)
            {
                string itemId;
                WorkItemURIUtil.GetItemIdFromUrl(url, ITEM_OID_PREFIX, out itemId);
                int? id = WorkItemURIUtil.GetId(url);
                if (itemId != null || id != null)
                {
                    favorites.Add(new WorkItemDisplayWrapper(e.RepoUrl, itemId, null, id ?? 0));
                }
            }
            if (favorites.Count > 0)
            {
                FavoritesObjectResolverRegistry.DefaultInstance.AddFavorites(favorites);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// A click in a web page on a link that creates a work item
    /// ("#action=com.ibm.team.workitem.newWorkItem") opens the page in the IDE's web view.
    /// </summary>
    public class CreateWorkItemWebEventHandler
    {
        private const string NEW_WORK_ITEM_ACTION = "#action=com.ibm.team.workitem.newWorkItem";

        public CreateWorkItemWebEventHandler()
        {
            WebBrowserEventMediator.DefaultInstance.AddClickListener(OnNewWorkItemClicked, new NewWorkItemKeyMatcher());
        }

        private static void OnNewWorkItemClicked(object sender, WebBrowserEventArgument e)
        {
            Uri uri;
            if (Uri.TryCreate(e.Href, UriKind.Absolute, out uri))
            {
                VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(uri);
            }
        }

        private class NewWorkItemKeyMatcher : WebBrowserClickEventKeyMatcher
        {
            public bool Matches(string repositoryURL, string uri)
            {
                return !string.IsNullOrEmpty(repositoryURL) && uri != null && uri.Contains(NEW_WORK_ITEM_ACTION);
            }
        }
    }
}
