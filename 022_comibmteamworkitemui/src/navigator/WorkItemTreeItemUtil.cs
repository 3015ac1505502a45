/*
 * Helpers for the work-item query navigator tree: icon lookup by node type, opening a query on
 * double-click, refreshing a node and building its context menu. Double-click and refresh both
 * find the node's project area by walking Parent links up to a TATreeItem. A query node marked as
 * edited is fetched again from the server through a non-blocking operation runner before it opens;
 * other query nodes open from their stored handle. Refresh clears a node, refills it through
 * WorkItemTreeViewDataProvider, then starts PendingChildrenComputer on it. Context-menu items
 * target the TreeViewItem held in the tree view's Tag, so Tag must be set before a menu is built.
 */
namespace com.ibm.team.workitem.ui.navigator
{
	using System;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows;

	using com.ibm.team.RTC.NET.diagnostic;
	using com.ibm.team.foundation.ui;
	using com.ibm.team.foundation.ui.operationrunner;
	using com.ibm.team.foundation.core.operationrunner;
	using com.ibm.team.process.common;
	using com.ibm.team.process.ui.internalimpl;
	using com.ibm.team.repository.common;
	using com.ibm.team.repository.client;
	using com.ibm.team.workitem.query.rest.dto;
	using com.ibm.team.workitem.common.model;
	using com.ibm.team.workitem.client;
	using com.ibm.team.workitem.client.internalimpl;
	using com.ibm.team.workitem.common.query;
	using com.ibm.team.workitem.ui;
	using com.ibm.team.workitem.ui.resources;
	using com.ibm.team.workitem.ui.commands;
	using com.ibm.team.workitem.ui.bindings;

	/// <summary>
	/// GetIconUri and AddContextMenu are instance methods and the rest are static; each
	/// WorkItemTreeViewItem constructor creates a new instance just to look up its icon.
	/// </summary>
	public class WorkItemTreeItemUtil
	{
		/// <summary>
		/// Personal and shared query folders share the same folder icon; a type with no case leaves
		/// no file name chosen before the pool lookup.
		/// </summary>
		public Uri GetIconUri(WorkItemTreeItemType type)
		{
			string iconPath = string.Empty;
			switch (type)
			{
				case WorkItemTreeItemType.WORK_ITEM_QUERIES_FOLDER:
					iconPath = "wrkitmqurs_obj.gif";
					break;
				case WorkItemTreeItemType.PERSONAL_QUERIES_FOLDER:
					iconPath = "folder_obj.gif";
					break;
				case WorkItemTreeItemType.SHARED_QUERIES_FOLDER:
					iconPath = "folder_obj.gif";
					break;
				case WorkItemTreeItemType.TEAM_QUERIES_FOLDER:
					iconPath = "team-area.gif";
					break;
				case WorkItemTreeItemType.QUERY:
					iconPath = "wrkitmqur_obj.gif";
					break;

				default:
					break;
			}

			// The name of this class's own assembly is passed so the image pool resolves the file
			// under "Navigator/" inside this assembly.
			string assemblyName = this.GetType().Assembly.GetName().Name;
			return WorkItemImagePool.GetImageUri(iconPath, "Navigator/", assemblyName);
		}

		#region "Generic Action Methods"

		/// <summary>
		/// Acts on the selected tree item, when a tree item is double clicked.
		/// It shows a query for the specified query tree item.
		/// </summary>
		/// <param name="dispatcherItem"> Dispatcher to use for invoking actions on UI thread </param>
		/// <param name="workItemTreeItem"> the selected tree item </param>
		public static void ActOnSelectedTreeItem(System.Windows.Threading.Dispatcher dispatcherItem, WorkItemTreeViewItem workItemTreeItem)
		{
			// Only QUERY nodes respond; double-clicking a folder does nothing.
			switch (workItemTreeItem.Type)
			{
				case WorkItemTreeItemType.QUERY:
					if (workItemTreeItem is QueryTreeViewItem)
					{
                        QueryTreeViewItem queryTreeViewItem = workItemTreeItem as QueryTreeViewItem;
						
                        // An edited query is fetched again so the opened query reflects the saved
                        // changes; an unedited one opens straight from the handle held by the
                        // node.
                        if (queryTreeViewItem.IsEdited == true)
                        {
                            RetrieveQueryDTOandShowQuery(dispatcherItem, queryTreeViewItem);
                        }
                        else
                        {
                            ProjectAreaWorkingCopy projectArea = GetProjectArea(workItemTreeItem);
                            // The node's Handle must be a QueryDTO here; any other handle type
                            // makes the cast throw InvalidCastException.
                            QueryDTO query = (QueryDTO)workItemTreeItem.Handle;

                            // The UI provider comes from the host shell's global services; if it
                            // is not available the double-click has no effect.
                            IWorkItemUIProvider workitemUI =
                                (IWorkItemUIProvider)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SWorkItemUIProvider));

                            if (null != workitemUI)
                            {
                                workitemUI.ShowQuery(query, projectArea);
                            }
                        }                          
                   }
                    else
                    {
                        // Query nodes that are plain WorkItemTreeViewItems, such as those the
                        // predefined-queries folder builds, always open from their stored handle.
                        ProjectAreaWorkingCopy projectArea = GetProjectArea(workItemTreeItem);
                        QueryDTO query = (QueryDTO)workItemTreeItem.Handle;

                        IWorkItemUIProvider workitemUI =
                            (IWorkItemUIProvider)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SWorkItemUIProvider));

