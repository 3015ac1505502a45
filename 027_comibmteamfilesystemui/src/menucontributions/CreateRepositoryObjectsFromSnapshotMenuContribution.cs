/*
 * Adds two context-menu items, new stream from snapshot and new repository workspace from
 * snapshot, when every selected element is a SnapshotWrapper. Both items are added for such
 * selections, but they are wired to a command only when exactly one snapshot is selected;
 * otherwise they appear disabled. The selected wrapper travels as the CommandParameter to the
 * command binding supplied by the matching handler class.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui;
namespace com.ibm.team.filesystem.ui.menucontributions
{
    public class CreateRepositoryObjectsFromSnapshotMenuContribution : MenuContribution
    {
        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (!selection.AreAllOfType(typeof(SnapshotWrapper)))
            {
                return;
            }

            ContributedMenuItem newStreamItem = new ContributedMenuItem();
            newStreamItem.Header = FilesystemUIResources.NewStreamFromSnapshot_Menu;
            newStreamItem.MenuGroup = MenuGroup.DEFAULT;
            newStreamItem.Icon = SCMImageCollection.GetImage("new_strm_pal16.gif");
            newStreamItem.Relevance = 150;
            // Any count other than one disables the item and leaves Command unset, so it cannot
            // run.
            if (selection.Count != 1)
            {
                newStreamItem.IsEnabled = false;
            }
            else
            {
                // The single selected snapshot becomes the command parameter the handler receives.
                newStreamItem.CommandParameter = selection.SelectedElements[0];
                newStreamItem.Command = PendingChangesCommands.NewStreamFromSnapshot;
                newStreamItem.CommandBindings.Add(CreateNewStreamFromSnapshotHandler.GetCommandBinding());
            }

            result.Add(newStreamItem);

            ContributedMenuItem newWorkspaceItem = new ContributedMenuItem();
            newWorkspaceItem.Header = FilesystemUIResources.NewRepositoryWorksapceFromSanpshot_Menu;
            newWorkspaceItem.MenuGroup = MenuGroup.DEFAULT;
            newWorkspaceItem.Icon = SCMImageCollection.GetImage("new_wrksp_pal16.gif");
            newWorkspaceItem.Relevance = 151;
            // Same single-selection rule as the stream item above.
            if (selection.Count != 1)
            {
                newWorkspaceItem.IsEnabled = false;
            }
            else
            {
                newWorkspaceItem.CommandParameter = selection.SelectedElements[0];
                newWorkspaceItem.Command = PendingChangesCommands.NewWorksapceFromSnapshot;
                newWorkspaceItem.CommandBindings.Add(CreateNewWorkspaceFromSnapshotHandler.GetCommandBinding());
            }

            result.Add(newWorkspaceItem);
        }
    }
}
