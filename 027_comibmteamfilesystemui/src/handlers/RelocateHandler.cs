/*
 * Moves selected outgoing changes into another change set from the pending changes view.
 * GetContributedMenuItem builds a submenu of the active outgoing change sets of a single selected
 * component, skipping change sets already selected, and ends with a new-change-set entry whose
 * parameter is null. Every entry fires the same Relocate command and carries its target as the
 * command parameter. CreateOperation reads that parameter, gathers the selected outgoing changes
 * (expanding whole outgoing folders), and builds a RelocateOperation from the first change's
 * workspace context. EvaluateCanExecute allows the command only for a non-empty selection inside
 * one component with no complete change sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using System.Windows;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui.labels;
using system = System.Windows;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class RelocateHandler : OperationCommandHandler, IMenuItemProvider
    {
        /// <summary>
        /// The view whose current selection is read both when the menu is built and when the
        /// command executes.
        /// </summary>
        readonly PendingChangesControl control;

        public RelocateHandler(PendingChangesControl control)
            : base(control, PendingChangesCommands.Relocate)
        {
            this.control = control;
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.RelocateChanges;
            }
        }
        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemRelocatingChanges;
            }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            ContributedMenuItem result = new ContributedMenuItem();
            result.Command = PendingChangesCommands.Relocate;
            result.MenuGroup = MenuGroup.OTHER;
            result.Relevance = 9;
            // Attaches this handler's own binding, so clicks on the submenu entries reach
            // CreateOperation and EvaluateCanExecute.
            result.CommandBindings.Add(Binding);

            List<TreeItem> selection = control.GetSelectedItems();
            // With nothing selected, the parent item is returned with no child entries.
            if (selection == null || selection.Count == 0)
            {
                return result;
            }

            List<ComponentSyncDTO> folderArray = TreeItem.FindHandleOfType<ComponentSyncDTO>(selection);
            // Entries are built only when exactly one component handle is in the selection. Zero
            // or several components leave cfa null and the item empty.
            ComponentSyncDTO cfa = folderArray.Count == 1 ? folderArray[0] : null;

            List<ChangeSetSyncDTO> csRemoveList = TreeItem.FindHandleOfType<ChangeSetSyncDTO>(selection); //make sure don't put any changesets that are already in the selection
            if (cfa != null)
            {
                if (cfa.OutgoingChangeSetsAfterBasis != null)
                {
                    foreach (ChangeSetSyncDTO cs in cfa.OutgoingChangeSetsAfterBasis)
                    {
                        // Only active change sets are offered, and change sets that are themselves
                        // part of the selection are skipped.
                        if (cs.IsActive && !csRemoveList.Contains(cs))
                        {
                            MenuItem newChangeSetMenuItem = new MenuItem();
                            newChangeSetMenuItem.Command = PendingChangesCommands.Relocate;
                            // This change set becomes ea.Parameter in CreateOperation, where it is
                            // read as lastClicked.
                            newChangeSetMenuItem.CommandParameter = cs;
                            //Build its header
                            string header1 = string.Empty;
                            if (!String.IsNullOrEmpty(cs.ChangeSetComment))
                            {
                                header1 = cs.ChangeSetComment;
                            }
                            // Header rules: with comment "Fix" and a first work item labelled
                            // "12", the header is ChangeSetDisplayName formatted with ("12",
                            // "Fix"). With only the work item, it is "12". With neither, it is the
                            // NoComment text.
                            if (cs.WorkItems != null && cs.WorkItems.Length > 0)
                            {
                                // Only the first work item is shown
                                WorkItemSyncDTO wi = cs.WorkItems[0];
                                if (!header1.Equals(string.Empty))
                                {
                                    header1 = String.Format(FilesystemUIResources.ChangeSetDisplayName, wi.Label, header1);
                                }
                                else
                                {
                                    header1 = wi.Label;
                                }
                            }
                            else if (header1.Equals(string.Empty))
                            {
                                header1 = FilesystemUIResources.NoComment;
                            }
                            newChangeSetMenuItem.Header = LabelUtil.PreserveAcceleratorCharacter(header1);
                            result.Items.Add(newChangeSetMenuItem);
                        }
                    }
                    // The separator appears only when at least one change set entry was added. It
                    // divides those entries from the new-change-set entry.
                    if (result.Items.Count > 0)
                    {
                        Separator sepRenameToOld = new Separator();
                        sepRenameToOld.HorizontalAlignment = HorizontalAlignment.Stretch;
                        result.Items.Add(sepRenameToOld);
                    }
                }
                MenuItem newChangeSet = new MenuItem();
                newChangeSet.Header = FilesystemUIResources.NewChangeSetTitle;
                newChangeSet.Command = PendingChangesCommands.Relocate;
                // A null parameter makes lastClicked null in CreateOperation, which is how the
                // new-change-set choice reaches RelocateOperation.
                newChangeSet.CommandParameter = null;
                result.Items.Add(newChangeSet);
            }
            return result;
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            List<TreeItem> selection = control.GetSelectedItems();
            if (selection == null || selection.Count == 0)
            {
                return null;
            }

            // The `as` cast gives null for the new-change-set entry and for any parameter that is
            // not a change set.
            ChangeSetSyncDTO lastClicked = ea.Parameter as ChangeSetSyncDTO;

            List<ChangeArtifact> changeList = new List<ChangeArtifact>();
            ChangeFolderArtifact cfa;
            foreach (TreeItem item in selection)
            {
                // An outgoing folder contributes every change it holds, each paired with the
                // folder's change set artifact. The continue skips the single-change branch.
                if (item.Type == TreeItemType.OUTGOING_FOLDER)
                {
                    cfa = item.ToArtifact() as ChangeFolderArtifact;
                    foreach (ChangeSyncDTO changeDTO in cfa.changes)
                    {
                        changeList.Add(new ChangeArtifact(cfa.changeSetArtifact, changeDTO));
                    }
                    continue;
                }
                else if (item.Type == TreeItemType.CHANGE_OUTGOING)
                {
                    // Single outgoing changes are added as they are. All other item types are
                    // ignored.
                    changeList.Add(item.ToArtifact() as ChangeArtifact);
                }
            }
            if (changeList.Count == 0)
            {
                // When no relocatable changes are found, null is returned instead of an operation.
                return null;
            }
            // EvaluateCanExecute limits the selection to one component, and the first change's
            // folder, repository URL and workspace id are used for the whole list.
            ChangeArtifact foldArtifact = changeList[0];
            RelocateOperation relocateOp = new RelocateOperation(foldArtifact.cfa,
                foldArtifact.changeSetArtifact.componentArtifact.workspaceArtifact.contextWorkspace.RepositoryUrl,
                foldArtifact.changeSetArtifact.componentArtifact.workspaceArtifact.contextWorkspace.WorkspaceItemId,
                changeList, lastClicked);
            return relocateOp;
        }
        protected override bool EvaluateCanExecute(object sender, system.Input.CanExecuteRoutedEventArgs args)
        {
            List<TreeItem> selectedItems = control.GetSelectedItems();
            // Should not be able to select outgoing when no result
            if (selectedItems.Count == 0)
            {
                return false;
            }
            // Ensure everything is in one component
            if (!TreeItemsUtil.AreUnderOneComponent(selectedItems))
            {
                return false;
            }
            // Any complete change set in the selection disables the command.
            if (TreeItemsUtil.AreThereCompleteChangeSets(selectedItems))
            {
                return false;
            }
            return true;
        }
    }
}
