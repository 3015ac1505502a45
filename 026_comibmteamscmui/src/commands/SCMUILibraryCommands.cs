/*
 * Declares the source control menu commands as static RoutedUICommand instances, each with a
 * localized label, a name and this class as owner. The fields are filled once, when the class is
 * first used, so their labels keep the text of the resource culture in effect at that time;
 * changing the culture later does not relabel them. Several commands share a label but have
 * different names, so each still gets its own binding and handler.
 */
using System.Windows.Input;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.commands
{
    /// <summary>
    /// The commands of the source control menus (workspaces, streams, components, ignores);
    /// SCMUILibraryCommandHandlers and the menu contributions make their bindings.
    /// </summary>
    public static class SCMUILibraryCommands
    {
        /// <summary>
        /// Fields initialize in textual order, but each calls only the static Command helper, so
        /// their order does not matter; adding a field needs no other registration here.
        /// </summary>
        public static readonly RoutedUICommand AddComponent = Command(SCMUILibraryResources.SCMUIConstants_add_component_label, "AddComponent");
        public static readonly RoutedUICommand AddToIgnore = Command(SCMUILibraryResources.AddToIgnore_Menu, "AddToIgnore");
        public static readonly RoutedUICommand Annotate = Command(SCMUILibraryResources.Title_Annotate, "Annotate");
        public static readonly RoutedUICommand ChangeAccessControl = Command(SCMUILibraryResources.SCMUIConstants_change_acess_control_label, "ChangeAccessControl");
        public static readonly RoutedUICommand ChangeComponentAccessControl = Command(SCMUILibraryResources.SCMUIConstants_change_component_acess_control_label, "ChangeComponentAccessControl");
        public static readonly RoutedUICommand ChangeComponentOwner = Command(SCMUILibraryResources.SCMUIConstants_change_component_owner_label, "ChangeComponentOwner");
        public static readonly RoutedUICommand CopyUrl = Command(SCMUILibraryResources.COPY_URL, "CopyUrl");
        /// <summary>
        /// DeleteComponent, DeleteStream and DeleteWorkspace show the same delete label; they are
        /// separate objects with separate names, so a binding for one does not fire for the others.
        /// </summary>
        public static readonly RoutedUICommand DeleteComponent = Command(SCMUILibraryResources.SCMUIConstants_delete_label, "DeleteComponent");
        public static readonly RoutedUICommand DeleteStream = Command(SCMUILibraryResources.SCMUIConstants_delete_label, "DeleteStream");
        public static readonly RoutedUICommand DeleteWorkspace = Command(SCMUILibraryResources.SCMUIConstants_delete_label, "DeleteWorkspace");
        public static readonly RoutedUICommand DuplicateStream = Command(SCMUILibraryResources.SCMUIConstants_duplicate_stream_label, "DuplicateStream");
        public static readonly RoutedUICommand DuplicateWorkspace = Command(SCMUILibraryResources.SCMUIConstants_duplicate_workspace_label, "DuplicateWorkspace");
        public static readonly RoutedUICommand Ignore = Command(SCMUILibraryResources.Ignore_Menu, "Ignore");
        public static readonly RoutedUICommand NewComponent = Command(SCMUILibraryResources.SCMUIConstants_new_component_label, "NewComponent");
        public static readonly RoutedUICommand NewComponentBaseline = Command(SCMUILibraryResources.SCMUIConstants_change_component_new_baseline_label, "NewComponentBaseline");
        public static readonly RoutedUICommand NewRepositoryWorkspace = Command(SCMUILibraryResources.SCMUIConstants_new_repo_label, "NewRepositoryWorkspace");
        public static readonly RoutedUICommand NewStream = Command(SCMUILibraryResources.SCMUIConstants_new_stream_label, "NewStream");
        public static readonly RoutedUICommand OpenWorkspace = Command(SCMUILibraryResources.SCMUIConstants_open_workspace_label, "OpenWorkspace");
        public static readonly RoutedUICommand RefreshStream = Command(SCMUILibraryResources.SCMUIConstants_refresh_stream_label, "RefreshStream");
        public static readonly RoutedUICommand RefreshStreams = Command(SCMUILibraryResources.SCMUIConstants_refresh_streams_label, "RefreshStreams");
        public static readonly RoutedUICommand RefreshWorkspace = Command(SCMUILibraryResources.SCMUIConstants_refresh_workspace_label, "RefreshWorkspace");
        public static readonly RoutedUICommand RefreshWorkspaceGroups = Command(SCMUILibraryResources.SCMUIConstants_refresh_workspace_groups_label, "RefreshWorkspaceGroups");
        public static readonly RoutedUICommand RefreshWorkspaces = Command(SCMUILibraryResources.SCMUIConstants_refresh_workspaces_label, "RefreshWorkspaces");
        public static readonly RoutedUICommand RemoveFromIgnore = Command(SCMUILibraryResources.RemoveFromIgnore_Menu, "RemoveFromIgnore");
        /// <summary>
        /// RenameComponent and RenameStream share one label while RenameWorkspace has its own;
        /// TrackStream and TrackWorkspace likewise both use the track label.
        /// </summary>
        public static readonly RoutedUICommand RenameComponent = Command(SCMUILibraryResources.SCMUIConstants_rename_label, "RenameComponent");
        public static readonly RoutedUICommand RenameStream = Command(SCMUILibraryResources.SCMUIConstants_rename_label, "RenameStream");
        public static readonly RoutedUICommand RenameWorkspace = Command(SCMUILibraryResources.SCMUIConstants_rename_workspace_label, "RenameWorkspace");
        public static readonly RoutedUICommand TrackInPendingChanges = Command(SCMUILibraryResources.TrackInPendingChanges, "TrackInPendingChanges");
        public static readonly RoutedUICommand TrackStream = Command(SCMUILibraryResources.SCMUIConstants_track_label, "TrackStream");
        public static readonly RoutedUICommand TrackWorkspace = Command(SCMUILibraryResources.SCMUIConstants_track_label, "TrackWorkspace");

        /// <summary>
        /// Passes SCMUILibraryCommands as owner type for every command, so all of them register
        /// under this class; the name given becomes the command's Name, separate from its shown
        /// text.
        /// </summary>
        private static RoutedUICommand Command(string text, string name)
        {
            // A RoutedUICommand runs nothing itself; it is routed through the element tree to
            // whichever CommandBinding handles it, so a command whose route reaches no binding
            // stays disabled.
            return new RoutedUICommand(text, name, typeof(SCMUILibraryCommands));
        }
    }
}
