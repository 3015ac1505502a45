/*
 * A new ContextMenu is built on each request and opened through StreamContextMenu.Open. Every
 * entry is made by StreamContextMenu.CreateItem from a command binding, a label, an optional icon
 * and an automation id. The open and show-in-history entries need a ComponentWrapper and are added
 * only when one can be made from the selected tree item. The other five entries are always added
 * and are given the tree view itself, so their bindings work from its selection.
 * GetComponentWrapper ties the wrapper to the parent workspace or stream when there is one, else
 * to the component's own repository.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.teamartifact.stream;

namespace com.ibm.team.scm.ui.teamartifact.component
{
    /// <summary>
    /// Builds and opens the context menu of a component node under a workspace, stream or
    /// component folder: open (the component editor), show in history, new baseline, rename,
    /// change owner, change access control and delete.
    /// </summary>
    static class ComponentContextMenu
    {
        internal static void ExportComponentContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();
            // The automation ids on the menu and each entry let UI automation find them by name.
            AutomationProperties.SetAutomationId(contextMenu, "RtcNetSCM_ComponentContextMenu");
            // Null when the selection is not a component item; the menu then holds only the five
            // selection-based entries.
            ComponentWrapper component = GetComponentWrapper(selectedTreeView);
            if (component != null)
            {
                contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, new OpenComponentCommandHandler(component, selectedTreeView).Binding,
                    ScmUIResources.OPEN_WORKSPACE_MENU, null, "RtcNetSCM_openComponentMenu"));
                // The history handler is given the package instance as well as the component.
                contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, new ComponentHistoryHandler(JazzSccProvider.Instance, component).Binding,
                    HistoryCommands.ShowInHistoryView.Text, null, "RtcNetSCM_componentHistoryMenu"));
            }
            // These bindings are built from the tree view, not from the wrapper, so they do not
            // depend on GetComponentWrapper succeeding.
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateNewBaselineCommandBinding(selectedTreeView),
                ScmUIResources.NEW_COMPONENT_BASELINE_MENU, null, "RtcNetSCM_newBaselineMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateRenameComponentCommandBinding(selectedTreeView),
                ScmUIResources.RENAME_MENU, null, "RtcNetSCM_renameComponentMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateChangeComponentOwnerCommandBinding(selectedTreeView),
                ScmUIResources.CHANGE_OWNER_MENU, null, "RtcNetSCM_changeComponentOwnerMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateChangeComponentAccessControlCommandBinding(selectedTreeView),
                ScmUIResources.CHANGE_ACCESS_CONTROL_MENU, null, "RtcNetSCM_changeComponentAccessMenu"));
            // Delete is the only entry with an icon; the other entries pass null.
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateDeleteComponentCommandBinding(selectedTreeView),
                ScmUIResources.DELETE_MENU, "delete_obj.gif", "RtcNetSCM_deleteComponentMenu"));
            // Open receives the event args and the tree view along with the finished menu.
            StreamContextMenu.Open(e, selectedTreeView, contextMenu);
        }

        /// <summary>
        /// The selected component, in the workspace or stream it hangs under (in none under a
        /// component folder).
        /// </summary>
        private static ComponentWrapper GetComponentWrapper(TreeView selectedTreeView)
        {
            // Both casts give null for an empty or differently typed selection, so any
            // non-component selection returns null rather than throwing.
            ScmTreeItem item = selectedTreeView.SelectedItem as ScmTreeItem;
            ComponentWorkingCopy component = item == null ? null : item.Handle as ComponentWorkingCopy;
            if (component == null)
            {
                return null;
            }
            // An item with no Parent is treated like one under a component folder, and the wrapper
            // is built without a workspace.
            object parent = item.Parent == null ? null : item.Parent.Handle;
            WorkspaceWrapper workspace = null;
            if (parent is WorkspaceWorkingCopy)
            {
                WorkspaceWorkingCopy wc = (WorkspaceWorkingCopy)parent;
                // For a workspace, the repository URI comes from the owning item's connection and
                // the last argument copies DTO.Stream. For a stream, the URI comes from the
                // stream's repository and the last argument is fixed to true.
                workspace = new WorkspaceWrapper(wc.Parent.ConnectionInfo.RepositoryURI, wc.DTO.ItemId, wc.DTO.Name, wc.DTO, null, wc.DTO.Stream);
            }
            else if (parent is StreamWorkingCopy)
            {
                StreamWorkingCopy stream = (StreamWorkingCopy)parent;
                workspace = new WorkspaceWrapper(stream.Repository.ConnectionInfo.RepositoryURI, stream.DTO.ItemId, stream.DTO.Name, stream.DTO, null, true);
            }
            // With no workspace or stream parent, the wrapper carries only the component's own
            // repository URI, id and name.
            return workspace != null ? new ComponentWrapper(workspace, component.ItemId, component.Name, null)
                : new ComponentWrapper(component.Repository.ConnectionInfo.RepositoryURI, component.ItemId, component.Name, null);
        }
    }
}
