/*
 * Holds the fixed strings the sandbox explorer shares: for each menu action, an internal
 * identifier and its display text, plus the names of the ignore file, directories and client
 * database file that sandbox code recognizes by name. Fields pair by name, so X_ACTION holds the
 * shown text for the action whose identifier is X_ACTION_NAME. Identifiers are compile-time
 * values, while display texts are read from SandboxExplorerResources when the class is first
 * initialized.
 */
namespace com.ibm.team.filesystem.ui.sandboxexplorer {
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;

        /**
         * Consolidated list all actions of Sandbox explorer
         *
         */
        internal class SandboxConstants
        {
            /// <summary>
            /// Action identifiers are const, so the compiler copies each value into every place it
            /// is used, and they can appear in switch cases and attribute arguments. The string
            /// values do not always follow the field names (this one is "SetCurrentSandbox", the
            /// Windows Explorer one is "OpenInWinExplorer"), so match on the field rather than on a
            /// spelling derived from its name.
            /// </summary>
            public const string SET_CURRENT_SANDBOX_ACTION_NAME = "SetCurrentSandbox";
            public const string COPY_SANDBOX_LOCATION_ACTION_NAME = "CopySandboxLocation";
            public const string OPEN_IN_WINDOWS_EXPLORER_ACTION_NAME = "OpenInWinExplorer";
            public const string REMOVE_SANDBOX_ACTION_NAME = "RemoveSandbox";
            public const string OPEN_SOLUTION_PROJECT_IN_SANDBOX_ACTION_NAME = "OpenSolutionOrProjecInSandbox";
            public const string EXPLORE_CURRENT_SANDBOX_ACTION_NAME = "ExploreCurrentSandbox";
            public const string NEW_SANDBOX_ACTION_NAME = "NewSandbox";
            public const string REFRESH_FILE_OR_FOLDER_ACTION_NAME = "RefreshFileOrFolder";
            /// <summary>
            /// The repository move, rename, delete and share identifiers all follow a
            /// "...SandboxFileOrFolder" pattern rather than repeating their field names.
            /// </summary>
            public const string MOVE_IN_REPOSITORY_ACTION_NAME = "MoveSandboxFileOrFolder";
            public const string MOVE_TOP_LEVEL_IN_REPOSITORY_ACTION_NAME = "MoveTopLevelSandboxFileOrFolder";
            public const string RENAME_IN_REPOSITORY_ACTION_NAME = "RenameSandboxFileOrFolder";
            /// <summary>
            /// There are two distinct delete actions: this one keeps "DeleteFromSandbox", while the
            /// repository delete below is "DeleteSandboxFileOrFolder". Their display texts also
            /// come from different resources, DELETE_MENU and DeleteFromRepository_Menu.
            /// </summary>
            public const string DELETE_FROM_SANDBOX_ACTION_NAME = "DeleteFromSandbox";
            public const string DELETE_FROM_REPOSITORY_ACTION_NAME = "DeleteSandboxFileOrFolder";
            public const string SHARE_IN_REPOSITORY_ACTION_NAME = "ShareSandboxFileOrFolder";
            /// <summary>
            /// The item-level actions from here to compare-with-previous all end in "SandboxItem".
            /// </summary>
            public const string LOCK_ACTION_NAME = "LockSandboxItem";
            public const string UNLOCK_ACTION_NAME = "UnlockSandboxItem";
            public const string CHECK_IN_ACTION_NAME = "CheckInSandboxItem";
            public const string UNDO_ACTION_NAME = "UndoSandboxItem";
            public const string ADD_TO_IGNORE_ACTION_NAME = "AddToIgnoreSandboxItem";
            public const string REMOVE_FROM_IGNORE_ACTION_NAME = "RemoveFromIgnoreSandboxItem";
            public const string COMPARE_WITH_PREVIOUS_ACTION_NAME = "CompareWithPreviousSandboxItem";
            /// <summary>
            /// The value begins with JAZZ_DIR_PREFIX, so a prefix test against that constant also
            /// matches this file name.
            /// </summary>
            public const string JAZZIGNORE = ".jazzignore";
            // file and directories form internal repo and SCM and .jazz directory are to be 
            // prevented to be part of any filters or ignore lists
            public const string JAZZ_DIR_PREFIX = ".jazz";
            // directory where NL and default repo caches remote root file listings - they are also hidden
            // from the user, it is no surprise to have two of them under version control (for 
            // changes in repo caches folder info is propagated to NL root directories under sandbox root)
            public const string METADATA_DIR_PREFIX = ".metadata";
            /// <summary>
            /// Holds a bare file name with no directory part.
            /// </summary>
            public const string CLIENTDB_XML = "clientdb.xml";

