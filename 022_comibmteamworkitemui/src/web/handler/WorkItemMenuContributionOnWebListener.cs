/*
 * Builds context menus for work item links shown in a web browser. A singleton subscribes to the
 * mediator's menu request event. For each request, the links are turned into display wrappers and
 * resolved against the repository to fill in item id, summary and number. The wrappers are then
 * put into a Selection. On the request's dispatcher, the registered contributions are collected,
 * header-only open commands are dropped for a single item, and items whose binding cannot execute
 * are listed as disabled. The event is marked handled only inside that dispatched callback, so
 * Handled is set asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.ui.events;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.operationhandlers;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.web.internalimpl;
using System.Windows.Threading;
using System.Windows;
using com.ibm.team.workitem.ui.bindings;
using System.Reflection;
using System.Globalization;

namespace com.ibm.team.workitem.ui.web.handler
{
    public class WorkItemMenuContributionOnWebListener
    {
        /// <summary>
        /// Guards the lazy creation of the single instance.
        /// </summary>
        private static readonly object lockInstance = new object();

        private static WorkItemMenuContributionOnWebListener instance;

        /// <summary>
        /// The first read creates the instance, and its constructor subscribes to menu requests.
        /// The lock keeps concurrent first reads from creating two instances and subscribing twice.
        /// </summary>
        public static WorkItemMenuContributionOnWebListener DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new WorkItemMenuContributionOnWebListener();
                    }
                }
                return instance;
            }
        }

        private WorkItemMenuContributionOnWebListener()
        {
            WebBrowserEventMediator.DefaultInstance.WebBrowserMenuRequestEvent += new EventHandler<WebBrowserMenuRequestEventArgs>(OnContextMenuRequest);
        }

        private void OnContextMenuRequest(object sender, WebBrowserMenuRequestEventArgs e)
        {
            // A request without a repository URL or link type is ignored and stays unhandled.
            if ((e.RepoUrl != null) && (e.LinkType != null))
            {
                List<WorkItemDisplayWrapper> wrappers = new List<WorkItemDisplayWrapper>(e.Links.Length);
                // Plain work item links carry either an item UUID after the itemOid segment or a
                // work item number after the itemName segment.
                if ("com.ibm.team.workitem.WorkItem".Equals(e.LinkType))
                {
                    foreach (string url in e.Links)
                    {
                        if (url.Contains("/resource/itemOid/com.ibm.team.workitem.WorkItem/"))
                        {
                            string id = null;
                            WorkItemURIUtil.GetItemIdFromUrl(url, "/resource/itemOid/com.ibm.team.workitem.WorkItem/", out id);
                            if (id != null)
                            {
                                // Only the item UUID is known here; the summary and number are
                                // filled in later by PopulateIdAndSummary.
                                WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(e.RepoUrl, id, null, 0);
                                wrappers.Add(wrapper);
                            }
                        }
                        else if (url.Contains("/resource/itemName/com.ibm.team.workitem.WorkItem/"))
                        {
                            string id = null;
                            WorkItemURIUtil.GetItemIdFromUrl(url, "/resource/itemName/com.ibm.team.workitem.WorkItem/", out id);
                            if (id != null)
                            {
                                int idAsInt = 0;
                                // An itemName id that fails Int32.TryParse, such as "12a", is
                                // dropped rather than added with number 0.
                                if (Int32.TryParse(id, out idAsInt))
                                {
                                    WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(e.RepoUrl, null, null, idAsInt);
                                    wrappers.Add(wrapper);
                                }
                            }
                        }
                    }
                }
                else if ("workitemHeaderMenuItems".Equals(e.LinkType))
                {
                    foreach (string url in e.Links)
                    {
                        // Header menu links give only a number; a link where GetId returns null is
                        // skipped.
                        int? id = WorkItemURIUtil.GetId(url);
                        if (id != null)
                        {
                            WorkItemDisplayWrapper wrapper = new WorkItemDisplayWrapper(e.RepoUrl, null, null, id.Value);
                            wrappers.Add(wrapper);
                        }
                    }
                }

                // If no link was recognized, no menu is built and the event is left unhandled.
                if (wrappers.Count > 0)
                {
                    ITeamRepository repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(e.RepoUrl);
                    // Rewrites the list in place, so wrappers whose item cannot be fetched drop
                    // out before the Selection is made. With a null repository, the unresolved
                    // wrappers are kept as they are.
                    PopulateIdAndSummary(wrappers, repository);
                    Selection selection = Selection.Create<WorkItemDisplayWrapper>(e.DependencyObject, wrappers);
                    CollectMenu mc = delegate()
                    {
                        MenuContributionRegistry registry = MenuContributionRegistry.INSTANCE;

                        registry.CollectContextMenuItemContributions(selection, e.ContributedMenu);
                        if ("workitemHeaderMenuItems".Equals(e.LinkType))
                        {
                            AddRemoveHeaderSpecificMenu(e.ContributedMenu, wrappers);
                        }                        
                        IdentifyDisabledMenuItems(e);
                        e.Handled = true;
                    };
                    // Falls back to the calling thread's dispatcher when the request does not
                    // supply one.
                    Dispatcher dispatcher = e.Dispatcher ?? Dispatcher.CurrentDispatcher;
                    dispatcher.BeginInvoke(DispatcherPriority.Send, mc);
                }
            }
        }

        /// <summary>
        /// For a header menu on exactly one work item, removes the OpenWorkItem and
        /// OpenWorkIteminEditor commands. Matches are gathered first and removed afterwards,
        /// because removing from a List while enumerating it throws.
        /// </summary>
        private void AddRemoveHeaderSpecificMenu(List<ContributedMenuItem> menuItems, List<WorkItemDisplayWrapper> wrappers)
        {
            if (menuItems != null && wrappers.Count == 1)
            {
                List<ContributedMenuItem> toRemove = new List<ContributedMenuItem>(2);
                foreach (ContributedMenuItem item in menuItems)
                {
                    if (item.Command.Equals(WorkItemCommands.OpenWorkItem) ||
                        item.Command.Equals(WorkItemCommands.OpenWorkIteminEditor))
                    {
                        toRemove.Add(item);
                    }
                }
                if (toRemove.Count > 0)
                {
                    foreach (ContributedMenuItem removeIt in toRemove)
                    {
                        menuItems.Remove(removeIt);
                    }
                }
            }
        }

        /// <summary>
        /// Parameterless delegate type, so the menu-collecting closure can be passed to
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void CollectMenu();

        /// <summary>
        /// Checks only the first command binding of each item, and only when it is an
        /// AbstractWICommandBinding. An item with no binding or a different binding type counts as
        /// enabled.
        /// </summary>
        private void IdentifyDisabledMenuItems(WebBrowserMenuRequestEventArgs e)
        {
            if (e == null)
                return;

            foreach (ContributedMenuItem item in e.ContributedMenu)
            {
                CommandBindingCollection commandBindingCollection = item.CommandBindings;
                bool canExecute = true;
                if (commandBindingCollection.Count > 0)
                {
                    CommandBinding commandBinding = commandBindingCollection[0];

                    if (commandBinding is AbstractWICommandBinding)
                    {
                        AbstractWICommandBinding binding = commandBinding as AbstractWICommandBinding;
                        canExecute = binding.CanExecuteCommand(item, GetCanExecuteRoutedEventArgs(commandBinding.Command));
                    }
                }
                // only add disabled items to this collection
                if (!canExecute)
                {
                    e.DisabledMenu.Add(item);
                }
            }
        }

        /// <summary>
        /// Fetches each item by UUID when one is set, otherwise by a positive number. Each fetched
        /// item is rebuilt with the repository URI, item id, and the summary and number from
        /// GetIdAndSummary. Wrappers with neither key, or whose fetch returns null, are dropped.
        /// </summary>
        private void PopulateIdAndSummary(List<WorkItemDisplayWrapper> wrappers, ITeamRepository repository)
        {
            if (repository == null)
                return;

            List<WorkItemDisplayWrapper> newWrapperList = new List<WorkItemDisplayWrapper>(wrappers.Count);
            foreach (WorkItemDisplayWrapper wrapper in wrappers)
            {
                WorkItemDTO work = null;
                if (wrapper.WorkItemItemID != null)
                {
                    work = WorkItemClient.DefaultInstance.GetWorkItem(wrapper.WorkItemItemID, repository, true, false, false, false, null);
                }
                else if (wrapper.WorkItemID != null && wrapper.WorkItemID > 0)
                {
                    work = WorkItemClient.DefaultInstance.GetWorkItemById(wrapper.WorkItemID.ToString(), repository, true, false, false, false, null);
                }

                if (work != null)
                {
                    String summary;
                    int workID;
                    WorkItemWebEditorUtil.GetIdAndSummary(work, out summary, out workID);
                    newWrapperList.Add(new WorkItemDisplayWrapper(repository.ConnectionInfo.RepositoryURI, work.ItemId, summary, workID));
                }
            }
            // Replaces the contents of the caller's list rather than returning a new one, because
            // OnContextMenuRequest keeps using the same list reference.
            wrappers.Clear();
            foreach (WorkItemDisplayWrapper wrapper in newWrapperList)
            {
                wrappers.Add(wrapper);
            }
        }

        /// <summary>
        /// CanExecuteRoutedEventArgs has no public constructor in WPF, so reflection calls its
        /// non-public one with the command and a null parameter.
        /// </summary>
        private CanExecuteRoutedEventArgs GetCanExecuteRoutedEventArgs(ICommand command)
        {
            Type type = typeof(CanExecuteRoutedEventArgs);
            BindingFlags bindingAttr = BindingFlags.NonPublic | BindingFlags.Instance;
            Object obj = Activator.CreateInstance(type, bindingAttr, null, new object[] { command, null }, null);
            return obj as CanExecuteRoutedEventArgs;
        }
    }
}
