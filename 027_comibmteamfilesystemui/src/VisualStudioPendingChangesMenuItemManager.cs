/*
 * Builds the context-menu entries for the pending-changes tree from the set of item types in the
 * current selection. GetMenuItems chooses between a per-type list, used when every selected item
 * shares one type, and a minimal list for mixed types that holds at most the expand-children
 * entry. Each entry comes from a handler built around the control given to the constructor, so
 * every command acts on that same control. The port editor entry for outgoing components and
 * outgoing change sets is added only when ShowGapEditorMenu's checks pass. A selection that yields
 * no entries is reported as null rather than an empty list.
 */
using System.Collections.Generic;
using System.Linq;

using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui
{
    public class VisualStudioPendingChangesMenuItemManager
    {
        /// <summary>
        /// Set once in the constructor and handed to every handler created here and to
        /// ShowGapEditorMenu. Stored as the abstract base type although the constructor only
        /// accepts PendingChangesControl.
        /// </summary>
        private AbstractPendingChangesControl control;

        public VisualStudioPendingChangesMenuItemManager(PendingChangesControl pcControl)
        {
            control = pcControl;
        }


        /// <summary>
        /// types holds the distinct item types of the selection, so Count 1 means a homogeneous
        /// selection. types must not be null, because Count is read before any null check. An empty
        /// set takes the mixed path: its loop runs zero times, so the result is a list with only
        /// the expand entry.
        /// </summary>
        public List<ContributedMenuItem> GetMenuItems(HashSet<PCTreeItemType> types, List<PCTreeItem> selectedTreeItems)
        {
            List<ContributedMenuItem> items = new List<ContributedMenuItem>();
            if (types.Count == 1)
            {
                AddMenuItemsForHomogeneous(types.First(), items, selectedTreeItems);
            }
            else
            {
                AddMenuItemsForNonhomogeneous(types, items);
            }
            if (items.Count == 0)
            {
                // Callers must treat null as "show no menu". For example, a REPOSITORY or CONTEXT
                // selection adds nothing and returns null.
                items = null;
            }

            return items;
        }

        /**
         * Provides the expand children menu item for any item that can have children
         */        
        private ContributedMenuItem GetExpandChildrenMenu()
        {
            // A new item and handler are built on each call, so each list gets its own instance.
            // The item runs the handler's command, carries its binding, and is placed in the
            // EXPANDER group with relevance 0.
            ContributedMenuItem expandChildren = new ContributedMenuItem();
            ExpandChildrenHandler expandChildHandler = new ExpandChildrenHandler(control);
            expandChildren.Command = expandChildHandler.Command;
            expandChildren.CommandBindings.Add(expandChildHandler.Binding);
            expandChildren.MenuGroup = MenuGroup.EXPANDER;
            expandChildren.Relevance = 0;

            return expandChildren;
        }


        /// <summary>
        /// Appends entries in the order of the Add calls below, so that order is the order handed
        /// back to the caller. selectedTreeItems is read only by the port-editor check and by the
        /// port creator cases.
        /// </summary>
        private void AddMenuItemsForHomogeneous(PCTreeItemType type, List<ContributedMenuItem> collection, List<PCTreeItem> selectedTreeItems)
        {
            switch (type)
            {
                case PCTreeItemType.WORKSPACE:
                    
                    collection.Add(new RemovePendingPatchesHandler(control).GetContributedMenuItem());
                    
                    collection.Add(GetExpandChildrenMenu());

                    break;

                case PCTreeItemType.SANDBOX:

                    collection.Add(new MergePatchHandler(control).GetContributedMenuItem());

                    collection.Add(GetExpandChildrenMenu());

                    break;

                // Both component directions share Deliver, Accept and Change Flow Target. The port
                // editor entry can only appear for COMPONENT_OUTGOING, because ShowGapEditorMenu
                // returns false for COMPONENT_INCOMING.
                case PCTreeItemType.COMPONENT_INCOMING:
                case PCTreeItemType.COMPONENT_OUTGOING:
                    collection.Add(new DeliverHandler(control).GetContributedMenuItem());
                    collection.Add(new AcceptHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                    collection.Add(new ChangeFlowTargetHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());

                    //Gap Calculator Editor
                    ContributedMenuItem openGapMenuItem;
            	    if(ShowGapEditorMenu(control, type, selectedTreeItems, out openGapMenuItem))
            	    {
            		    collection.Add(openGapMenuItem);
					}

                    // The nested switch adds direction-specific entries after the shared ones and
                    // before the expand entry, which stays last.
                    switch (type)
                    {
                        case PCTreeItemType.COMPONENT_INCOMING:
                            collection.Add(new ReplaceWorkspaceHandler(control).GetContributedMenuItem());
                            break;
                        case PCTreeItemType.COMPONENT_OUTGOING:
                            // Builds a "New" parent entry in the CONTENT group with relevance 9.
                            // It holds the change-set and baseline creation items as children
                            // instead of listing them at top level.
                            ContributedMenuItem newItem = new ContributedMenuItem();
                            newItem.Header = FilesystemUIResources.NewMenuItem;
                            newItem.MenuGroup = MenuGroup.CONTENT;
                            newItem.Relevance = 9;
                            newItem.Items.Add(new NewChangeSetHandler(control).GetContributedMenuItem());
                            newItem.Items.Add(new NewBaselineHandler(control).GetContributedMenuItem());

                            collection.Add(newItem);
                            break;
                    }

                    collection.Add(GetExpandChildrenMenu());

                    break;

                // Deliver is offered for all four types. Only CHANGE_SET_OUTGOING also gets
                // suspend, complete, set-current and the possible port editor entry.
                case PCTreeItemType.CHANGE_SET_INCOMING:
                case PCTreeItemType.CHANGE_SET_OUTGOING:
                case PCTreeItemType.INCOMING_FILE:
                case PCTreeItemType.INCOMING_ADDED_FILE:
                    collection.Add(new DeliverHandler(control).GetContributedMenuItem());

                    switch (type)
                    {
                        case PCTreeItemType.CHANGE_SET_OUTGOING:
                            collection.Add(new SuspendChangeSetHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                            collection.Add(new CompleteChangeSetHandler(control).GetContributedMenuItem());
                            collection.Add(new SetCurrentChangeSetHandler(control).GetContributedMenuItem());
                            //Gap Calculator Editor
                            ContributedMenuItem opengGapMenuItem;
                            // Passes only for a single active change set that its component's
                            // current patch targets; otherwise nothing is added.
                            if(ShowGapEditorMenu(control, type, selectedTreeItems, out opengGapMenuItem))
            		        {
            			        collection.Add(opengGapMenuItem);
            		        }
						    break;
                    }
                    collection.Add(GetExpandChildrenMenu());
                    break;

                case PCTreeItemType.PART_CONFLICT:
                case PCTreeItemType.PART_INCOMING:
                case PCTreeItemType.PART_OUTGOING:
                    // Conflict, incoming and outgoing parts all offer only Accept plus expand.
                    collection.Add(new AcceptHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());

                    collection.Add(GetExpandChildrenMenu());

                    break;

                case PCTreeItemType.SUSPENDED_CHANGE_SET:
                case PCTreeItemType.SUSPENDED_CHANGE_SET_CONFLICT:
                    // Both suspended forms get resume, discard and complete, with expand last.
                    collection.Add(new ResumeChangeSetHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                    collection.Add(new DiscardSuspendedChangeSetHandler(control).GetContributedMenuItem());
                    collection.Add(new CompleteChangeSetHandler(control).GetContributedMenuItem());
                    collection.Add(GetExpandChildrenMenu());

                    break;

                case PCTreeItemType.WORKING_FILE:
                case PCTreeItemType.WORKING_FOLDER:
                    {
                        // Undo, check-in and the four resolve actions are offered for working
                        // files and folders alike. CheckInAll is added only for folders, after the
                        // resolve entries.
                        collection.Add(new UndoLocalChangesHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                        collection.Add(new CheckInHandler(control).GetContributedMenuItem());
                        collection.Add(new AutoResolveHandler(control).GetContributedMenuItem());
                        collection.Add(new ResolveWithProposedHandler(control).GetContributedMenuItem());
                        collection.Add(new ResolveWithMineHandler(control).GetContributedMenuItem());
                        collection.Add(new ResolveAsMergedHandler(control).GetContributedMenuItem());
                        switch (type)
                        {
                            case PCTreeItemType.WORKING_FOLDER:
                                collection.Add(new CheckInAllHandler(control).GetContributedMenuItem());
                                break;
                        }
                        collection.Add(GetExpandChildrenMenu());

                        break;
                    }

                case PCTreeItemType.CONFLICT:
                    // CONFLICT gets no expand entry. The mixed-type path likewise drops expand
                    // whenever CONFLICT is in the selection.
                    collection.Add(new OpenInCompareEditorHandler(control).GetContributedMenuItem());
                    collection.Add(new UndoLocalChangesHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                    collection.Add(new CheckInHandler(control).GetContributedMenuItem());
                    break;


                case PCTreeItemType.BINARY_CONFLICT:
                    // BINARY_CONFLICT offers compare plus the resolve actions, but neither undo,
                    // check-in nor expand.
                    collection.Add(new OpenInCompareEditorHandler(control).GetContributedMenuItem());
                    collection.Add(new AutoResolveHandler(control).GetContributedMenuItem());
                    collection.Add(new ResolveWithProposedHandler(control).GetContributedMenuItem());
                    collection.Add(new ResolveWithMineHandler(control).GetContributedMenuItem());
                    collection.Add(new ResolveAsMergedHandler(control).GetContributedMenuItem());
                    break;

                case PCTreeItemType.INCOMING_FOLDER:
                case PCTreeItemType.INCOMING_ADDED_FOLDER:
                case PCTreeItemType.OUTGOING_FOLDER:
                    collection.Add(GetExpandChildrenMenu());

                    break;

                case PCTreeItemType.OUTGOING_FILE:
                case PCTreeItemType.OUTGOING_ADDED_FILE:
                    {
                        // Added files also get a compare entry, placed after Relocate and before
                        // expand.
                        collection.Add(new UndoCheckedInChangesHandler(control, FilesystemOperationInVSContextManager.DefaultInstance).GetContributedMenuItem());
                        collection.Add(new RelocateHandler(control).GetContributedMenuItem());
                        switch (type)
                        {
                            case PCTreeItemType.OUTGOING_ADDED_FILE:
                                collection.Add(new OpenInCompareEditorHandler(control).GetContributedMenuItem());
                                break;
                        }
                        collection.Add(GetExpandChildrenMenu());

                        break;
                    }

                case PCTreeItemType.MOVED_FILE:
                case PCTreeItemType.MOVED_FOLDER:
                case PCTreeItemType.FILE_CONFLICT:
                    collection.Add(new OpenInCompareEditorHandler(control).GetContributedMenuItem());
                    collection.Add(GetExpandChildrenMenu());

                    break;

                case PCTreeItemType.CHANGE_REQUEST:
                    // Change requests get only remove and open; no expand entry, matching the
                    // mixed-type rule for CHANGE_REQUEST.
                    collection.Add(new RemoveChangeRequest(control).GetContributedMenuItem());
                    collection.Add(new OpenChangeRequest(control).GetContributedMenuItem());
                    break;

                // One port menu for all creators.
                case PCTreeItemType.COMPONENT_INCOMING_CFG_CREATOR:
                case PCTreeItemType.COMPONENT_INCOMING_PATCH_CREATOR:
                case PCTreeItemType.COMPONENT_OUTGOING_CFG_CREATOR:
                case PCTreeItemType.COMPONENT_OUTGOING_PATCH_CREATOR:
                case PCTreeItemType.FOLDER_CONFLICT_CREATOR:
                case PCTreeItemType.WORKING_RESOURCE_CREATOR:
                case PCTreeItemType.PART_INCOMING_CREATOR:
                case PCTreeItemType.PART_OUTGOING_CREATOR:
                case PCTreeItemType.PART_CONFLICT_CREATOR:
                case PCTreeItemType.COMPONENT_INCOMING_STREAM_CONFIGURATION_CREATOR:
                case PCTreeItemType.COMPONENT_OUTGOING_STREAM_CONFIGURATION_CREATOR:
                    // PortsUtil may return null, so its list is added only when present. The
                    // expand entry is added either way.
                    List<ContributedMenuItem> portMenus = PortsUtil.GetContributedMenuItems(type, selectedTreeItems, control);
                    if (portMenus != null)
                    {
                        collection.AddRange(portMenus);
                    }
                    collection.Add(GetExpandChildrenMenu());
                    break; ;

                // No menu item.
                case PCTreeItemType.BINARY_CONFLICT_CREATOR:
                // These types add nothing, so a selection of only one of them makes GetMenuItems
                // return null.
                case PCTreeItemType.REPOSITORY:
                case PCTreeItemType.CONTEXT:
                    break;
                // Any type not listed above also adds nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// For mixed selections the only entry considered is expand. For example, {WORKING_FILE,
        /// OUTGOING_FILE} yields one expand entry, while {WORKING_FILE, CONFLICT} yields none and
        /// GetMenuItems returns null.
        /// </summary>
        private void AddMenuItemsForNonhomogeneous(HashSet<PCTreeItemType> types, List<ContributedMenuItem> collection)
        {
            if (types != null)
            {
                bool fAddExpandMenu = true;

                // No expand menu if the selection holds conflicts or change requests.
                foreach (PCTreeItemType selectedItemType in types)
                {
                    switch (selectedItemType)
                    {
                        case PCTreeItemType.CONFLICT:
                        case PCTreeItemType.BINARY_CONFLICT:
                        case PCTreeItemType.BINARY_CONFLICT_CREATOR:
                        case PCTreeItemType.CHANGE_REQUEST:
                            fAddExpandMenu = false;
                            break;
                    }

                    // The inner break only leaves the switch, so this check ends the loop at the
                    // first blocking type.
                    if (!fAddExpandMenu)
                    {
                        break;
                    }
                }

                if (fAddExpandMenu)
                {
                    collection.Add(GetExpandChildrenMenu());
                }
            }
        }

        /// <summary>
        /// Returns true with menuItem set only on two paths: a single outgoing component that has
        /// ports, or a single active outgoing change set that is the target of its component's
        /// current patch. Every other case, including selections of more than one item, returns
        /// false with menuItem null.
        /// </summary>
        private bool ShowGapEditorMenu(AbstractPendingChangesControl control, PCTreeItemType type, List<PCTreeItem> selectedTreeItems, out ContributedMenuItem menuItem)
        {
            menuItem = null;
            if (type == PCTreeItemType.COMPONENT_OUTGOING && selectedTreeItems.Count == 1)
            {
                // only one component can be selected
                PCTreeItem compTreeItem = selectedTreeItems[0];
                // A null artifact from the as cast skips the entry instead of throwing.
                ComponentArtifact compArtifact = compTreeItem.ToArtifact() as ComponentArtifact;
                if (compArtifact != null)
                {
                    string repoUrl = compArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl;
                    string workspaceItemId = compArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId;
                    string compItemId = compArtifact.component.ComponentItemId;

                    // the menu item is shown only if the component has ports
                    if (PortsUtil.HasPorts(repoUrl, workspaceItemId, compItemId))
                    {
                        // The editor input combines repository, workspace and component identity
                        // with the selected tree item's CFA.
                        PortEditorInput input = new PortEditorInput(repoUrl, workspaceItemId, compArtifact.workspaceArtifact.contextWorkspace.WorkspaceName, compItemId, compArtifact.component.ComponentName, compTreeItem.CFA);
                        OpenPortEditorHandler editorHandler = new OpenPortEditorHandler(control, FilesystemClientUIEnvironment.CurrentPendingChangesCommandsProvider.OpenPortEditor, input);
                        menuItem = editorHandler.GetContributedMenuItem();
                        return true;
                    }
                }
            }
            else if (type == PCTreeItemType.CHANGE_SET_OUTGOING && selectedTreeItems.Count == 1)
            {
                PCTreeItem changeSetTreeItem = selectedTreeItems[0];
                ChangeSetArtifact changeSetArtifact = changeSetTreeItem.ToArtifact() as ChangeSetArtifact;
                if (changeSetArtifact != null)
                {
                    ChangeSetSyncDTO changeSet = changeSetArtifact.changeSet;
                    // Inactive change sets never get the port editor entry.
                    if (!changeSet.IsActive)
                    {
                        return false;
                    }

                    ComponentArtifact componentArtifact = changeSetArtifact.componentArtifact;
                    ComponentSyncDTO component = componentArtifact.component;
                    if (component.CurrentPatch != null)
                    {
                        string targetChangeSetId = component.CurrentPatch.TargetChangeSetId;
                        // Compares the change set's item id with the patch's target id. For
                        // example, a change set whose id differs from TargetChangeSetId falls
                        // through and returns false.
                        if (changeSet.ChangeSetItemId.Equals(targetChangeSetId))
                        {
                            string repoUrl = componentArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl;
                            string workspaceItemId = componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId;
                            string compItemId = componentArtifact.component.ComponentItemId;

                            PortEditorInput input = new PortEditorInput(repoUrl, workspaceItemId, componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceName, compItemId, componentArtifact.component.ComponentName, changeSetTreeItem.CFA);
                            OpenPortEditorHandler editorHandler = new OpenPortEditorHandler(control, FilesystemClientUIEnvironment.CurrentPendingChangesCommandsProvider.OpenPortEditor, input);
                            menuItem = editorHandler.GetContributedMenuItem();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