            /// <summary>
            /// Display texts are static readonly rather than const because resource members are not
            /// compile-time constants. Each initializer runs once, when the class is first
            /// initialized, so later changes to what a resource member returns are not picked up by
            /// these fields.
            /// </summary>
            public readonly static string SET_CURRENT_SANDBOX_ACTION = SandboxExplorerResources.SANDBOX_SET_CURRENT_MENU;
            public readonly static string COPY_SANDBOX_LOCATION_ACTION = SandboxExplorerResources.SANDBOX_COPY_SANDBOX_LOCATION_MENU;
            public readonly static string OPEN_IN_WINDOWS_EXPLORER_ACTION = SandboxExplorerResources.SANDBOX_OPEN_IN_WIN_EXPLORER_MENU;
            public readonly static string REMOVE_SANDBOX_ACTION = SandboxExplorerResources.REMOVE_MENU;
            public readonly static string OPEN_SOLUTION_PROJECT_IN_SANDBOX_ACTION = SandboxExplorerResources.OPEN_SOLUTION_PROJECT_MENU;
            public readonly static string EXPLORE_CURRENT_SANDBOX_ACTION = SandboxExplorerResources.SANDBOX_EXPLORE_CURRENT_MENU;
            public readonly static string NEW_SANDBOX_ACTION = SandboxExplorerResources.NEW_SANDBOX_MENU;
            public readonly static string REFRESH_FILE_OR_FOLDER_ACTION = SandboxExplorerResources.Refresh_Menu;
            public readonly static string MOVE_IN_REPOSITORY_ACTION = SandboxExplorerResources.MoveInRepository;
            public readonly static string MOVE_TOP_LEVEL_IN_REPOSITORY_ACTION = SandboxExplorerResources.MoveTopLevelInRepository;
            public readonly static string RENAME_IN_REPOSITORY_ACTION = SandboxExplorerResources.RenameInRepository;
            public readonly static string DELETE_FROM_SANDBOX_ACTION = SandboxExplorerResources.DELETE_MENU;
            public readonly static string DELETE_FROM_REPOSITORY_ACTION = SandboxExplorerResources.DeleteFromRepository_Menu;
            public readonly static string SHARE_IN_REPOSITORY_ACTION = SandboxExplorerResources.Share;
            public readonly static string LOCK_ACTION = SandboxExplorerResources.Lock;
            public readonly static string UNLOCK_ACTION = SandboxExplorerResources.Unlock;
            public readonly static string CHECK_IN_ACTION = SandboxExplorerResources.CHECK_IN_MENU;
            public readonly static string UNDO_ACTION = SandboxExplorerResources.UNDO_MENU;
            public readonly static string ADD_TO_IGNORE_ACTION = SandboxExplorerResources.ADD_TO_IGNORE_LIST_MENU;
            public readonly static string REMOVE_FROM_IGNORE_ACTION = SandboxExplorerResources.REMOVE_FROM_IGNORE_LIST_MENU;
            public readonly static string COMPARE_WITH_PREVIOUS_ACTION = SandboxExplorerResources.PREVIOUS_SUB_MENU;
            /// <summary>
            /// From here on the fields are plain static, neither readonly nor const, so unlike the
            /// fields above, any code in the assembly can reassign them at run time. Their initial
            /// values are set the same way as above: display texts from resources at type
            /// initialization, identifiers from literals.
            /// </summary>
            public static string DISCONNECT_FROM_REPOSITORY_ACTION = SandboxExplorerResources.DISCONNECT_FROM_REPOSITORY_MENU;
            public static string DISCONNECT_FROM_REPOSITORY_ACTION_NAME = "DisconectFromRepositorySandboxItem";
            public static string JAZZ_PROPERTIES_ACTION = SandboxExplorerResources.JAZZ_PROPERTIES_FROM_SANDBOX_MENU;
            public static string JAZZ_PROPERTIES_ACTION_NAME = "JazzPropertiesForSandboxItem";
        } 
  }
