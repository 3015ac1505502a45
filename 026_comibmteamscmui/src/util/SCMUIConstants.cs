using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// The names of the source control actions as menus and dialogs show them.
    /// </summary>
    public static class SCMUIConstants
    {
        public static string CHANGE_ACCESS_CONTROL_ACTION { get { return SCMUILibraryResources.SCMUIConstants_change_acess_control_label; } }

        public static string CREATE_NEW_REPO_ACTION { get { return SCMUILibraryResources.SCMUIConstants_new_repo_label; } }

        public static string DELETE_STREAM_ACTION_NAME { get { return SCMUILibraryResources.SCMUIConstants_delete_label; } }

        public static string LOCATE_CHANGESET_ACTION { get { return SCMUILibraryResources.SCMUIConstants_Locate_Changeset; } }

        /// <summary>The name of the locate change set command.</summary>
        public const string LOCATE_CHANGESET_ACTION_NAME = "LocateChangeset";

        public static string OPEN_WORKSPACE_ACTION_NAME { get { return SCMUILibraryResources.SCMUIConstants_open_workspace_label; } }

        public static string TRACK_STREAM_ACTION_NAME { get { return SCMUILibraryResources.SCMUIConstants_track_label; } }

        public static string TRACK_WORKSPACE_ACTION_NAME { get { return SCMUILibraryResources.SCMUIConstants_track_label; } }

        /// <summary>
        /// A link that cannot be checked in: {0} the message, {1} its target, {2} its type, {3}
        /// where it is in the sandbox.
        /// </summary>
        public static string SYMBOLIC_LINK_DETAILED_WARNING_MESSAGE { get { return SCMUILibraryResources.ResourceManager.GetString("SYMBOLIC_LINK_DETAILED_WARNING_MESSAGE"); } }
    }
}
