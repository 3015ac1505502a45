/*
 * Enables and executes the start-current-work command for a single work item taken from one of
 * three sources: a work item explorer selection; a menu item whose parameter is either a history
 * tree view or a work item display wrapper; or a contributed menu item whose Tag holds a history
 * wrapper. Both handlers check these source shapes in the same order. CanExecute also requires the
 * current-work preference to be on and the item not to be the current work item already, matched
 * by item ID and repository URL. Executed builds or reuses a WorkItemHistoryWrapper, validates the
 * repository connection, and hands both to CurrentWorkItemManager only when the repository is
 * logged in.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.explorer;
using System.Collections.Generic;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.workitemhistory.currentwork;
using com.ibm.team.foundation.ui.registry;
using System.Windows;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.workitemhistory.data;
using com.ibm.team.workitem.ui.wrappers;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.process.@internal.common.rest;
using WorkItemHistoryWrapper = com.ibm.team.workitem.ui.wrappers.WorkItemHistoryWrapper;

namespace com.ibm.team.workitem.ui.bindings
{
	/// <summary>
	/// Start Current Work Item Command Binding Class
	/// </summary>
	class StartCurrentWorkItemBinding : CommandBinding
	{
        #region Constructors
		/// <summary>
        /// Create the command binding, initializing the command and executed/canexecute handlers
		/// </summary>
		public StartCurrentWorkItemBinding()
		{
			this.Command = WorkItemCommands.StartCurrentWork;
			// Register Executed and CanExecute delegates
			this.Executed += StartCurrentWorkItemBinding_Executed;
			this.CanExecute += StartCurrentWorkItemBinding_CanExecute;
		}
		#endregion Constructors
  
		void StartCurrentWorkItemBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
		    // With the current-work preference off, the command is disabled for every sender.
		    if (WorkItemPreferences.Instance.EnableCurrentWork == false)
            {
                e.CanExecute = false;
                return;
            }

			if(sender is WorkItemExplorer) 
			{
				e.CanExecute = false;

				WorkItemExplorer explorer = sender as WorkItemExplorer;
				if (explorer == null)
				{
					return;
				}

				// The explorer is enabled only when exactly one item is selected. An empty or
				// multiple selection leaves it disabled.
				if (explorer != null && explorer.GetSelectedItems () != null) 
				{
					List<WorkItemListViewItem> list = explorer.GetSelectedItems ();
					if (list != null && list.Count == 1) 
					{
						//Only execute if there is a single work item selected
						e.CanExecute = true;

						WorkItemListViewItem selectedItem = list[0];
						WorkItemHistoryWrapper currentWork = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
						// The selection is already the current work item when both the item ID and
						// the repository URI match. The URI is read through the item's project
						// area, parent and connection info. In that case starting it again is
						// disabled.
						if ((selectedItem != null) && (currentWork != null) && 
                            (selectedItem.ItemId == currentWork.ItemId) &&
                            (selectedItem.ProjectArea.Parent.ConnectionInfo.RepositoryURI == currentWork.RepositoryURL))
						{
							e.CanExecute = false;
						}
					}
				}
			} 
			else if(sender is MenuItem) 
			{
				MenuItem menuItem = sender as MenuItem;
				if (menuItem == null)
				{
					return;
				}

				// A TreeView parameter means the selection comes from the history tree, whose
				// selected item's Handle must be a history wrapper.
				TreeView treeView = menuItem.CommandParameter as TreeView;
				if (treeView != null) 
				{
					WIHistoryTreeItem treeItem = treeView.SelectedItem as WIHistoryTreeItem;
					if (treeItem == null)
					{
						return;
					}

					WorkItemHistoryWrapper wrapper = treeItem.Handle as WorkItemHistoryWrapper;
					if (wrapper == null)
					{
						return;
					}  

					//Only execute if there is a single work item selected
					e.CanExecute = true;

					WorkItemHistoryWrapper currentWork = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
					if ((currentWork != null) && (wrapper.ItemId == currentWork.ItemId) && 
						(wrapper.RepositoryURL == currentWork.RepositoryURL)) 
					{
						e.CanExecute = false;
						return;
					}
				} 
				else 
				{
					// Without a TreeView, the parameter must be a display wrapper. Its
					// WorkItemItemID is what gets compared with the current item's ID.
					WorkItemDisplayWrapper wrapper = menuItem.CommandParameter as WorkItemDisplayWrapper;
					if (wrapper == null)
					{
						return;
					}

					//Only execute if there is a single work item selected
					e.CanExecute = true;

					WorkItemHistoryWrapper currentWork = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
					if ((currentWork != null) && (wrapper.WorkItemItemID == currentWork.ItemId) && 
						(wrapper.RepositoryURL == currentWork.RepositoryURL)) 
					{
						e.CanExecute = false;
						return;
					}
				}
			}
			else 
			{
				// Any other sender is treated as a ContributedMenuItem. Other types, a null Tag or
				// a non-wrapper Tag return early, leaving CanExecute at its default of false.
				ContributedMenuItem menuItem = sender as ContributedMenuItem;
				if (menuItem == null)
				{
					return;
				}

				object tag = menuItem.Tag;
				if (tag == null)
				{
					return;
				}

				WorkItemHistoryWrapper wrapper = tag as WorkItemHistoryWrapper;
				if (wrapper == null)
				{
					return;
				}

				e.CanExecute = true;

				WorkItemHistoryWrapper currentWork = CurrentWorkItemManager.DefaultInstance.CurrentWorkItem;
				if ((currentWork != null) && (wrapper.ItemId == currentWork.ItemId) && 
					(wrapper.RepositoryURL == currentWork.RepositoryURL)) 
				{
					e.CanExecute = false;
				}
			}
		}
 
		void StartCurrentWorkItemBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Both stay null unless a branch resolves them. The final check needs both, so an
			// unresolved source does nothing.
			WorkItemHistoryWrapper wrapper = null;
			ITeamRepository teamRpo = null;
 
			if(sender is WorkItemExplorer) 
			{
				WorkItemExplorer explorer = sender as WorkItemExplorer;
				if (explorer == null)
				{
					return;
				}

				if (explorer != null && explorer.GetSelectedItems () != null) 
				{
					List<WorkItemListViewItem> list = explorer.GetSelectedItems ();
					if (list.Count == 1) 
					{
						WorkItemListViewItem selectedItem = list[0];
                        // The explorer serves as UI context for validating the item's repository
                        // connection, and a null result stops the command.
                        teamRpo = RepositoryConnectionUtils.ValidateRepositoryConnection(explorer, selectedItem.ProjectArea.Parent.ConnectionInfo.RepositoryURI);
                        if (teamRpo == null)
                        {
                            return;
                        }
                        // The repository URI comes from the validated repository. The project
                        // area, its item ID and the work item type are copied from the list item.
                        wrapper = new WorkItemHistoryWrapper(teamRpo.ConnectionInfo.RepositoryURI, selectedItem.ItemId, selectedItem.Summary, selectedItem.Id, teamRpo);
						wrapper.ProjectArea = selectedItem.ProjectArea;
						wrapper.ProjectAreaItemId= selectedItem.ProjectArea.DTO.ItemId;
						wrapper.Type = selectedItem.WorkItemType;
					}
				}
			} 
			else if(sender is MenuItem) 
			{
				MenuItem menuItem = sender as MenuItem;
				if (menuItem == null)
				{
					return;
				}

				TreeView treeView = menuItem.CommandParameter as TreeView;
				if (treeView != null) 
				{
					WIHistoryTreeItem treeItem = treeView.SelectedItem as WIHistoryTreeItem;
					if (treeItem == null)
					{
						return;
					}

					wrapper = treeItem.Handle as WorkItemHistoryWrapper;
					// The history tree path reuses the stored wrapper as it is and only validates
					// its repository.
					teamRpo = RepositoryConnectionUtils.ValidateRepositoryConnection(menuItem, wrapper.RepositoryURL);
				}
				else
				{
					WorkItemDisplayWrapper displayWrapper = menuItem.CommandParameter as WorkItemDisplayWrapper;
					if (displayWrapper == null)
					{
						return;
					}

					teamRpo = RepositoryConnectionUtils.ValidateRepositoryConnection(menuItem, displayWrapper.RepositoryURL);
					if (teamRpo == null)
					{
						return;
					}
					int workItemID = 0;
					// The display ID is converted through its string form. For example, "123"
					// gives 123, while a non-numeric value makes TryParse fail and leaves 0.
					Int32.TryParse(displayWrapper.WorkItemID.ToString(), out workItemID);
					wrapper = new WorkItemHistoryWrapper(displayWrapper.WorkItemItemID, displayWrapper.Summary, workItemID, teamRpo);
				} 
			} 
			else 
			{
				ContributedMenuItem menuItem = sender as ContributedMenuItem;
				if (menuItem == null)
				{
					return;
				}

				object tag = menuItem.Tag;
				if (tag == null)
				{
					return;
				}

				wrapper = tag as WorkItemHistoryWrapper;
				// The Tag's wrapper is reused directly, as in the tree path.
				teamRpo = RepositoryConnectionUtils.ValidateRepositoryConnection(menuItem, wrapper.RepositoryURL);
		    }
 
			// Validation alone is not enough; the repository must also be logged in before the
			// current work item is set.
			if(wrapper != null && teamRpo != null && teamRpo.State == TeamRepositoryState.STATE_LOGGED_IN) 
			{
				CurrentWorkItemManager.DefaultInstance.SetCurrentWorkItemOperation(wrapper, teamRpo);
			}
		}
 
	}
}
