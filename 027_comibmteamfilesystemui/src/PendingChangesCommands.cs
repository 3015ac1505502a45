/*
 * Declares the shared WPF routed commands for the pending-changes view. Each command is built
 * once, when the class is first used, from a localized menu text read from FilesystemUIResources,
 * a command name and this class as owner. Handlers elsewhere pass these instances to their base
 * class and build menu items from them: SuspendChangeSetHandler, for example, uses
 * SuspendChangeSets as the Command and takes its Text as the Header. WPF matches a command binding
 * to a command by object identity, so every binding and menu item for one action must refer to the
 * same field.
 */
using com.ibm.team.filesystem.ui.resources;
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui {

	/// <summary>
	/// The fields are static, so one instance per action is shared by every handler, menu
	/// contribution and control in the process. The text is read from the resources during type
	/// initialization and is not read again if the UI culture later changes. The fields are
	/// assignable, so reassigning one after handlers have bound it leaves those bindings on the old
	/// instance.
	/// </summary>
	public static class PendingChangesCommands {
		/// <summary>
		/// The two undo commands share one label but have different names and are distinct objects,
		/// so a binding for local changes never handles checked-in changes, and the reverse.
		/// </summary>
		public static RoutedUICommand UndoLocalChanges = new RoutedUICommand(FilesystemUIResources.UndoCommand, "UndoLocalChanges", typeof(PendingChangesCommands));
		public static RoutedUICommand UndoCheckedInChanges = new RoutedUICommand(FilesystemUIResources.UndoCommand, "UndoCheckedInChanges", typeof(PendingChangesCommands));
		/// <summary>
		/// AutoResolve and the three Resolve commands each carry their own label, one per
		/// resolution choice offered for conflicts.
		/// </summary>
		public static RoutedUICommand AutoResolve = new RoutedUICommand(FilesystemUIResources.AutoResolveCommand, "AutoResolve", typeof(PendingChangesCommands));
		public static RoutedUICommand ResolveWithProposed = new RoutedUICommand(FilesystemUIResources.ResolveWithProposedCommand, "ResolveWithProposed", typeof(PendingChangesCommands));
		public static RoutedUICommand ResolveWithMine = new RoutedUICommand(FilesystemUIResources.ResolveWithMineCommand, "ResolveWithMine", typeof(PendingChangesCommands));
		public static RoutedUICommand ResolveAsMerged = new RoutedUICommand(FilesystemUIResources.ResolveAsMergedCommand, "ResolveAsMerged", typeof(PendingChangesCommands));
		/// <summary>
		/// CheckIn and CheckInAll are separate commands, so the selection-based action and the
		/// all-changes action can be enabled independently by their own CanExecute handlers.
		/// </summary>
		public static RoutedUICommand CheckIn = new RoutedUICommand(FilesystemUIResources.CheckInCommand, "CheckIn", typeof(PendingChangesCommands));
		public static RoutedUICommand CheckInAll = new RoutedUICommand(FilesystemUIResources.CheckInAllCommand, "CheckInAll", typeof(PendingChangesCommands));
		public static RoutedUICommand NewChangeSet = new RoutedUICommand(FilesystemUIResources.ChangeSetCommand, "NewChangeSet", typeof(PendingChangesCommands));
		public static RoutedUICommand NewBaseline = new RoutedUICommand(FilesystemUIResources.BaselineCommand, "NewBaseline", typeof(PendingChangesCommands));
		public static RoutedUICommand NewSnapshot = new RoutedUICommand(FilesystemUIResources.NewSnapshot_Menu, "NewSnapshot", typeof(PendingChangesCommands));
		public static RoutedUICommand Deliver = new RoutedUICommand(FilesystemUIResources.DeliverCommand, "Deliver", typeof(PendingChangesCommands));
		/// <summary>
		/// Discard for active change sets and discard for suspended ones share the Discard_Menu
		/// label; their distinct names and instances let each tree node type bind its own handler.
		/// </summary>
		public static RoutedUICommand DiscardChangeSets = new RoutedUICommand(FilesystemUIResources.Discard_Menu, "DiscardChangeSets", typeof(PendingChangesCommands));
		public static RoutedUICommand DiscardSuspendedChangeSets = new RoutedUICommand(FilesystemUIResources.Discard_Menu, "DiscardSuspendedChangeSets", typeof(PendingChangesCommands));
		/// <summary>
		/// SuspendChangeSetHandler binds this command and uses its Text as the menu header, so
		/// changing the SuspendCommand resource changes that menu item's text.
		/// </summary>
		public static RoutedUICommand SuspendChangeSets = new RoutedUICommand(FilesystemUIResources.SuspendCommand, "SuspendChangeSets", typeof(PendingChangesCommands));
		public static RoutedUICommand ResumeChangeSets = new RoutedUICommand(FilesystemUIResources.ResumeCommand, "ResumeChangeSets", typeof(PendingChangesCommands));
		public static RoutedUICommand CompleteChangeSets = new RoutedUICommand(FilesystemUIResources.CompleteCommand, "CompleteChangeSets", typeof(PendingChangesCommands));
		public static RoutedUICommand SetCurrentChangeSet = new RoutedUICommand(FilesystemUIResources.SetCurrentCommand, "SetCurrentChangeSet", typeof(PendingChangesCommands));
		public static RoutedUICommand EditInPlaceChangeSetComment = new RoutedUICommand(FilesystemUIResources.EditCommentInPlace_Menu, "EditInPlaceChangeSetComment", typeof(PendingChangesCommands));
		public static RoutedUICommand EditChangeSetComment = new RoutedUICommand(FilesystemUIResources.EditComment_Menu, "EditChangeSetComment", typeof(PendingChangesCommands));
		public static RoutedUICommand Accept = new RoutedUICommand(FilesystemUIResources.Accept_Menu, "Accept", typeof(PendingChangesCommands)); 
		/// <summary>
		/// ReplaceComponentWith and ReplaceWorkspaceWith share the ReplaceWith_Menu label but are
		/// separate commands, so component nodes and workspace nodes can route to different
		/// handlers.
		/// </summary>
		public static RoutedUICommand ReplaceComponentWith = new RoutedUICommand(FilesystemUIResources.ReplaceWith_Menu, "ReplaceComponentWith", typeof(PendingChangesCommands));
		public static RoutedUICommand AssociateWorkItem = new RoutedUICommand(FilesystemUIResources.AssociateWorkItem_Menu, "AssociateWorkItem", typeof(PendingChangesCommands));
		public static RoutedUICommand RemoveWorkItem = new RoutedUICommand(FilesystemUIResources.RemoveWorkItem_Menu, "RemoveWorkItem", typeof(PendingChangesCommands));
		public static RoutedUICommand UnloadWorkspace = new RoutedUICommand(FilesystemUIResources.UnloadCommand, "UnloadWorkspace", typeof(PendingChangesCommands));
		public static RoutedUICommand LoadWorkspace = new RoutedUICommand(FilesystemUIResources.LoadCommand, "LoadWorkspace", typeof(PendingChangesCommands));
		public static RoutedUICommand LoadComponentAs = new RoutedUICommand(FilesystemUIResources.LoadAsCommand, "LoadComponentAs", typeof(PendingChangesCommands));
		public static RoutedUICommand Relocate = new RoutedUICommand(FilesystemUIResources.MoveCommand, "Relocate", typeof(PendingChangesCommands));
		public static RoutedUICommand MergeIntoWorkspace = new RoutedUICommand(FilesystemUIResources.MergeIntoWorkspaceCommand, "MergeIntoWorkspace", typeof(PendingChangesCommands));
		public static RoutedUICommand ReplaceWorkspaceWith = new RoutedUICommand(FilesystemUIResources.ReplaceWith_Menu, "ReplaceWorkspaceWith", typeof(PendingChangesCommands));
		public static RoutedUICommand ReverseChangeSets = new RoutedUICommand(FilesystemUIResources.ReverseChangeSet_Menu, "ReverseChangeSets", typeof(PendingChangesCommands));
        /// <summary>
        /// Both in-flow-target replace commands use the same title resource;
        /// ReplaceInFlowTargetComponentHandler registers against the component variant by passing
        /// it to its base constructor.
        /// </summary>
        public static RoutedUICommand ReplaceInFlowTargetWorkspace = new RoutedUICommand(FilesystemUIResources.ReplaceInFlowTargetTitle, "ReplaceInFlowTargetWorkspace", typeof(PendingChangesCommands));
        public static RoutedUICommand ReplaceInFlowTargetComponent = new RoutedUICommand(FilesystemUIResources.ReplaceInFlowTargetTitle, "ReplaceInFlowTargetComponent", typeof(PendingChangesCommands));
        public static RoutedUICommand ChangeFlowTarget = new RoutedUICommand(FilesystemUIResources.ChangeFlowTargetCommand, "ChangeFlowTarget", typeof(PendingChangesCommands));
        public static RoutedUICommand ShowSnapshots = new RoutedUICommand(FilesystemUIResources.ShowSnapshotsCommand, "ShowSnapshots", typeof(PendingChangesCommands));
		public static RoutedUICommand PromoteSnapshot = new RoutedUICommand(FilesystemUIResources.SnapshotPromote_Menu, "PromoteSnapshot", typeof(PendingChangesCommands));
		public static RoutedUICommand DeleteSnapshot = new RoutedUICommand(FilesystemUIResources.SnapshotDelete_Menu, "DeleteSnapshot", typeof(PendingChangesCommands));
		public static RoutedUICommand ExpandChildren = new RoutedUICommand(FilesystemUIResources.ExpandChildrenCommand, "ExpandChildren", typeof(PendingChangesCommands));
		public static RoutedUICommand CollapseChildren = new RoutedUICommand(FilesystemUIResources.CollapseChildrenTitle, "CollapseChildren", typeof(PendingChangesCommands));
		public static RoutedUICommand RefreshLocalChanges = new RoutedUICommand(FilesystemUIResources.RefreshLocalChangesCommand, "RefreshLocalChanges", typeof(PendingChangesCommands));
		public static RoutedUICommand SearchFiles = new RoutedUICommand(FilesystemUIResources.SearchFilesCommand, "SearchFiles", typeof(PendingChangesCommands));
		public static RoutedUICommand OpenInCompareEditor = new RoutedUICommand(FilesystemUIResources.OpenInCompareEditorCommand, "OpenInCompareEditor", typeof(PendingChangesCommands));
		public static RoutedUICommand RemovePendingPatches = new RoutedUICommand(FilesystemUIResources.RemovePendingPatchesCommand, "RemovePendingPatches", typeof(PendingChangesCommands));
		public static RoutedUICommand NewStreamFromSnapshot = new RoutedUICommand(FilesystemUIResources.NewStreamFromSnapshot, "NewStreamFromSnapshot", typeof(PendingChangesCommands));
		public static RoutedUICommand NewWorksapceFromSnapshot = new RoutedUICommand(FilesystemUIResources.NewRepositoryWorksapceFromSanpshot, "NewWorkspaceFromSnapshot", typeof(PendingChangesCommands));
		public static RoutedUICommand ResolveWorkItem = new RoutedUICommand(FilesystemUIResources.ResolveWorkItem_Menu, "ResolveWorkItem", typeof(PendingChangesCommands));
		public static RoutedUICommand LockResources = new RoutedUICommand(FilesystemUIResources.LockResources_Menu, "LockResources", typeof(PendingChangesCommands));
		public static RoutedUICommand UnlockResources = new RoutedUICommand(FilesystemUIResources.UnlockResources_Menu, "UnlockResources", typeof(PendingChangesCommands));
		public static RoutedUICommand FindLocks = new RoutedUICommand(FilesystemUIResources.FindLocksCommand, "FindLocks", typeof(PendingChangesCommands));
		/// <summary>
		/// The change request commands read their labels from plural resource keys while their
		/// command names are singular; only the resource key decides what the menu shows.
		/// </summary>
		public static RoutedUICommand OpenChangeRequest = new RoutedUICommand(FilesystemUIResources.OpenChangeRequests, "OpenChangeRequest", typeof(PendingChangesCommands));
		public static RoutedUICommand RemoveChangeRequest = new RoutedUICommand(FilesystemUIResources.RemoveChangeRequestsMenu, "RemoveChangeRequest", typeof(PendingChangesCommands));
	}
}
