/*
 * Builds the context-menu items for the pending-changes tree from the set of item types in the
 * current selection. GetMenuItems picks a path by how many distinct types there are. A single type
 * goes through a switch that maps each tree item type to the handlers whose menu items apply,
 * while any other count is handed to the non-homogeneous builder. Every handler is built around
 * the same PendingChangesControl held by the manager, and each call creates fresh handlers and
 * items. An "expand children" item is appended to the result whatever the selection was.
 */
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using System.Windows.Controls;
using System.Windows.Automation;


namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Manage the menu items depending on the current selection(s).
    /// </summary>
    public class MenuItemManager
    {
        /// <summary>
        /// The PendingChanges we are working for
        /// </summary>
        private PendingChangesControl control;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pcControl">-- the PendingChanges control</param>
        public MenuItemManager(PendingChangesControl pcControl)
        {
            // This control is passed to every handler the manager creates, so each menu item acts
            // on the same pending-changes view.
            this.control = pcControl;
        }

        /// <summary>
        /// Build of list of menu items given the selection types
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        public List<ContributedMenuItem> GetMenuItems(HashSet<TreeItemType> types)
        {
            List<ContributedMenuItem> retVal = new List<ContributedMenuItem>();
            // A count of exactly one means every selected node has the same type. For example,
            // selecting two local changes gives {LOCALCHANGE}, which has a count of 1. An empty
            // set and a set of two or more types both take the non-homogeneous path.
            if (types.Count == 1)
            {
                // Because the count is 1, First() returns the only type in the set.
                this.AddMenuItemsForHomogeneous(types.First(), retVal);
            }
            else
            {
                this.AddMenuItemsForNonhomogeneous(types, retVal);
            }
            // The expand item is added after the type-specific items on every call, even when the
            // switch added none, so the returned list always holds at least this entry.
            ContributedMenuItem expandItem = new ContributedMenuItem();
            // The handler supplies both the routed command and its binding, and both are copied
            // onto the item so the command can execute from the menu.
            ExpandChildrenHandler expandHandler = new ExpandChildrenHandler(control);
            expandItem.Command = expandHandler.Command;
            expandItem.CommandBindings.Add(expandHandler.Binding);
            expandItem.MenuGroup = MenuGroup.VIEW_GROUP;
            expandItem.Relevance = 0;
            retVal.Add(expandItem);

            return retVal;
        }

        /// <summary>
        /// create the menu items for selections where the element types are all the same
        /// </summary>
        /// <param name="type"></param>
        /// <param name="collection"></param>
        private void AddMenuItemsForHomogeneous(TreeItemType type, List<ContributedMenuItem> collection)
        {
            // A type with no case below adds nothing here, which leaves only the expand item that
            // GetMenuItems appends afterwards.
            switch (type)
            {
                case TreeItemType.PENDING_PATCHES:
                    {
                        collection.Add(new RemovePendingPatchesHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                case TreeItemType.PATCH:
                    {
                        collection.Add(new MergePatchHandler(this.control).GetContributedMenuItem());   
                        break;
                    }


                // Workspaces and components share the deliver, accept and flow-target items, and
                // the inner switch then adds the one item that differs between them.
                case TreeItemType.WORKSPACE:
                case TreeItemType.COMPONENT:
                    {
                        collection.Add(new DeliverHandler(this.control).GetContributedMenuItem());
                        collection.Add(new AcceptHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ChangeFlowTargetHandler(this.control).GetContributedMenuItem());
                        switch (type)
                        {
                            case TreeItemType.WORKSPACE:
                                {
                                    collection.Add(new ReplaceWorkspaceHandler(this.control).GetContributedMenuItem());
                                    break;
                                }
                            // Components get a "New" submenu rather than a single command. The
                            // parent item carries only a header, group and relevance, and its
                            // children are the new change set and new baseline items.
                            case TreeItemType.COMPONENT:
                                {
                                    // Component "New" menu
                                    ContributedMenuItem item = new ContributedMenuItem();
                                    item.Header = FilesystemUIResources.NewMenuItem;
                                    item.MenuGroup = MenuGroup.ADD_GROUP;
                                    item.Relevance = 9;
                                    item.Items.Add(new NewChangeSetHandler(this.control).GetContributedMenuItem());
                                    item.Items.Add(new NewBaselineHandler(this.control).GetContributedMenuItem());
                                    collection.Add(item);
                                    break;
                                }
                        }

                        break;
                    }

                // Unresolved nodes offer both the local-change actions (undo, check in) and the
                // conflict-resolution actions. Only plain UNRESOLVED nodes also get Check In All;
                // unresolved folders do not.
                case TreeItemType.UNRESOLVED_FOLDER:
                case TreeItemType.UNRESOLVED:
                    {
                        collection.Add(new UndoLocalChangesHandler(this.control).GetContributedMenuItem());
                        collection.Add(new CheckInHandler(this.control).GetContributedMenuItem());
                        collection.Add(new AutoResolveHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveWithProposedHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveWithMineHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveAsMergedHandler(this.control).GetContributedMenuItem());
                        switch (type)
                        {
                            case TreeItemType.UNRESOLVED:
                                {
                                    collection.Add(new CheckInAllHandler(this.control).GetContributedMenuItem());
                                    break;
                                }
                        }
                        break;
                    }

                case TreeItemType.LOCALCHANGE:
                    {
                        collection.Add(new OpenInCompareEditorHandler(this.control).GetContributedMenuItem());
                        collection.Add(new UndoLocalChangesHandler(this.control).GetContributedMenuItem());
                        collection.Add(new CheckInHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                // Like a local change, a conflict starts with the compare editor, but it is
                // followed by the four resolve actions instead of undo and check in.
                case TreeItemType.CONFLICT:
                    {
                        collection.Add(new OpenInCompareEditorHandler(this.control).GetContributedMenuItem());
                        collection.Add(new AutoResolveHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveWithProposedHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveWithMineHandler(this.control).GetContributedMenuItem());
                        collection.Add(new ResolveAsMergedHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                // Every outgoing kind can be delivered, but only an outgoing change set also gets
                // suspend, complete and set-current.
                case TreeItemType.OUTGOING_CHANGESET:
                case TreeItemType.OUTGOING_BASELINE:
                case TreeItemType.OUTGOING:
                case TreeItemType.OUTGOING_GROUP_DIS:
                    {
                        collection.Add(new DeliverHandler(this.control).GetContributedMenuItem());

                        switch (type)
                        {
                            case TreeItemType.OUTGOING_CHANGESET:
                                {
                                    collection.Add(new SuspendChangeSetHandler(this.control).GetContributedMenuItem());
                                    collection.Add(new CompleteChangeSetHandler(this.control).GetContributedMenuItem());
                                    collection.Add(new SetCurrentChangeSetHandler(this.control).GetContributedMenuItem());
                                    break;
                                }

                        }

                        break;
                    }

                // Incoming change sets, baselines and the incoming node get only Accept.
                case TreeItemType.INCOMING_CHANGESET:
                case TreeItemType.INCOMING_BASELINE:
                case TreeItemType.INCOMING:
                    {
                        collection.Add(new AcceptHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                // Suspended nodes can be resumed, discarded or completed.
                case TreeItemType.SUSPENDED_CHANGESET:
                case TreeItemType.SUSPENDED:
                    {
                        collection.Add(new ResumeChangeSetHandler(this.control).GetContributedMenuItem());
                        collection.Add(new DiscardSuspendedChangeSetHandler(this.control).GetContributedMenuItem());
                        collection.Add(new CompleteChangeSetHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                // Outgoing changes and outgoing folders can both be undone or relocated. The
                // compare editor is added only for a single change, not for a folder.
                case TreeItemType.CHANGE_OUTGOING:
                case TreeItemType.OUTGOING_FOLDER:
                    {
                        collection.Add(new UndoCheckedInChangesHandler(this.control).GetContributedMenuItem());
                        collection.Add(new RelocateHandler(this.control).GetContributedMenuItem());

                        switch (type)
                        {
                            case TreeItemType.CHANGE_OUTGOING:
                                {
                                    collection.Add(new OpenInCompareEditorHandler(this.control).GetContributedMenuItem());
                                    break;
                                }
                        }

                        break;
                    }
                // Changes that are incoming, suspended or inside a patch offer only the compare
                // editor.
                case TreeItemType.CHANGE_INCOMING:
                case TreeItemType.CHANGE_SUSPENDED:
                case TreeItemType.CHANGE_PATCH:
                    {
                        collection.Add(new OpenInCompareEditorHandler(this.control).GetContributedMenuItem());
                        break;
                    }

                // Change request nodes get remove and open items.
                case TreeItemType.CHANGE_REQUEST:
                    {
                        collection.Add(new RemoveChangeRequest(this.control).GetContributedMenuItem());
                        collection.Add(new OpenChangeRequest(this.control).GetContributedMenuItem());

                        break;
                    }
            }

        }


        /// <summary>
        /// create the menu items for selections where the element types are different
        /// </summary>
        /// <param name="types"></param>
        /// <param name="collection"></param>
        private void AddMenuItemsForNonhomogeneous(HashSet<TreeItemType> types, List<ContributedMenuItem> collection)
        {

        }
    }
}
