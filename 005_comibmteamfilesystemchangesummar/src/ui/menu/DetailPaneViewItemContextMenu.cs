using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.filesystem.changesummary.commands;
using com.ibm.team.filesystem.changesummary.handler;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.changesummary.ui.menu
{
    /// <summary>
    /// The context menu of the details pane: a single selected change opens in the compare
    /// editor. The menu is reused, so its earlier items are removed first.
    /// </summary>
    internal static class DetailPaneViewItemContextMenu
    {
        public static ContributedMenuItem[] GetContributedContextMenu(ContextMenu menu, ChangeSummaryContentControl control, ChangeSummaryViewModel model, List<DetailPaneViewItem> selectedItems)
        {
            menu.Items.Clear();
            List<ContributedMenuItem> items = new List<ContributedMenuItem>();
            if (selectedItems.Count == 1)
            {
                items.Add(new OpenInCompareEditorCommandHandler(control, ChangeSummaryViewCommands.OpenInCompareEditorCommand,
                    selectedItems[0].ReviewEntry, model.RepositoryURI).GetContributedMenuItem());
            }
            return items.ToArray();
        }
    }
}
