/*
 * Contributes a Promote menu item for selections made only of snapshots. The item gets a command
 * only when exactly one snapshot is selected.
 */
namespace com.ibm.team.filesystem.ui.menucontributions
{
    using com.ibm.team.foundation.ui.registry;
    using com.ibm.team.foundation.core.wrappers;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.ui.handlers;
    using com.ibm.team.foundation.search.ui;
	using com.ibm.team.filesystem.client;
	using com.ibm.team.scm.common.wrappers;
	using com.ibm.team.filesystem.ui.resources;
    public class PromoteSnapshotsMenuContribution : MenuContribution
    {

        #region public methods

        /// <summary>
        /// Passed on to each PromoteSnapshotHandler that this contribution creates.
        /// </summary>
        readonly ISearchViewProvider searchViewProvider;

        public PromoteSnapshotsMenuContribution(ISearchViewProvider searchViewProvider)
        {
            this.searchViewProvider = searchViewProvider;

        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if ( !selection.AreAllOfType(typeof(SnapshotWrapper)))
            {
                return;
            }
            ContributedMenuItem menuItem = new ContributedMenuItem();
			menuItem.Header = FilesystemUIResources.SnapshotPromote_Menu;
            menuItem.MenuGroup = MenuGroup.FILE_ACTIONS;
            menuItem.Relevance = 9;
            // Two or more snapshots leave the item visible but disabled, with no handler.
            if (selection.Count != 1)
            {
                menuItem.IsEnabled = false;
            }
            else
            {
                SnapshotWrapper snapshot = selection.SelectedElements[0] as SnapshotWrapper;
                // The copy file area is read from the shared SyncCache each time the menu is built
                // and given to the handler as its baseline directory. The handler therefore uses
                // the value that was current when the menu opened.
                string baselineDir = SyncCache.Instance.GetCopyFileArea();
                PromoteSnapshotHandler handler = new PromoteSnapshotHandler(selection.ParentView, baselineDir, snapshot, this.searchViewProvider);
                menuItem.Command = handler.Command;
                menuItem.CommandBindings.Add(handler.Binding);
            }
            // Set for both the enabled and the disabled item.
            System.Windows.Automation.AutomationProperties.SetAutomationId(menuItem, "RtcNetFS_PromoteSnapshotsMenu");
            result.Add(menuItem);
        }
        #endregion
    }
}
