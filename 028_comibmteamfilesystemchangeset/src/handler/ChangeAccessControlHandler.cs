/*
 * Adds a changesets-menu command that starts an access-control operation for one selected item in
 * the change set tree. The command is enabled only when exactly one FILE or FOLDER item is
 * selected. On execution, the selected item and the repository URL captured at construction go to
 * a static routine. That routine walks up to the owning component, takes the versionable's ID and
 * type from the item's sync DTO, and packs them into ReadAccessHandlerArguments. The arguments go
 * to an OperationRunner bound to a progress dialog, with AccessPermissionHandler's run and
 * completion callbacks. If any lookup fails, the routine returns without starting an operation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.changeset.commands;
using com.ibm.team.filesystem.changeset.ui;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.handlers;
using com.ibm.team.filesystem.changeset.data;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.changeset.resources;

namespace com.ibm.team.filesystem.changeset.handler
{
    public class ChangeAccessControlHandler : CommandHandler, IMenuItemProvider
    {
        private readonly ChangeSetBaseControl control;

        private readonly string repositoryURL;

        public ChangeAccessControlHandler(ChangeSetBaseControl parentControl)
            : base(parentControl, ChangeSetExplorerCommands.ChangeAccessControl)
        {
            control = parentControl;
            // The URL is read once here, so later changes to the control's RepositoryURL do not
            // reach this handler.
            repositoryURL = parentControl.RepositoryURL;
        }

        public override string ActionTitle
        {
            get { return ChangeSetExplorerResources.ChangeAccessControlMenu; }
        }

        protected override string ErrorMessage
        {
            get { return ChangeSetExplorerResources.ErrorFilesOperation; }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            // The entry reuses the base class's Binding, so the menu item and the command share
            // the same execute and can-execute logic.
            ContributedMenuItem contributedMenuItem = new ContributedMenuItem()
            {
                Command = ChangeSetExplorerCommands.ChangeAccessControl,
                Header = ChangeSetExplorerResources.ChangeAccessControlMenu,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.Changesets,
                Relevance = 8
            };

            return contributedMenuItem;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs eargs)
        {
            // The selection may be null; HandleChangeAccessControl then returns before anything is
            // started.
            ChangesetTreeItem selectedItem = this.control.GetSelectedItem();
            ProgressMonitorDialog viewer = new ProgressMonitorDialog(control, ChangeSetExplorerResources.OpeningCompareEditor);
            HandleChangeAccessControl(selectedItem, repositoryURL, viewer);
        }

        private static void HandleChangeAccessControl(ChangesetTreeItem selectedItem, string repositoryURL, IProgressViewer viewer)
        {
            if (selectedItem == null)
            {
                return;
            }

            // SYMLINK items pass this check as well, in addition to the FILE and FOLDER types that
            // EvaluateCanExecute enables.
            if ((selectedItem.Type != ChangesetTreeItemType.FILE)
                 && (selectedItem.Type != ChangesetTreeItemType.FOLDER)
                 && (selectedItem.Type != ChangesetTreeItemType.SYMLINK))
            {
                return;
            }

            ReadAccessHandlerArguments aReadAccessHandlerArguments = new ReadAccessHandlerArguments();

            // The component ancestor supplies the componentID for the request; an item with no
            // component ancestor ends the command here.
            ChangesetTreeItem parentComponentItem = selectedItem.FindItemOfType(ChangesetTreeItemType.COMPONENT);
            if (parentComponentItem == null)
            {
                return;
            }

            aReadAccessHandlerArguments.componentID = parentComponentItem.ComponentID;
            ChangeSyncDTO aChangeSyncDTO = null;
            // Files and symlinks hold a ChangeSyncDTO directly, while a folder's handle is a
            // ChangeFolderSyncDTO whose FolderChange carries the equivalent DTO.
            if (selectedItem.Type != ChangesetTreeItemType.FOLDER)
            {
                aChangeSyncDTO = selectedItem.FindHandleOfType<ChangeSyncDTO>();
            }
            else
            {
                ChangeFolderSyncDTO selectedFolderChange = selectedItem.FindHandleOfType<ChangeFolderSyncDTO>();
                if (selectedFolderChange != null)
                {
                    aChangeSyncDTO = selectedFolderChange.FolderChange;
                }
            }

            // A missing DTO, or a folder change with no FolderChange, leaves nothing to identify
            // the versionable, so no operation runs.
            if (aChangeSyncDTO == null)
            {
                return;
            }

            VersionableInfo vInfo = new VersionableInfo();
            vInfo.ItemID = aChangeSyncDTO.VersionableItemId;
            vInfo.Type = aChangeSyncDTO.VersionableItemType;
            vInfo.TypeNamespace = aChangeSyncDTO.VersionableName;
            // Each request carries exactly one versionable: the selected item.
            aReadAccessHandlerArguments.versionables = new List<VersionableInfo>() { vInfo };
            aReadAccessHandlerArguments.repositoryURL = repositoryURL;

            // Only folders add a parent seed, pointing at the owning workspace in the same
            // repository and tagged with the "workspace" type.
            if (selectedItem.Type == ChangesetTreeItemType.FOLDER)
            {
                aReadAccessHandlerArguments.parentSeed_ItemID = selectedItem.OwningWorkspaceID;
                aReadAccessHandlerArguments.parentSeed_repoUrl = repositoryURL;
                aReadAccessHandlerArguments.parentSeed_Type = "workspace";
            }

            // The runner is typed to expect a ScmVersionablePermissionsResult and reports progress
            // through the dialog created in PerformExecute.
            OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult> aOperationRunner = new OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult>(viewer);
            aOperationRunner.Run(AccessPermissionHandler.HandleAccessOperationRun, aReadAccessHandlerArguments, AccessPermissionHandler.HandleAccessOperationRunCompleted);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            List<ChangesetTreeItem> selectedItems = control.GetSelectedItems();
            // A null selection or any count other than one disables the command; for example, two
            // selected files give Count 2 and return false.
            if (selectedItems == null || selectedItems.Count != 1)
            {
                return false;
            }

            if ((selectedItems[0].Type != ChangesetTreeItemType.FILE && selectedItems[0].Type != ChangesetTreeItemType.FOLDER))
            {
                return false;
            }

            return true;
        }
    }
}