                        if (null != workitemUI)
                        {
                            workitemUI.ShowQuery(query, projectArea);
                        }
                    }
					break;

				default:
					break;
			}
		}
	
		#endregion "Generic Action Methods"

		#region  "Refresh Tree Items"

		/// <summary>
		/// find the project area of the given tree item by walking up to its project area tree item
		/// </summary>
		/// <param name="item"> the tree item </param>
		public static ProjectAreaWorkingCopy GetProjectArea(TreeItem item)
		{
			// Null ends the recursion once the walk has passed the tree root without finding a
			// project area node; RefreshWorkItemTreeItem then does nothing, while the show-query
			// paths pass the null on.
			if (item == null)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, WorkItemTreeItemConstants.PROJECT_AREA_TREE_ITEM_NOT_FOUND);
				return null;
			}

			// The TATreeItem's Handle is taken to be the ProjectAreaWorkingCopy. For example, a
			// query node under a folder under a TATreeItem needs two recursive calls before this
			// line returns.
			if (item is TATreeItem)
			{
				return (ProjectAreaWorkingCopy)item.Handle;
			}

			return GetProjectArea(item.Parent);
		}

		/// <summary>
		/// refresh WorkItemTreeItem
		/// </summary>
		/// <param name="item"> The tree item to be refreshed </param>
		/// <param name="dispatcher"> Dispatcher to use for invoking actions on UI thread </param>
        public static void RefreshWorkItemTreeItem(WorkItemTreeViewItem item, System.Windows.Threading.Dispatcher dispatcher)
        {
			ProjectAreaWorkingCopy projectArea = GetProjectArea(item);

			// A refresh needs a project area whose parent repository is logged in; otherwise the
			// node is left as it is, not even cleared.
			if (projectArea != null && projectArea.Parent != null && projectArea.Parent.State == TeamRepositoryState.STATE_LOGGED_IN)
			{
				// Existing children are cleared first so that refilling does not duplicate them;
				// several Add methods in the data provider also clear the node again.
				item.Clear();

				WorkItemTreeViewDataProvider workItemTreeViewProvider = new
				    WorkItemTreeViewDataProvider(projectArea); 
				PendingChildrenComputer pcComputer = new PendingChildrenComputer(dispatcher);

				try
				{
                    switch (item.Type)
                    {
                        case WorkItemTreeItemType.QUERY:
                            // A query node has no children to fill, so its own name and handle are
                            // fetched again instead.
                            RefreshQuery(item, projectArea);
                            break;

                        case WorkItemTreeItemType.WORK_ITEM_QUERIES_FOLDER:
                            workItemTreeViewProvider.AddRootItemChildren(item);
                            break;

                        case WorkItemTreeItemType.PERSONAL_QUERIES_FOLDER:
                            workItemTreeViewProvider.AddPersonalQueriesChildren(item);
                            break;

                        case WorkItemTreeItemType.TEAM_QUERIES_FOLDER:
                            workItemTreeViewProvider.AddTeamQueryChildren(item);
                            break;

						case WorkItemTreeItemType.SHARED_QUERIES_FOLDER:
	                        // Shared-folder nodes are told apart only by their display name,
	                        // matched against localized resource strings; a name that matches none
	                        // of the four adds no children, and renaming a resource changes which
	                        // branch runs.
	                        if (item.Name.Equals(WorkItemUIResources.WorkItemTreeItem_PREDEFINED_QUERIED_FOLDER_NAME))
	                        {
			                    workItemTreeViewProvider.AddPredefinedQueriesChildren(item);
	                        }
	                        else if (item.Name.Equals(WorkItemUIResources.WorkItemTreeItem_INDIVIDUALLY_SHARED_FOLDER_NAME))
	                        {
			                    workItemTreeViewProvider.AddIndividuallySharedQueriesChildren(item);
	                        }
	                        else if (item.Name.Equals(WorkItemUIResources.WorkItemTreeItem_SHARED_QUERIES_FOLDER_NAME))
	                        {
			                    workItemTreeViewProvider.AddSharedQueriesChildren(item);
	                        }
	                        else if (item.Name.Equals(WorkItemUIResources.WorkItemTreeItem_TEAMAREA_SHARED_FOLDER_NAME))
	                        {
			                    workItemTreeViewProvider.AddTeamAreaSharedQueriesChildren(item);
			                }
                	        break;
                    }

					// Runs after the node has been filled; an exception from any fetch above skips
					// it.
					pcComputer.StartPendingChildrenComputation(item);
                }
                catch (Exception exception)
                {
                    // The inner exception's message is shown as the detail when there is one,
                    // while the whole exception still goes to the handler and its own message is
                    // traced.
                    string extraDetails = exception.InnerException != null
                        ? exception.InnerException.Message
                        : exception.Message;
                    ExceptionHandler.Handle(
                        WorkItemUIResources.ERROR_FETCHING_QUERIES,
                        extraDetails, exception);
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning,
                        WorkItemUIResources.ERROR_FETCHING_QUERIES);
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning,
                        exception.Message);
                }
            }
        }

		/// <summary>
		/// The parameter named treeViewItem is the dispatcher handed to the status-bar progress
		/// viewer. The runner is set not to block, and it passes RetrieveQueryDTOOperation's result
		/// to PostRetrieveShowQuery together with the cancel and error state.
		/// </summary>
		private static void RetrieveQueryDTOandShowQuery(System.Windows.Threading.Dispatcher treeViewItem, QueryTreeViewItem queryTreeViewItem)
		{
			IProgressViewer progressViewer =
				new VsStatusbarProgressViewer(treeViewItem, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY);
			OperationRunner<QueryTreeViewItem, QueryDTO> operationRunner =
				new OperationRunner<QueryTreeViewItem, QueryDTO>(progressViewer);
			operationRunner.IsBlocking = false;
			operationRunner.Run(RetrieveQueryDTOOperation,
				 queryTreeViewItem, PostRetrieveShowQuery);
		}

		/// <summary>
		/// Five units of work are declared, and Done runs in the finally block even on an early
		/// null return or an exception. A null return reaches PostRetrieveShowQuery as a result
		/// with no error, so no query opens.
		/// </summary>
		private static QueryDTO RetrieveQueryDTOOperation(QueryTreeViewItem queryTreeViewItem, IProgressMonitor monitor)
		{
			monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 5);

			try
			{
				QueryDTO dtoHandle = queryTreeViewItem.Handle as QueryDTO;

				if (dtoHandle == null)
				{
					return null;
				}

				// The project area is found with the same walk up the Parent chain that the
				// double-click path uses.
				ProjectAreaWorkingCopy projectArea = GetProjectArea(queryTreeViewItem);


				// Refetch new copy with latest info - but don't refresh what's in dtoHandle bc 
				// this is what might be in the cache and we don't want to affect it.
                IQueryClient queryClient = QueryClient.DefaultInstance;

                QueryDTO result = queryClient.GetQuery(dtoHandle.ItemId, projectArea, monitor);

				return result;
			}
			finally
			{
				ProgressMonitorUtil.Done(monitor);
			}
		}

		private static void PostRetrieveShowQuery(QueryTreeViewItem queryTreeViewItem, QueryDTO returnVal,
			bool isCanceled, Exception error)
		{
			// If the fetch was canceled or failed, the cached handle stored on the node is used
			// instead; if that is not a QueryDTO either, nothing opens.
			if (isCanceled || error != null)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "retrieving query details failed for " + queryTreeViewItem.Name);

				// if we failed, then use information in cache for open... may be slightlt out of date, but definitley better than nothing!
				returnVal = queryTreeViewItem.Handle as QueryDTO;
			}

			// Failures while opening the query are traced as warnings and not rethrown.
			try
			{
				if (returnVal != null)
				{
					ProjectAreaWorkingCopy projectArea = GetProjectArea(queryTreeViewItem);


					IWorkItemUIProvider workitemUI =
						(IWorkItemUIProvider)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SWorkItemUIProvider));

					if (null != workitemUI)
					{
						workitemUI.ShowQuery(returnVal, projectArea);
					}
				}
			}
			catch (Exception e)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "WorkItemTreeItemUtil::PostRetrieveShowQuery: errors " + e);
			}
		}

		#endregion "Refresh Tree Items"

		#region "Add Context Menu Items"

		/// <summary>
		/// The command bindings are added to the tree view so that commands raised by the menu
		/// items below find handlers when they route from the target TreeViewItem.
		/// </summary>
		public void AddContextMenu(WorkItemTreeViewItem workItemTreeItem, TreeView selectedTreeView)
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

			ContextMenu contextMenu = new ContextMenu();

			// Query, root-folder and personal or team folder nodes get their own items first.
			// Every type then gets Refresh last through AddCommonMenus, so shared-query folders
			// show Refresh alone.
			switch (workItemTreeItem.Type)
			{
				case WorkItemTreeItemType.QUERY:
					AddMenusForQueryItem(contextMenu, selectedTreeView);
					break;
				case WorkItemTreeItemType.WORK_ITEM_QUERIES_FOLDER:
					AddMenusForWorkItemFolder(contextMenu, selectedTreeView);
					break;
				case WorkItemTreeItemType.PERSONAL_QUERIES_FOLDER:
				case WorkItemTreeItemType.TEAM_QUERIES_FOLDER:
					AddMenusForPersonalOrTeamQueryFolder(contextMenu, selectedTreeView);
					break;
			}
			AddCommonMenus(contextMenu, selectedTreeView);

			// Tag must hold the TreeViewItem that was clicked; if it holds anything else the cast
			// throws. The menu is attached to that item and opened straight away.
			TreeViewItem selectedTreeViewItem = (TreeViewItem)selectedTreeView.Tag;
			selectedTreeViewItem.ContextMenu = contextMenu;
			selectedTreeViewItem.ContextMenu.IsOpen = true;
		}

		/// <summary>
		/// add commands for QueryTreeItems: edit, delete, export ... ?
		/// </summary>
		/// <param name="contextMenu"> the context menu for this tree item </param>
		/// <param name="selectedTreeView"> the tree view </param>
		private static void AddMenusForQueryItem(ContextMenu contextMenu, TreeView selectedTreeView)
		{
			// Insert the standard menu item, "Show work items"
			MenuItem showWorkItemsMenu = new MenuItem
			{
				Command = WorkItemCommands.ShowWorkItems,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Header = WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ContextMenu
			};
			// Items appear in this order: Show work items, a separator, Edit, Delete, an Export
			// submenu with CSV and HTML, then Subscribe to feed.
			contextMenu.Items.Add(showWorkItemsMenu);
       
           Separator loSeparator1 = new Separator();
           contextMenu.Items.Add(loSeparator1);

           // Insert the standard menu item, "Edit query"
			MenuItem editQuerytMenu = new MenuItem
			{
				Command = WorkItemCommands.EditQuery,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Header = WorkItemUIResources.WorkItemFolder_EDIT_QUERY
			};
			contextMenu.Items.Add(editQuerytMenu);

			// Insert the standard menu item, "Delete query".
			MenuItem deleteQuerytMenu = new MenuItem
			{
				Command = WorkItemCommands.DeleteQuery,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("remove.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.WorkItemFolder_Delete_QUERY_Menu
			};
			contextMenu.Items.Add(deleteQuerytMenu);

			// Insert the standard menu item, "Export to csv"
			MenuItem exportWorkItemsMenu = new MenuItem
			{
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Header = WorkItemUIResources.ExportWorkItems_ContextMenu
			};

			// Export as CSV
			MenuItem exportAsCsvMenu = new MenuItem
			{
				Command = WorkItemCommands.ExportAsCSV,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Header = WorkItemUIResources.ExportWorkItemsAsCSV
			};
			// The Export parent has only a header and no command; the action comes from its two
			// children.
			exportWorkItemsMenu.Items.Add(exportAsCsvMenu);

			// Export as html
			MenuItem exportAsHtmlMenu = new MenuItem
			{
				Command = WorkItemCommands.ExportAsHTML,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Header = WorkItemUIResources.ExportWorkItemsAsHTML
			};
			exportWorkItemsMenu.Items.Add(exportAsHtmlMenu);

			contextMenu.Items.Add(exportWorkItemsMenu);

			// Insert the Subscribe to Query Feed menu item.
			MenuItem subscribeToQueryFeedEntry = new MenuItem
			{			Command = WorkItemCommands.SubscribeToQueryFeed,
						CommandTarget = (TreeViewItem)selectedTreeView.Tag,
						Header = WorkItemUIResources.SubscribeToQueryFeed_Menu			};			contextMenu.Items.Add(subscribeToQueryFeedEntry);
		}

		/// <summary>
		/// add commands for WorkItem folder tree item:
		///  create query, export query, create workitem, create workitem in editor
		/// </summary>
		/// <param name="contextMenu"> the context menu for this tree item </param>
		/// <param name="selectedTreeView"> the tree view </param>
		private static void AddMenusForWorkItemFolder(ContextMenu contextMenu, TreeView selectedTreeView)
		{
			// A "New" submenu with no command of its own groups creating a work item in the
			// editor, creating one in the web browser, and creating a query.
			MenuItem newItem = new MenuItem
			{
				Header = WorkItemUIResources.WorkItemFolder_NEW
			};
			MenuItem createWorkItemEditorMenu = new MenuItem
			{
				Command = WorkItemCommands.CreateWorkIteminEditor,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("crtworkitem.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.Create_In_Editor
			};
			MenuItem createWorkItemMenu = new MenuItem
			{
				Command = WorkItemCommands.CreateWorkItem,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("crtworkitem.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.Create_In_Web_Browser
			};
			MenuItem createQueryMenu = new MenuItem
			{
				Command = WorkItemCommands.CreateQuery,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("crtquery.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.WorkItemFolder_CREATE_QUERY_CONTEXTMENU
			};
			newItem.Items.Add(createWorkItemEditorMenu);
			newItem.Items.Add(createWorkItemMenu);
			newItem.Items.Add(createQueryMenu);
			contextMenu.Items.Add(newItem);

			// The separator keeps the common Refresh item, added next, apart from the "New"
			// submenu.
			Separator separator = new Separator();
			contextMenu.Items.Add(separator);
		}

		/// <summary>
		/// Personal and team query folders offer only Create Query, followed by a separator before
		/// Refresh.
		/// </summary>
		private static void AddMenusForPersonalOrTeamQueryFolder(ContextMenu contextMenu, TreeView selectedTreeView)
		{
			MenuItem createQueryMenu = new MenuItem
			{
				Command = WorkItemCommands.CreateQuery,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("crtquery.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.WorkItemFolder_NEW_QUERY
			};
			contextMenu.Items.Add(createQueryMenu);
			Separator separator = new Separator();
			contextMenu.Items.Add(separator);
		}

		/// <summary>
		/// add common commands for the tree items: refresh
		/// </summary>
		/// <param name="contextMenu"> the context menu for this tree item </param>
		/// <param name="selectedTreeView"> the tree view </param>
		private static void AddCommonMenus(ContextMenu contextMenu, TreeView selectedTreeView)
		{
			// Insert the standard menu item, "Refresh".

			MenuItem refreshMenuItem = new MenuItem
			{
				Command = WorkItemCommands.RefreshWorkItemTreeItem,
				CommandTarget = (TreeViewItem)selectedTreeView.Tag,
				Icon = WorkItemImagePool.GetImage("refreshquery.gif", "EnabledIcons/"),
				Header = WorkItemUIResources.WorkItemFolder_REFRESH_CONTEXTMENU
			};
			contextMenu.Items.Add(refreshMenuItem);
		}

		private static void AddCommandBindings(CommandBinding commandBind, TreeView selectedTreeview)
		{
			// A binding is added only when the tree view's CommandBindings collection does not
			// already contain it.
			if (!selectedTreeview.CommandBindings.Contains(commandBind))
			{
				selectedTreeview.CommandBindings.Add(commandBind);
			}
		}

		/// <summary>
		/// refresh stale query item
		/// </summary>
		/// <param name="item"> query item to be refreshed </param>
		/// <param name="projectArea"> project area of the query item </param>
		private static void RefreshQuery(TreeItem item, ProjectAreaWorkingCopy projectArea)
		{
			// The query is fetched again by its item id from the project area's parent repository,
			// with a NullProgressMonitor so no progress is shown. On success the node takes the
			// new name and handle; on failure both keep their old values and a warning is traced.
			try
			{
				QueryDTO queryDTO = (QueryDTO)item.Handle;
                QueryDTO newQueryDTO = QueryClient.DefaultInstance.GetQuery(queryDTO.ItemId, projectArea.Parent, new NullProgressMonitor());
                item.Name = newQueryDTO.Name;
                item.Handle = newQueryDTO;
			}
			catch (Exception e)
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, string.Format("{0}\n{1}", "Error while refreshing the query node", e.Message));
			}
		}
		
		#endregion "Add Context Menu Items"
	}
}
