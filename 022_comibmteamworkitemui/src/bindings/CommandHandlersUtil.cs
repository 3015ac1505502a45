/*
 * Resolves, from whatever object raised a work item command, the context that command needs: the
 * project area, the selected query's item ID, DTO or editability, the selected tree item, or the
 * dispatcher. Each public entry point tests the sender's runtime type and hands it to a helper for
 * that kind of source. Tree senders are read through their SelectedItem and its Handle, explorer
 * senders through workItemListViewPage.Input.WorkItemSource, and menu items through a TreeView
 * held in CommandParameter. Nothing is cached, so every call reflects the selection at that
 * moment. Unrecognised senders give null or false, except IsProjectAreaSelected, which gives true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.explorer;
using com.ibm.team.workitem.ui.explorer.internalimpl;
using com.ibm.team.workitem.ui.explorer.pages;
using com.ibm.team.workitem.ui.navigator;
using System.Windows.Threading;

namespace com.ibm.team.workitem.ui.bindings
{
    class CommandHandlersUtil
    {
        /// <summary>
        /// Only TreeView and WorkItemExplorer senders are resolved; any other sender gives null, so
        /// callers must accept a null project area.
        /// </summary>
        public static ProjectAreaWorkingCopy GetProjectArea(object sender)
        {
            if (sender is TreeView)
            {
                return GetProjectAreaFromTeamArtifacts((TreeView)sender);
            }
            else if (sender is WorkItemExplorer)
            {
                WorkItemExplorer explorer = (WorkItemExplorer)sender;
                return GetProjectAreaFromWorkItemExplorer(explorer);
            }
            return null;
        }

        private static ProjectAreaWorkingCopy GetProjectAreaFromTeamArtifacts(TreeView tree)
        {
            // Only a WorkItemTreeViewItem selection is resolved, through the team artifacts menu
            // manager; no selection or another item type gives null.
            if (tree.SelectedItem is WorkItemTreeViewItem)
            {
                WorkItemTreeViewItem item = (WorkItemTreeViewItem)tree.SelectedItem;
                ProjectAreaWorkingCopy pac =
                   WorkItemTeamArtifactsMenuManager.GetProjectArea(item);
                return pac;
            }
            return null;
        }

        private static ProjectAreaWorkingCopy GetProjectAreaFromWorkItemExplorer(
           WorkItemExplorer explorer)
        {
            // With an input shown, the project area comes from its work item source; without one,
            // the first connected project area is used, e.g. with connected areas A and B and no
            // input, A is returned. A null or empty list leaves null.
            ProjectAreaWorkingCopy pac = null;
            WorkItemListViewPage refWITable
               = explorer.workItemListViewPage;
            if (refWITable.Input != null)
            {
                pac = refWITable.Input.WorkItemSource.ProjectArea;
            }
            else
            {
                List<ProjectAreaWorkingCopy> pacs =
                   ProjectAreaPicker.GetAllConnectedProjectAreas(false);
                if (pacs != null && pacs.Count > 0)
                {
                    pac = pacs[0];
                }
            }
            return pac;
        }

        /// <summary>
        /// A TreeView sender counts as selected without looking at its selection, and unknown
        /// senders also give true; only an explorer sender can give false.
        /// </summary>
        public static bool IsProjectAreaSelected(object sender)
        {
            if (sender is TreeView)
            {
                return true;
            }
            else if (sender is WorkItemExplorer)
            {
                WorkItemExplorer explorer = (WorkItemExplorer)sender;
                return IsProjectAreaSelectedFromWorkItemExplorer(explorer);
            }
            return true;
        }

        /// <summary>
        /// Unlike GetProjectAreaFromWorkItemExplorer there is no fallback to connected project
        /// areas: true needs a current input whose source has a non-null project area. A sender
        /// that is not an explorer gives false.
        /// </summary>
        private static bool IsProjectAreaSelectedFromWorkItemExplorer(object sender)
        {
            ProjectAreaWorkingCopy pac = null;
            if (sender is WorkItemExplorer)
            {
                WorkItemExplorer explorer = (WorkItemExplorer)sender;
                WorkItemListViewPage refWITable
                   = explorer.workItemListViewPage;
                if (refWITable.Input != null)
                {
                    pac = refWITable.Input.WorkItemSource.ProjectArea;
                }
            }
            if (pac != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on sender type like GetProjectArea; other senders give null.
        /// </summary>
        public static string GetQueryItemId(object sender)
        {
            if (sender is TreeView)
            {
                return GetQueryItemIdFromTeamArtifacts((TreeView)sender);
            }
            else if (sender is WorkItemExplorer)
            {
                WorkItemExplorer explorer = (WorkItemExplorer)sender;
                return GetQueryItemIdFromWorkItemExplorer(explorer);
            }
            return null;
        }

        public static string GetQueryItemIdFromTeamArtifacts(TreeView tree)
        {
            // Only items of type query carry an ID; their Handle is cast to QueryDTO, so a query
            // item whose Handle is another type makes the cast throw. Non-query items or no
            // selection give null.
            if (tree.SelectedItem is WorkItemTreeViewItem)
            {
                WorkItemTreeViewItem item = (WorkItemTreeViewItem)tree.SelectedItem;
                if (item.Type == WorkItemTreeItemType.query)
                {
                    QueryDTO query = (QueryDTO)item.Handle;
                    return query.ItemId;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts any sender but resolves only a TreeView whose selection is a query-type
        /// WorkItemTreeViewItem; everything else gives null.
        /// </summary>
        public static QueryDTO GetQueryDTOFromTeamArtifacts(object sender)
        {
            if (sender is TreeView)
            {
                TreeView tree = (TreeView)sender;
                if (tree.SelectedItem != null && tree.SelectedItem is WorkItemTreeViewItem)
                {
                    WorkItemTreeViewItem item = (WorkItemTreeViewItem)tree.SelectedItem;
                    if (item.Type == WorkItemTreeItemType.query)
                    {
                        return (QueryDTO)item.Handle;
                    }
                }
            }
            return null;
        }
        
        public static string GetQueryItemIdFromWorkItemExplorer(
           WorkItemExplorer explorer)
        {
            // The source definition can be either a QueryDescriptorHandle or a QueryDTO, and both
            // expose ItemId; no input or any other kind of definition gives null.
            WorkItemViewerInput viewerInput = explorer.workItemListViewPage.Input;
            if (viewerInput != null)
            {
                object source = viewerInput.WorkItemSource.Definition;
                if (source is com.ibm.team.workitem.common.query.QueryDescriptorHandle)
                {
                    return ((com.ibm.team.workitem.common.query.QueryDescriptorHandle)source).ItemId;
                }
                else if (source is QueryDTO)
                {
                    return ((QueryDTO)source).ItemId;
                }
            }
            return null;
        }

        /// <summary>
        /// Besides the tree and the explorer, a WorkItemQueryWrapper passed in directly, as
        /// EditQueryBinding does with a command parameter, reports its own IsEditable flag; other
        /// senders give false.
        /// </summary>
        public static bool GetQueryIsEditable(object sender)
        {
            if (sender is TreeView)
            {
                return GetQueryIsEditableIdFromTeamArtifacts((TreeView)sender);
            }
            else if (sender is WorkItemExplorer)
            {
                WorkItemExplorer explorer = (WorkItemExplorer)sender;
                return GetQueryIsEditableFromWorkItemExplorer(explorer);
            }
            else if (sender is com.ibm.team.workitem.common.wrapper.WorkItemQueryWrapper)
            {
                return ((com.ibm.team.workitem.common.wrapper.WorkItemQueryWrapper)sender).IsEditable;
            }
            return false;
        }

        public static bool GetQueryIsEditableIdFromTeamArtifacts(TreeView tree)
        {
            if (tree.SelectedItem is WorkItemTreeViewItem)
            {
                WorkItemTreeViewItem item = (WorkItemTreeViewItem)tree.SelectedItem;
                if (item.Type == WorkItemTreeItemType.query)
                {
                    QueryDTO query = (QueryDTO)item.Handle;
                    // An unset flag counts as not editable: null makes GetValueOrDefault return
                    // false, so the result is false; only an explicit true returns true.
                    bool? isEditable = query.IsEditable;
                    return isEditable.GetValueOrDefault() && isEditable.HasValue;
                }
            }
            return false;
        }

        public static bool GetQueryIsEditableFromWorkItemExplorer(
           WorkItemExplorer explorer)
        {
            // False when no input is shown, the input has no work item source, or the source
            // reports it is not editable.
            WorkItemViewerInput viewerInput = explorer.workItemListViewPage.Input;
            if (viewerInput != null)
            {
                IWorkItemSource source = viewerInput.WorkItemSource;
                if (source == null || !source.IsEditable)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The order of the checks picks the source: a RunQueryDialog uses its picker, a TreeView
        /// its own selection, and a MenuItem the TreeView passed as its CommandParameter; a menu
        /// item without one, or any other sender, gives null.
        /// </summary>
        public static TreeItem GetTreeItem(object sender)
        {
            if (sender is RunQueryDialog)
            {
                return GetTreeItemFromRunQueryDialog((RunQueryDialog)sender);
            }
            else if (sender is TreeView)
            {
                return GetTreeItemFromTeamArtifacts((TreeView)sender);
            }
            else if (sender is MenuItem)
            {
                MenuItem menuItemParameter = sender as MenuItem;

                if (menuItemParameter == null)
                {
                    return null;
                }

                TreeView menuParameter =
                    menuItemParameter.CommandParameter as TreeView;
                
                if (menuParameter == null)
                {
                    return null;
                }

                return GetTreeItemFromTeamArtifacts(menuParameter);
            }
            return null;
        }

        private static TreeItem GetTreeItemFromRunQueryDialog(RunQueryDialog dlg)
        {
            TreeItem selectedItem
               = dlg.Picker.GetSelectedItem();
            return selectedItem;
        }

        private static TreeItem GetTreeItemFromTeamArtifacts(TreeView tree)
        {
            // A null selection comes back as null, but a selection that is not a TreeItem makes
            // the cast throw rather than return null.
            TreeItem selectedItem
               = (TreeItem)tree.SelectedItem;
            return selectedItem;
        }

        /// <summary>
        /// Returns the dispatcher of the same control GetTreeItem reads from, so a caller can run
        /// work on that control's thread; a MenuItem whose CommandParameter is not a TreeView, and
        /// any other sender, give null.
        /// </summary>
        public static Dispatcher GetDispatcher(object sender)
        {
            if (sender is RunQueryDialog)
            {
                return ((RunQueryDialog)sender).Dispatcher;
            }
            else if (sender is TreeView)
            {
                return ((TreeView)sender).Dispatcher;
            }
            else if (sender is MenuItem)
            {
                MenuItem menuItemParameter = sender as MenuItem;
                
                if (menuItemParameter == null)
                {
                    return null;
                }

                TreeView menuParameter =
                    menuItemParameter.CommandParameter as TreeView;
                
                if (menuParameter != null)
                {
                    return menuParameter.Dispatcher;
                }
            }

            return null;
        }
    }
}
