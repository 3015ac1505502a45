/*
 * Adds work item queries to a team artifacts tree and handles context menus and open actions on
 * those nodes. WorkItemTeamArtifactsContributions subscribes to process UI and process events when
 * it is constructed. When a project area node expands, it creates one WorkItemTreeViewDataProvider
 * per project area, caches it, and reuses the cached child list on later expansions. Disconnect
 * and logout events clear and drop cached providers, while a refresh only clears their data.
 * WorkItemTeamArtifactsMenuManager builds a new context menu on each right click, opens queries on
 * double click or Enter, and rebuilds a node's children on refresh. Both classes find a node's
 * project area by walking parent links up to the nearest TATreeItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.resources;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.navigator
{
	internal class WorkItemTeamArtifactsContributions
	{

		/// <summary>
		/// Holds one provider per project area, looked up by the key's own equality. Every read and
		/// write in this class happens under lock(workItemDataProviders), so expansion and the
		/// disconnect, logout and refresh handlers never change it at the same time.
		/// </summary>
		private readonly Dictionary<ProjectAreaWorkingCopy, WorkItemTreeViewDataProvider> workItemDataProviders =
			new Dictionary<ProjectAreaWorkingCopy, WorkItemTreeViewDataProvider>();
		
		/// <summary>
		/// The handlers are attached to the shared DefaultInstance mediators and are never detached
		/// here, so those mediators keep this instance reachable.
		/// </summary>
		internal WorkItemTeamArtifactsContributions()
		{
			ProcessUIEventMediator.DefaultInstance.ProjectAreaNodeExpanded +=
				new PendingChildrenComputer.GetChildrenInBackground(teamArtifacts_ProjectAreaNodeExpanded);
			ProcessUIEventMediator.DefaultInstance.ContextMenuOpening +=
				new ContextMenuEventHandler(teamArtifacts_ContextMenuOpening);
			ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeDoubleClicked +=
				new MouseButtonEventHandler(teamArtifacts_TreeViewItemEnterOrDoubleClicked);
			ProcessUIEventMediator.DefaultInstance.TeamArtifactsNodeEnterKeyClicked +=
				new KeyEventHandler(teamArtifacts_TreeViewItemEnterOrDoubleClicked);
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected +=
				new EventHandler<ProjectAreaOperationEventArgs>(processClient_ProjectAreaDisconnected);
            ProcessEventMediator.DefaultInstance.ProjectAreaLoggedOut +=
                new EventHandler<ProjectAreaOperationEventArgs>(processClient_ProjectAreaLoggedOut);
			ProcessEventMediator.DefaultInstance.ProjectAreasRefreshed += new EventHandler<ProjectAreaOperationEventArgs>(ProjectArea_Refreshed);
		}

		/// <summary>
		/// Returns the children shown under a project area node. An empty list comes back when the
		/// parent is not a TATreeItem, has no project area, or its repository is not in
		/// STATE_LOGGED_IN. Otherwise the result is the provider's cached WorkItemContribution, so
		/// the first expansion computes it and later expansions return that same list instance.
		/// </summary>
		private List<TreeItem> teamArtifacts_ProjectAreaNodeExpanded(TreeItem parent, IProgressMonitor monitor)
		{
			List<TreeItem> children = new List<TreeItem>();

			// Declares 100 units of work but never reports progress; the monitor only brackets the
			// call and is closed in the finally block.
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.ComputingChildren, 100);
			try
			{
				if (parent is TATreeItem)
				{
					ProjectAreaWorkingCopy project = WorkItemTeamArtifactsMenuManager.GetProjectArea(parent);
					if (project != null && project.Parent != null && project.Parent.State == TeamRepositoryState.STATE_LOGGED_IN)
					{
						// Locks the project so two expansions of the same project area cannot both
						// find WorkItemContribution null and build it twice. The lock order is
						// project, then dictionary; other handlers take only the dictionary lock.
						lock(project)
						{
							WorkItemTreeViewDataProvider workItemDataProvider;
	
							lock(workItemDataProviders)
							{
							// Reuses an existing provider when the project area is already cached.
							// A new one is created only on the first expansion, or after a
							// disconnect or logout removed the old entry.
							if(!workItemDataProviders.ContainsKey(project))
							{
								workItemDataProvider = new WorkItemTreeViewDataProvider(project);
								workItemDataProviders[project] = workItemDataProvider;								
							}
							else
							{
								workItemDataProvider = workItemDataProviders[project];
							}
							}
							
							
							// An empty list is cached as well when GetRootItem returns null, so
							// this method does not look up the root again while the provider keeps
							// that list.
							if (workItemDataProvider.WorkItemContribution == null) {
								TreeItem rootItem = workItemDataProvider.GetRootItem(RootNodeType.WORKITEM_QUERIES);
								if(rootItem != null){
									children.Add(rootItem);
									// Setting Parent links the query root back to the project area
									// node, which lets GetProjectArea walk upward from any
									// descendant.
									rootItem.Parent= parent;
								}
								
								workItemDataProvider.WorkItemContribution = children;
							}
							else
							{
								children = workItemDataProvider.WorkItemContribution;
							}	
						}
					}
				}
			}
			finally
			{
				ProgressMonitorUtil.Done(monitor);
			}

			return children;
		}

		/// <summary>
		/// Shows a menu only when exactly one node is selected; with zero or several selected, the
		/// event is marked handled and nothing opens. e.Source must be a CustomTreeView, or the
		/// cast throws.
		/// </summary>
		private static void teamArtifacts_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			CustomTreeView customTreeView = (CustomTreeView) e.Source;
			if(customTreeView.GetSelectedItems().Count != 1){
				e.Handled = true;
				return;
			}
			TreeItem selectedItem = (TreeItem)customTreeView.SelectedItem;
			if (selectedItem is WorkItemTreeViewItem)
			{
				WorkItemTreeViewItem item = (WorkItemTreeViewItem)selectedItem;
				// A new menu manager is created for each opening; it holds no state between calls.
				new WorkItemTeamArtifactsMenuManager().AddContextMenu(item, customTreeView);
			}
			// The event is marked handled for every single selection, including nodes that are not
			// work item nodes, so it does not route further.
			e.Handled = true;
		}
		
		private static void teamArtifacts_TreeViewItemEnterOrDoubleClicked(object sender, RoutedEventArgs e)
		{
			TreeView treeView = (TreeView) e.Source;
			TreeItem selectedItem = (TreeItem)treeView.SelectedItem;
			if (selectedItem is WorkItemTreeViewItem)
			{
				WorkItemTreeViewItem item = (WorkItemTreeViewItem)selectedItem;
				// Falls back to the current thread's dispatcher when none can be taken from the
				// sender.
				Dispatcher dispatcher = CommandHandlersUtil.GetDispatcher(sender) ?? Dispatcher.CurrentDispatcher;
				WorkItemTeamArtifactsMenuManager.ActOnSelectedTreeItem(dispatcher, item);				
			}
		}
		
		/// <summary>
		/// Disconnect and logout both drop the provider entirely, so the next expansion builds a
		/// fresh one.
		/// </summary>
		private void processClient_ProjectAreaDisconnected(object sender, ProjectAreaOperationEventArgs e)
		{
			ClearDataProviders(e.GetProjectAreas());
		}
		
		private void processClient_ProjectAreaLoggedOut(object sender, ProjectAreaOperationEventArgs e)
		{
            ClearDataProviders(e.GetProjectAreas());
		}	
		
		/// <summary>
		/// Unlike disconnect or logout, a refresh keeps the cached provider and only calls
		/// ClearData on it. Project areas without a cached provider are skipped.
		/// </summary>
		private void ProjectArea_Refreshed(object sender, ProjectAreaOperationEventArgs e)
		{
			List<ProjectAreaWorkingCopy> projectAreas;
			projectAreas = e.GetProjectAreas();
			if(projectAreas != null && projectAreas.Count > 0)
			{
				lock(workItemDataProviders)
				{
				foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
				{
					if (workItemDataProviders.ContainsKey(projectArea))
					{
						workItemDataProviders[projectArea].ClearData();
					}
				}
				}
			}
		}
		
		/// <summary>
		/// Clears each cached provider before removing it. Null or empty lists and unknown project
		/// areas are ignored.
		/// </summary>
		private void ClearDataProviders(List<ProjectAreaWorkingCopy> projectAreas)
		{
			if(projectAreas != null && projectAreas.Count > 0)
			{
				lock(workItemDataProviders)
				{
				foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
				{
					if (workItemDataProviders.ContainsKey(projectArea))
					{
						workItemDataProviders[projectArea].ClearData();
						workItemDataProviders.Remove(projectArea);
					}
				}
				}
			}
		}
		
	}

	public class WorkItemTeamArtifactsMenuManager
	{
		/// <summary>
		/// Only QUERY_ITEM nodes do anything. An edited QueryTreeViewItem first fetches the current
		/// query from the server asynchronously. Any other query node shows the QueryDTO held in
		/// its Handle at once. In that path Handle must be a QueryDTO, or the cast throws.
		/// </summary>
		public static void ActOnSelectedTreeItem(Dispatcher dispatcherItem,
												 WorkItemTreeViewItem workItemTreeItem)
		{
			switch (workItemTreeItem.Type) {
				case WorkItemTreeItemType.QUERY_ITEM:
					if (workItemTreeItem is QueryTreeViewItem) 
					{
						QueryTreeViewItem queryTreeViewItem = (QueryTreeViewItem) workItemTreeItem;

						if(queryTreeViewItem.IsEdited){
							RetrieveQueryDTOandShowQuery(dispatcherItem, queryTreeViewItem);
						}
						else
						{
							ProjectAreaWorkingCopy project = GetProjectArea(workItemTreeItem);
							QueryDTO queryDTO = (QueryDTO) workItemTreeItem.Handle;
							// The UI provider is a Visual Studio global service; if it is not
							// registered, the query is not shown and no error is raised.
							IWorkItemUIProvider workItemUIProvider =
								(IWorkItemUIProvider) Package.GetGlobalService(typeof (SWorkItemUIProvider));
							if (workItemUIProvider != null) {
								workItemUIProvider.ShowQuery(queryDTO, project);
							}
						}
					}
					else
					{
						ProjectAreaWorkingCopy project = GetProjectArea(workItemTreeItem);
						QueryDTO queryDTO = (QueryDTO) workItemTreeItem.Handle;

						IWorkItemUIProvider workItemUIProvider =
							(IWorkItemUIProvider) Package.GetGlobalService(typeof (SWorkItemUIProvider));

						if (workItemUIProvider != null) {
							workItemUIProvider.ShowQuery(queryDTO, project);
						}			
					}

					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Registers the command bindings on the tree view so the menu's commands can run. It then
		/// fills a new menu with items for the node type, adds the common Refresh item, and, for
		/// queries, adds items contributed for a WorkItemQueryWrapper. Finally it attaches the menu
		/// to the clicked item and opens it.
		/// </summary>
		public void AddContextMenu(WorkItemTreeViewItem workItemTreeItem,TreeView selectedTreeView)
		{
			AddCommandBindings(new NewWorkItemBinding(), selectedTreeView);
			AddCommandBindings(new CreateWorkItemInEditorBinding(), selectedTreeView);
			AddCommandBindings(new ShowWorkItemsBinding(), selectedTreeView);
			AddCommandBindings(new NewQueryBinding(), selectedTreeView);
			AddCommandBindings(new EditQueryBinding(), selectedTreeView);
			AddCommandBindings(new DeleteQueryBinding(), selectedTreeView);
			AddCommandBindings(new ExportWorkItemCSVBinding(), selectedTreeView);
			AddCommandBindings(new ExportWorkItemHTMLBinding(), selectedTreeView);
			AddCommandBindings(new SubscribeToQueryFeedBinding(), selectedTreeView);
			AddCommandBindings(new RefreshWorkItemQueriesBinding(), selectedTreeView);
			AddCommandBindings(new CreateWorkItemFromTemplateBinding(), selectedTreeView);

			ContextMenu contextMenu = new ContextMenu();

			switch (workItemTreeItem.Type)
			{
				case WorkItemTreeItemType.QUERY_ITEM:
					AddMenusForQueryItem(contextMenu, selectedTreeView);
					break;

				case WorkItemTreeItemType.WORKITEM_FOLDER:
					AddMenusForWorkItemFolder(contextMenu, selectedTreeView);
					break;

				// Personal query folders and team area folders get the same single New Query item.
				case WorkItemTreeItemType.MYQUERIES_FOLDER:
				case WorkItemTreeItemType.TEAMAREA_FOLDER:
					AddMenusForPersonalOrTeamQueryFolder(contextMenu, selectedTreeView);
					break;
			}
			AddCommonMenus(contextMenu, selectedTreeView);
			
			if(workItemTreeItem.Type == WorkItemTreeItemType.QUERY_ITEM)
			{
				// Extra contributions are added only when the handle is a QueryDTO and the project
				// has connection info, because the wrapper needs the repository URI.
				QueryDTO queryDTO = workItemTreeItem.Handle as QueryDTO;
				ProjectAreaWorkingCopy project = GetProjectArea(workItemTreeItem);
				if (queryDTO != null && project != null && project.Parent != null && project.Parent.ConnectionInfo!=null)
				{
					WorkItemQueryWrapper queryWrapper = new WorkItemQueryWrapper(project.Parent.ConnectionInfo.RepositoryURI, queryDTO.ItemId, queryDTO.Name, queryDTO.ProjectAreaItemId);
					ContextMenuHelper.ContributeItemsToContextMenu(Selection.CreateFromSingle(null, queryWrapper), contextMenu);
				}
			}	
			
			// The tree view's Tag must hold the clicked TreeViewItem, or the cast throws. Setting
			// IsOpen opens the menu at once instead of waiting for the default menu, which was
			// suppressed by marking the event handled.
			TreeViewItem selectedTreeViewItem = (TreeViewItem)selectedTreeView.Tag;
			selectedTreeViewItem.ContextMenu=contextMenu;		
			selectedTreeViewItem.ContextMenu.IsOpen = true;

		}	
		
		
		/// <summary>
		/// Walks up the parent links recursively until it reaches a TATreeItem, whose Handle is the
		/// project area. For example, query node to My Queries folder to work item root to
		/// TATreeItem takes three steps. If the walk runs past the top without finding one, it logs
		/// a warning and returns null.
		/// </summary>
		public static ProjectAreaWorkingCopy GetProjectArea(TreeItem item)
		{
			if (item == null)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "The root project area tree item was not found.");
				return null;
			}

			if (!(item is TATreeItem))
			{
				return GetProjectArea(item.Parent);
			}

			return (ProjectAreaWorkingCopy) item.Handle;
		}
		
		/// <summary>
		/// Empties the node and fills it again using a new provider, not the one cached in
		/// WorkItemTeamArtifactsContributions. Each folder type calls its matching Add method, and
		/// a query node instead reloads its own DTO. Afterwards, pending child computation is
		/// started on the given dispatcher. Nothing happens if the repository is not logged in.
		/// </summary>
		public static void RefreshWorkItemTreeItem(WorkItemTreeViewItem item,
												   Dispatcher dispatcher)
		{
			ProjectAreaWorkingCopy project = GetProjectArea(item);
			if (project != null && project.Parent != null && project.Parent.State == TeamRepositoryState.STATE_LOGGED_IN)
			{
				item.Clear();
				WorkItemTreeViewDataProvider workItemDataProvider = new WorkItemTreeViewDataProvider(project);
				PendingChildrenComputer pendingChildrenComputer = new PendingChildrenComputer(dispatcher);
				try
				{
					switch (item.Type)
					{
						case WorkItemTreeItemType.QUERY_ITEM:
							// RefreshQuery catches and logs its own errors, so a failed query
							// reload never reaches the catch block below.
							RefreshQuery(item, project);
							break;
						case WorkItemTreeItemType.WORKITEM_FOLDER:
							workItemDataProvider.AddRootItemChildren(item);
							break;
						case WorkItemTreeItemType.MYQUERIES_FOLDER:
							workItemDataProvider.AddPersonalQueriesChildren(item);
							break;
						case WorkItemTreeItemType.TEAMAREA_FOLDER:
							workItemDataProvider.AddTeamQueryChildren(item);
							break;
						case WorkItemTreeItemType.TEAMAREA_SHAREDQUERIES_FOLDER:
							workItemDataProvider.AddTeamAreaSharedQueriesChildren(item);
							break;
						case WorkItemTreeItemType.PREDEFINED_QUERIES_FOLDER:
							workItemDataProvider.AddPredefinedQueriesChildren(item);
							break;
						case WorkItemTreeItemType.INDIVIUALLYSHARED_FOLDER:
							workItemDataProvider.AddIndividuallySharedQueriesChildren(item);
							break;
						case WorkItemTreeItemType.SHARED_QUERIES_FOLDER:
							workItemDataProvider.AddSharedQueriesChildren(item);
							break;
					}

					pendingChildrenComputer.StartPendingChildrenComputation(item);
				}
				catch (Exception e)
				{
					// Prefers the inner exception's message, because the outer exception may only
					// wrap the real cause.
					String errorMsg = (e.InnerException != null ? e.InnerException.Message : e.Message);
					ExceptionHandler.Handle(WorkItemUIResources.ERROR_FETCHING_QUERIES, errorMsg, e);

					RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, WorkItemUIResources.ERROR_FETCHING_QUERIES);
					RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, e.Message);
				}
			}
		}
		
		/// <summary>
		/// The Dispatcher parameter is used only for the status bar progress viewer. The run is
		/// non-blocking, so PostRetrieveShowQuery is called later with the result.
		/// </summary>
		private static void RetrieveQueryDTOandShowQuery(Dispatcher treeViewItem,
														 QueryTreeViewItem queryTreeViewItem)
		{
			IProgressViewer progressViewer = new VsStatusbarProgressViewer(treeViewItem, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY);
			OperationRunner<QueryTreeViewItem, QueryDTO> opRunner =
				new OperationRunner<QueryTreeViewItem, QueryDTO>(progressViewer);
			
			opRunner.IsBlocking = false;
			opRunner.Run(RetrieveQueryDTOOperation, queryTreeViewItem, PostRetrieveShowQuery);
		}

		private static QueryDTO RetrieveQueryDTOOperation(QueryTreeViewItem queryTreeViewItem,
														  IProgressMonitor monitor)
		{
			// Declares 5 units of work; the monitor is also passed to GetQuery and closed in the
			// finally block.
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 5);
			try
			{
				QueryDTO queryDTO = queryTreeViewItem.Handle as QueryDTO;
				// A handle that is not a QueryDTO yields null, and PostRetrieveShowQuery then
				// shows nothing.
				if(queryDTO == null){
					return null;
				}
				
				ProjectAreaWorkingCopy project = GetProjectArea(queryTreeViewItem);
				IQueryClient queryClient = QueryClient.DefaultInstance;
				return queryClient.GetQuery(queryDTO.ItemId, project, monitor);
			}
			finally
			{
				ProgressMonitorUtil.Done(monitor);
			}
		}


		/// <summary>
		/// On cancel or error, the query is still shown using the DTO already cached in the node's
		/// Handle. It is skipped only when no QueryDTO is available. Exceptions while showing are
		/// logged, not rethrown.
		/// </summary>
		private static void PostRetrieveShowQuery(QueryTreeViewItem queryTreeViewItem, 
												  QueryDTO returnVal,
												  bool isCanceled,
												  Exception error)
		{
			if (isCanceled || error != null)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "retrieving query details failed for "+queryTreeViewItem.Name);
				returnVal = queryTreeViewItem.Handle as QueryDTO;
			}

			try
			{
				if (returnVal != null)
				{
					ProjectAreaWorkingCopy project = GetProjectArea(queryTreeViewItem);
					IWorkItemUIProvider workItemUIProvider =
						(IWorkItemUIProvider) Package.GetGlobalService(typeof (SWorkItemUIProvider));
					if (workItemUIProvider != null)
					{
						workItemUIProvider.ShowQuery(returnVal, project);
					}
				}
			}
			catch (Exception e)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "WorkItemTreeItemUtil::PostRetrieveShowQuery: errors "+e);
			}
		}		
		
		/// <summary>
		/// Every item targets the TreeViewItem stored in the tree view's Tag, so commands run
		/// against the clicked node. The Export item has no command of its own; it only groups the
		/// CSV and HTML subitems.
		/// </summary>
		private static void AddMenusForQueryItem(ContextMenu contextMenu,
												 TreeView selectedTreeView)
		{			
			MenuItem showWorkItemsMenuItem = new MenuItem();
			showWorkItemsMenuItem.Command = WorkItemCommands.ShowWorkItems;
			showWorkItemsMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			showWorkItemsMenuItem.Header = WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ContextMenu;
			contextMenu.Items.Add(showWorkItemsMenuItem);

			Separator sep = new Separator();
			contextMenu.Items.Add(sep);		
			
			MenuItem editQueryMenuItem = new MenuItem();
			editQueryMenuItem.Command = WorkItemCommands.EditQuery;
			editQueryMenuItem.CommandTarget =(TreeViewItem)selectedTreeView.Tag;	
			editQueryMenuItem.Header = WorkItemUIResources.WorkItemFolder_EDIT_QUERY;		
			contextMenu.Items.Add(editQueryMenuItem);

			MenuItem deleteQueryItem = new MenuItem();
			deleteQueryItem.Command = WorkItemCommands.DeleteQuery;
			deleteQueryItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			deleteQueryItem.Icon = WorkItemImagePool.GetImage("remove.gif", "EnabledIcons/");
			deleteQueryItem.Header = WorkItemUIResources.WorkItemFolder_Delete_QUERY_Menu;
			contextMenu.Items.Add(deleteQueryItem);
				
			MenuItem exportMenuItem = new MenuItem();
			exportMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;			
			exportMenuItem.Header = WorkItemUIResources.ExportWorkItems_ContextMenu;
						
			MenuItem exportAsMenuItem = new MenuItem();
			exportAsMenuItem.Command = WorkItemCommands.ExportAsCSV;
			exportAsMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			exportAsMenuItem.Header = WorkItemUIResources.ExportWorkItemsAsCSV;
			exportMenuItem.Items.Add(exportAsMenuItem);

			MenuItem exportHTMLMenuItem = new MenuItem();
			exportHTMLMenuItem.Command = WorkItemCommands.ExportAsHTML;
			exportHTMLMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			exportHTMLMenuItem.Header = WorkItemUIResources.ExportWorkItemsAsHTML;
			exportMenuItem.Items.Add(exportHTMLMenuItem);
			contextMenu.Items.Add(exportMenuItem);
			
			MenuItem subscribeMenuItem = new MenuItem();
			subscribeMenuItem.Command = WorkItemCommands.SubscribeToQueryFeed;
			subscribeMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;			
			subscribeMenuItem.Header = WorkItemUIResources.SubscribeToQueryFeed_Menu;			
			contextMenu.Items.Add(subscribeMenuItem);
		}

		/// <summary>
		/// Groups the two create actions, create from template, and create query under one New
		/// submenu, followed by a separator so the common Refresh item sits apart.
		/// </summary>
		private static void AddMenusForWorkItemFolder(ContextMenu contextMenu,
													  TreeView selectedTreeView)
		{
			MenuItem createQueryMenus = new MenuItem();
			createQueryMenus.Header = WorkItemUIResources.WorkItemFolder_NEW;
			
			MenuItem createInEditor = new MenuItem();
			createInEditor.Command = WorkItemCommands.CreateWorkIteminEditor;
			createInEditor.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			createInEditor.Icon = WorkItemImagePool.GetImage("crtworkitem.gif", "EnabledIcons/");
			createInEditor.Header = WorkItemUIResources.Create_In_Editor;

			MenuItem createInWeb = new MenuItem();
			createInWeb.Command = WorkItemCommands.CreateWorkItem;
			createInWeb.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			createInWeb.Icon = WorkItemImagePool.GetImage("crtworkitem.gif", "EnabledIcons/");
			createInWeb.Header = WorkItemUIResources.Create_In_Web_Browser;
			
			MenuItem createWorkItemFromTemplateMenuItem = new MenuItem();
			createWorkItemFromTemplateMenuItem.Command = WorkItemCommands.CreateWorkItemfromTemplate;
			createWorkItemFromTemplateMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			createWorkItemFromTemplateMenuItem.Icon = WorkItemImagePool.GetImage("wifromtemplate.gif", "EnabledIcons/");
			createWorkItemFromTemplateMenuItem.Header = WorkItemUIResources.WorkItemTemplate_CreateWorkItem_Menu;
			
			MenuItem createQueryMenuItem = new MenuItem();
			createQueryMenuItem.Command = WorkItemCommands.CreateQuery;
			createQueryMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			createQueryMenuItem.Icon = WorkItemImagePool.GetImage("crtquery.gif", "EnabledIcons/");
			createQueryMenuItem.Header = WorkItemUIResources.WorkItemFolder_CREATE_QUERY_CONTEXTMENU;

			createQueryMenus.Items.Add(createInEditor);
			createQueryMenus.Items.Add(createInWeb);
			createQueryMenus.Items.Add(createWorkItemFromTemplateMenuItem);
			createQueryMenus.Items.Add(createQueryMenuItem);
			contextMenu.Items.Add(createQueryMenus);		
			
			Separator seperator = new Separator();
			contextMenu.Items.Add(seperator);				
		}

		private static void AddMenusForPersonalOrTeamQueryFolder(ContextMenu contextMenu,
																 TreeView selectedTreeView)
		{
			MenuItem createQueryMenuItem = new MenuItem();
			createQueryMenuItem.Command = WorkItemCommands.CreateQuery;
			createQueryMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			createQueryMenuItem.Icon = WorkItemImagePool.GetImage("crtquery.gif", "EnabledIcons/");
			createQueryMenuItem.Header = WorkItemUIResources.WorkItemFolder_NEW_QUERY;
			contextMenu.Items.Add(createQueryMenuItem);		
			
			Separator seperator = new Separator();
			contextMenu.Items.Add(seperator);
		}

		/// <summary>
		/// Added for every node type after the type-specific items, so Refresh is always last in
		/// the menu's own items, before any contributed items.
		/// </summary>
		private static void AddCommonMenus(ContextMenu contextMenu,
										   TreeView selectedTreeView)
		{
			MenuItem refreshItemMenuItem = new MenuItem();
			refreshItemMenuItem.Command = WorkItemCommands.RefreshWorkItemTreeItem;
			refreshItemMenuItem.CommandTarget = (TreeViewItem)selectedTreeView.Tag;
			refreshItemMenuItem.Icon = WorkItemImagePool.GetImage("refreshquery.gif", "EnabledIcons/");
			refreshItemMenuItem.Header = WorkItemUIResources.WorkItemFolder_REFRESH_CONTEXTMENU;
			contextMenu.Items.Add(refreshItemMenuItem);	
		}
		
		/// <summary>
		/// Skips the add when the collection already contains an equal binding. Since callers pass
		/// new instances, this depends on how each binding type defines equality.
		/// </summary>
		private static void AddCommandBindings(CommandBinding commandBind,
											   TreeView selectedTreeview)
		{
			if (!selectedTreeview.CommandBindings.Contains(commandBind))
			{
				selectedTreeview.CommandBindings.Add(commandBind);
			}
		}

		/// <summary>
		/// Reloads the query from the server synchronously on the caller's thread with a progress
		/// monitor that reports nothing. It then replaces the node's name and handle with the
		/// server copy. Any failure, including a handle that is not a QueryDTO, is logged, and the
		/// node keeps its old values.
		/// </summary>
		private static void RefreshQuery(TreeItem item,
										ProjectAreaWorkingCopy projectArea)
		{
			try
			{
				QueryDTO queryDTO = (QueryDTO) item.Handle;
				QueryDTO newQueryDTO = QueryClient.DefaultInstance.GetQuery(queryDTO.ItemId, projectArea.Parent, new NullProgressMonitor());
				item.Name = newQueryDTO.Name;
				item.Handle=newQueryDTO;
				
			}
			catch (Exception e)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("{0}\n{1}",
					"Error while refreshing the query node"
					, e.Message));
			}
		}

	}
}
