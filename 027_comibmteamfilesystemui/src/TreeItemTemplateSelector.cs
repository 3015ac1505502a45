/*
 * Picks the WPF data template for each tree node by its TreeItemType, looking the template up by
 * resource key from the container element. The keys must resolve in a resource dictionary
 * reachable from that element. Most types map to one fixed key. Workspace and component nodes
 * instead choose between a plain template and a "with flow target" template by comparing workspace
 * item ids. A missing key, or a resource that is not a HierarchicalDataTemplate, makes
 * TryFindResource or the as cast yield null, and that null is what gets returned.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.rest.client.sync;

namespace com.ibm.team.filesystem.ui
{
    public class TreeItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object node, DependencyObject container)
        {
            // Only a FrameworkElement can search resources, so any other container skips every
            // branch and gets null at the end.
            FrameworkElement element = container as FrameworkElement;

            // Only TreeItem nodes are matched; any other data object also gets null.
            if (element != null && node is TreeItem)
            {
                TreeItem item = node as TreeItem;
                if (item.Type == TreeItemType.PENDING_PATCHES)
                {
                    // Each key is a string literal that must match an x:Key in XAML exactly; if
                    // either side is renamed, the lookup returns null and no error is raised.
                    return element.TryFindResource("PendingPatchesDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.PATCH)
                {
                    return element.TryFindResource("PatchDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.PATCH_FOLDER)
                {
                    return element.TryFindResource("PatchFolderDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CHANGE_PATCH)
                {
                    return element.TryFindResource("PatchChangeDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.WORKSPACE)
                {
                    // When the workspace's own item id equals its target workspace item id, the
                    // plain template is used; otherwise the flow-target variant is used. For
                    // example, WorkspaceItemId "A" with TargetWorkspaceItemId "B" selects
                    // WorkspaceWithFlowTargetDataTemplate.
                    var t = item.Handle as WorkspaceSyncDTO;
                    if (t.WorkspaceItemId.Equals(t.TargetWorkspaceItemId))
                        return element.TryFindResource("WorkspaceDataTemplate") as HierarchicalDataTemplate;
                    else 
                        return element.TryFindResource("WorkspaceWithFlowTargetDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.COMPONENT)
                {
                    // The component's target workspace id is compared with the target id of the
                    // WorkspaceSyncDTO that FindHandleOfType returns for this item. A match gives
                    // ComponentDataTemplate; a component whose target differs from its workspace's
                    // target gets the flow-target variant.
                    var ws = item.FindHandleOfType<WorkspaceSyncDTO>();
                    var c =  item.Handle as ComponentSyncDTO;
                    if (c.TargetWorkspaceItemId.Equals(ws.TargetWorkspaceItemId))
                        return element.TryFindResource("ComponentDataTemplate") as HierarchicalDataTemplate;
                    else
                        return element.TryFindResource("ComponentWithFlowTargetDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.UNRESOLVED)
                {
                    return element.TryFindResource("UnresolvedDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.OUTGOING || item.Type == TreeItemType.OUTGOING_GROUP_DIS)
                {
                    // OUTGOING and OUTGOING_GROUP_DIS share one template, so both kinds of node
                    // render the same way.
                    return element.TryFindResource("OutgoingDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.INCOMING)
                {
                    return element.TryFindResource("IncomingDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.SUSPENDED)
                {
                    return element.TryFindResource("SuspendedDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.OUTGOING_BASELINE)
                {
                    return element.TryFindResource("OutgoingBaselineDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.INCOMING_BASELINE)
                {
                    return element.TryFindResource("IncomingBaselineDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    return element.TryFindResource("OutgoingChangesetDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.INCOMING_CHANGESET)
                {
                    return element.TryFindResource("IncomingChangesetDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.SUSPENDED_CHANGESET)
                {
                    return element.TryFindResource("SuspendedChangesetDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.UNRESOLVED_FOLDER)
                {
                    // Folder types each have their own key, separate from the template of the
                    // matching change-set or group type.
                    return element.TryFindResource("UnresolvedFolderDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.OUTGOING_FOLDER)
                {
                    return element.TryFindResource("OutgoingFolderDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.INCOMING_FOLDER)
                {
                    return element.TryFindResource("IncomingFolderDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.SUSPENDED_FOLDER)
                {
                    return element.TryFindResource("SuspendedFolderDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.LOCALCHANGE)
                {
                    return element.TryFindResource("LocalChangeDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CONFLICT)
                {
                    return element.TryFindResource("ConflictDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CHANGE_OUTGOING)
                {
                    // Single changes use keys distinct from their change-set and folder
                    // counterparts, e.g. OutgoingChangeDataTemplate versus
                    // OutgoingChangesetDataTemplate.
                    return element.TryFindResource("OutgoingChangeDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CHANGE_INCOMING)
                {
                    return element.TryFindResource("IncomingChangeDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CHANGE_SUSPENDED)
                {
                    return element.TryFindResource("SuspendedChangeDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.WORKITEM)
                {
                    return element.TryFindResource("WorkItemDataTemplate") as HierarchicalDataTemplate;
                }
                else if (item.Type == TreeItemType.CHANGE_REQUEST)
                {
                    return element.TryFindResource("ChangeRequestDataTemplate") as HierarchicalDataTemplate;
                }
                else
                {
                    // Any TreeItemType not matched by the branches above falls back to
                    // CommonDataTemplate.
                    return element.TryFindResource("CommonDataTemplate") as HierarchicalDataTemplate;
                }
            }
            // Reached only when the container is not a FrameworkElement or the node is not a
            // TreeItem.
            return null;
        }
    }
}
