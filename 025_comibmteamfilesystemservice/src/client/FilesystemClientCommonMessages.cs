namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// Texts of the messages that the file system client's users show about sandboxes: out of sync
    /// workspaces and conflicts.
    /// </summary>
    public static class FilesystemClientCommonMessages
    {
        public const string OUT_OF_SYNC_WORKSPACE_Title = "Workspace Out of Sync";
        public const string OUT_OF_SYNC_WORKSPACE = "The operation cannot run because the sandbox is out of sync with its repository workspace.";
        public const string OUT_OF_SYNC_WORKSPACE_MessageId = "FSC0001E";
        public const string OUT_OF_SYNC_WORKSPACE_UserAction = "Reload the out of sync components, then run the operation again.";
        public const string OUT_OF_SYNC_WORKSPACE_USETAN = "The out of sync workspaces are shown in the Team Artifacts view.";
        public const string USE_TAN_Instructions = "To open it, choose View > Team Artifacts.";
        public const string OUT_OF_SYNC_WORKSPACE_UserExplanation = "The repository workspace was changed from another sandbox or client, so the files in this sandbox no longer match it.";
        public const string OUT_OF_SYNC_WORKSPACE_RELOAD_COMPONENT_INSTRUCTION = "Reload these components:";

        public const string CONFLICT_STATE_USE_PC_VIEW_Title = "Conflicts";
        public const string CONFLICT_STATE_USE_PC_VIEW = "Some of the files are in conflict.";
        public const string CONFLICT_STATE_USE_PC_VIEW_MessageId = "FSC0002W";
        public const string CONFLICT_STATE_USE_PC_VIEW_UserAction = "Resolve the conflicts in the Pending Changes view.";
        public const string CONFLICT_STATE_USE_UserAction_BASIC_MODE = "Resolve the conflicts with the resolve commands of the files.";
        public const string CONFLICT_STATE_USE_PC_VIEW_UserExplanation = "Incoming changes and your changes touch the same files.";
        public const string NAVIGATE_PC_VIEW_INSTRUCTION = "To open it, choose View > Pending Changes.";
    }

    /// <summary>
    /// How the client's host shows the file system views; the package that opens the views sets
    /// it. When a view is not at hand, messages add how to open it.
    /// </summary>
    public static class FilesystemClientEnvironment
    {
        public static bool NeedHelpToNavigateToPendingChanges { get; set; }

        public static bool NeedHelpToNavigateToTeamArtifacts { get; set; }
    }
}
