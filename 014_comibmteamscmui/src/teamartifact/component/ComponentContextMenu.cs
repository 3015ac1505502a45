using System.Windows.Automation;
using System.Windows.Controls;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.teamartifact.stream;

namespace com.ibm.team.scm.ui.teamartifact.component
{
    /// <summary>
    /// Builds and opens the context menu of a component node under a workspace, stream or
    /// component folder: new baseline, rename, change owner, change access control and delete.
    /// </summary>
    static class ComponentContextMenu
    {
        internal static void ExportComponentContextMenu(ContextMenuEventArgs e, TreeView selectedTreeView)
        {
            ContextMenu contextMenu = new ContextMenu();
            AutomationProperties.SetAutomationId(contextMenu, "RtcNetSCM_ComponentContextMenu");
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateNewBaselineCommandBinding(selectedTreeView),
                ScmUIResources.NEW_COMPONENT_BASELINE_MENU, null, "RtcNetSCM_newBaselineMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateRenameComponentCommandBinding(selectedTreeView),
                ScmUIResources.RENAME_MENU, null, "RtcNetSCM_renameComponentMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateChangeComponentOwnerCommandBinding(selectedTreeView),
                ScmUIResources.CHANGE_OWNER_MENU, null, "RtcNetSCM_changeComponentOwnerMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateChangeComponentAccessControlCommandBinding(selectedTreeView),
                ScmUIResources.CHANGE_ACCESS_CONTROL_MENU, null, "RtcNetSCM_changeComponentAccessMenu"));
            contextMenu.Items.Add(StreamContextMenu.CreateItem(selectedTreeView, SCMUILibraryCommandHandlers.CreateDeleteComponentCommandBinding(selectedTreeView),
                ScmUIResources.DELETE_MENU, "delete_obj.gif", "RtcNetSCM_deleteComponentMenu"));
            StreamContextMenu.Open(e, selectedTreeView, contextMenu);
        }
    }
}
