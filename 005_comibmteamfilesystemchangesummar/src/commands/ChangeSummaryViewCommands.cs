using System.Windows.Input;
using com.ibm.team.filesystem.changesummary.resources;

namespace com.ibm.team.filesystem.changesummary.commands
{
    /// <summary>
    /// The routed commands of the change summary's context menus, and the one that shows the
    /// summary of change sets from the views that show them.
    /// </summary>
    public static class ChangeSummaryViewCommands
    {
        public static readonly RoutedUICommand OpenInCompareEditorCommand =
            new RoutedUICommand(ChangeSummaryViewResources.OpenInCompareEditor, "OpenInCompareEditor", typeof(ChangeSummaryViewCommands));

        public static readonly RoutedUICommand ExpandCollapseChildrenCommand =
            new RoutedUICommand(ChangeSummaryViewResources.ExpandChildren, "ExpandCollapseChildren", typeof(ChangeSummaryViewCommands));

        public static readonly RoutedUICommand ShowChangeSummaryCommand =
            new RoutedUICommand(ChangeSummaryViewResources.ShowChangeSummary, "ShowChangeSummary", typeof(ChangeSummaryViewCommands));
    }
}
