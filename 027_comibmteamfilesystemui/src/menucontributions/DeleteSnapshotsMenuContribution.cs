/*
 * Contributes a Delete menu item for selections made only of snapshots. The item is always added
 * for such selections, but it gets a command only when exactly one snapshot is selected. In that
 * case a DeleteSnapshotHandler is built with that snapshot and with the search view provider given
 * to the constructor.
 */
namespace com.ibm.team.filesystem.ui.menucontributions
{
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.core.wrappers;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.ui.handlers;
    using com.ibm.team.foundation.search.ui;
    using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.filesystem.ui.resources;

    public class DeleteSnapshotsMenuContribution : MenuContribution
    {
        readonly ISearchViewProvider searchViewProvider;

        public DeleteSnapshotsMenuContribution(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;
        }

        #region public methods

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (!selection.AreAllOfType(typeof(SnapshotWrapper)))
            {
                return;
            }
            ContributedMenuItem menuItem = new ContributedMenuItem();
			menuItem.Header = FilesystemUIResources.SnapshotDelete_Menu;
            menuItem.MenuGroup = MenuGroup.FILE_ACTIONS;
            menuItem.Relevance = 8;
            // With several snapshots selected, the item shows as disabled and carries no command
            // or binding.
            if (selection.Count != 1)
            {
                menuItem.IsEnabled = false;
            }
            else
            {
                SnapshotWrapper snapshot = selection.SelectedElements[0] as SnapshotWrapper;
                DeleteSnapshotHandler handler = new DeleteSnapshotHandler(selection.ParentView, snapshot, this.searchViewProvider);
                menuItem.Command = handler.Command;
                menuItem.CommandBindings.Add(handler.Binding);
            }
            // The automation id is set in both cases, so UI automation can find the item even when
            // it is disabled.
            System.Windows.Automation.AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_DeleteSnapshotsMenu");
            result.Add(menuItem);
        }
        #endregion
    }
}
