/*
 * Builds the pending changes view's work item menu entries from the current selection. The element
 * type of the selection picks one branch. Each branch wraps either the selected wrappers or the
 * change set and work item data taken from them into command handlers. Add turns every handler
 * into a menu item in the second action group, bound to that handler's command. A selection whose
 * elements are not all of one handled type adds nothing. One static UpdateWorkItemChangeSet is
 * shared by all instances and is created by the first construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.workitem.commands;
using com.ibm.team.scm.workitem.handlers;
using com.ibm.team.scm.workitem.operations;
using com.ibm.team.scm.workitem.util;

namespace com.ibm.team.scm.workitem.menucontributions
{
    /// <summary>
    /// The work item actions of the pending changes view's context menu: on outgoing change sets
    /// associate a work item, deliver and resolve, submit for review; on the work items of change
    /// sets open, quick edit, remove and resolve; on unresolved changes check in and associate.
    /// The registry makes it when the program loads this part, and it then starts
    /// UpdateWorkItemChangeSet, which refreshes the view when a linked work item changes.
    /// </summary>
    internal class ScmWorkItemMenuContribution : MenuContributionExtension
    {
        /// <summary>
        /// Shared by every instance and never reset here, so later contributions reuse the
        /// refresher the first one made.
        /// </summary>
        private static UpdateWorkItemChangeSet updateWorkItemChangeSet;

        public ScmWorkItemMenuContribution() : base(typeof(Wrapper))
        {
            // Only the first construction creates the refresher; later ones keep the existing
            // instance.
            if (updateWorkItemChangeSet == null)
            {
                updateWorkItemChangeSet = new UpdateWorkItemChangeSet();
            }
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            PendingChangesControl control = selection.ParentView as PendingChangesControl;
            // Menus opened in any other view get no work item entries, because every handler below
            // is built on the pending changes control.
            if (control == null)
            {
                return;
            }
            if (selection.AreAllOfType(typeof(ChangeSetWrapper)))
            {
                List<ChangeSetWrapper> changeSets = selection.SelectedElements.Cast<ChangeSetWrapper>().ToList();
                // Every selected change set must be outgoing; a single change set with another
                // context hint drops all three actions for the whole selection.
                if (changeSets.All(c => c.ContextHint == WrapperContext.OutgoingChangeSet))
                {
                    // Associate gets plain change set data built by ToChangeSetData, while
                    // deliver-and-resolve and review take the wrappers themselves.
                    Add(result, new WorkItemChangeSetOperationHandler(control, changeSets.Select(ToChangeSetData).ToList(),
                        ScmWorkItemCommands.AssociateWorkItem, WrapperViewContext.AdvancedCheckout));
                    Add(result, new DeliverAndResolveWorkItemHandler(control, changeSets));
                    Add(result, new SubmitChangeSetForReviewHandler(control, changeSets));
                }
            }
            else if (selection.AreAllOfType(typeof(PcWorkItemWrapper)))
            {
                List<PcWorkItemWrapper> workItems = selection.SelectedElements.Cast<PcWorkItemWrapper>().ToList();
                // Open is given the work item data of the selection, while quick edit and remove
                // are given change set data taken from the same wrappers.
                Add(result, new WorkItemChangeSetOperationHandler(control, ScmWorkItemUtil.GetWorkItemDataList(workItems),
                    ScmWorkItemCommands.OpenWorkItems, WrapperViewContext.AdvancedCheckout));
                Add(result, new WorkItemChangeSetOperationHandler(control, ScmWorkItemUtil.GetChangeSetDataList(workItems),
                    ScmWorkItemCommands.QuickEditWorkItem, WrapperViewContext.AdvancedCheckout));
                Add(result, new WorkItemChangeSetOperationHandler(control, ScmWorkItemUtil.GetChangeSetDataList(workItems),
                    ScmWorkItemCommands.RemoveWorkItem, WrapperViewContext.AdvancedCheckout));
                Add(result, new ResolveWorkItemHandler(control, workItems));
            }
            else if (selection.AreAllOfType(typeof(PcUnresolvedFolderNodeWrapper)))
            {
                // The node type tells the shared check-in handler which kind of wrapper its list
                // holds.
                Add(result, new CheckInAndAssociateWorkItemHandler(control, CheckInAndAssociateWorkItemHandler.NodeType.UNRESOLVED_FOLDER,
                    selection.SelectedElements.Cast<PcUnresolvedFolderNodeWrapper>().ToList()));
            }
            else if (selection.AreAllOfType(typeof(PcUnresolvedNodeWrapper)))
            {
                Add(result, new CheckInAndAssociateWorkItemHandler(control, CheckInAndAssociateWorkItemHandler.NodeType.UNRESOLVED,
                    selection.SelectedElements.Cast<PcUnresolvedNodeWrapper>().ToList()));
            }
            else if (selection.AreAllOfType(typeof(FileItemWrapper)))
            {
                List<FileItemWrapper> files = selection.SelectedElements.Cast<FileItemWrapper>().ToList();
                // Only files whose describing DTO is a local change get the entry; one file of
                // another kind removes it for the whole selection.
                if (files.All(f => f.DescribingDTO is LocalChangeSyncDTO))
                {
                    Add(result, new CheckInAndAssociateWorkItemHandler(control, CheckInAndAssociateWorkItemHandler.NodeType.UNRESOLVED_FILE, files));
                }
            }
        }

        /// <summary>
        /// An outgoing change set of the view with the work items linked to it and the flow target
        /// of its component.
        /// </summary>
        private static ChangeSetData ToChangeSetData(ChangeSetWrapper changeSet)
        {
            // Either DTO may be missing. A DTO that is not a change set gives null work items. A
            // change set without a component wrapper or component DTO gives a null target
            // workspace id.
            ChangeSetSyncDTO dto = changeSet.DescribingDTO as ChangeSetSyncDTO;
            ComponentSyncDTO component = changeSet.ComponentWrapper == null ? null : changeSet.ComponentWrapper.DescribingDTO as ComponentSyncDTO;
            return new ChangeSetData(changeSet.RepositoryURL, changeSet.WorkspaceId, component == null ? null : component.TargetWorkspaceItemId,
                changeSet.ChangeSetId, dto == null ? null : dto.WorkItems);
        }

        private static void Add(ICollection<ContributedMenuItem> result, CommandHandler handler)
        {
            // The cast expects every handler's command to be a RoutedUICommand; its Text becomes
            // the menu header.
            RoutedUICommand command = (RoutedUICommand)handler.Command;
            // Each entry carries its handler's binding, so the menu item itself can execute the
            // command it shows.
            result.Add(new ContributedMenuItem
            {
                Command = command,
                Header = command.Text,
                CommandBindings = { handler.Binding },
                MenuGroup = MenuGroup.ACTION_GROUP_2,
            });
        }
    }
}
