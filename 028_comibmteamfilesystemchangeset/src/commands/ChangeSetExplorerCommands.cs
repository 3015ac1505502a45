using System.Windows.Input;
using com.ibm.team.filesystem.changeset.resources;

namespace com.ibm.team.filesystem.changeset.commands
{
    /// <summary>
    /// The routed commands of the change set explorer: its toolbar (refresh, the two pages, expand
    /// and collapse), the context menu of its trees, and opening change sets (and their related
    /// ones) in it from the views that show change sets. The handlers in
    /// <c>com.ibm.team.filesystem.changeset.handler</c> bind them.
    /// </summary>
    public static class ChangeSetExplorerCommands
    {
        public static readonly RoutedUICommand RefreshView = New(ChangeSetExplorerResources.Refresh, "RefreshView");
        public static readonly RoutedUICommand ShowChangeSetChanges = New(ChangeSetExplorerResources.ChangeSets, "ShowChangeSetChanges");
        public static readonly RoutedUICommand ShowStructuralChanges = New(ChangeSetExplorerResources.StructuralChanges, "ShowStructuralChanges");
        public static readonly RoutedUICommand ExpandToolBarButton = New(ChangeSetExplorerResources.Expand, "ExpandToolBarButton");
        public static readonly RoutedUICommand Collapse = New(ChangeSetExplorerResources.Collapse, "Collapse");
        public static readonly RoutedUICommand ExpandChildren = New(ChangeSetExplorerResources.ExpandChildrenMenu, "ExpandChildren");
        public static readonly RoutedUICommand OpenInCompareEditor = New(ChangeSetExplorerResources.OpenInCompareEditorMenu, "OpenInCompareEditor");
        public static readonly RoutedUICommand ChangeAccessControl = New(ChangeSetExplorerResources.ChangeAccessControlMenu, "ChangeAccessControl");
        public static readonly RoutedUICommand ShowChangeSet = New(ChangeSetExplorerResources.ShowChangeset, "ShowChangeSet");
        public static readonly RoutedUICommand ShowRelatedChangeSets = New(ChangeSetExplorerResources.ShowChangeSetChanges, "ShowRelatedChangeSets");

        private static RoutedUICommand New(string text, string name)
        {
            return new RoutedUICommand(text, name, typeof(ChangeSetExplorerCommands));
        }
    }
}
