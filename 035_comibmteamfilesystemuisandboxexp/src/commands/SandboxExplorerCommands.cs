/*
 * Holds one RoutedUICommand per action of the sandbox explorer's tree, as static properties. The
 * static constructor builds all seventeen once, before any of them is first read. Every menu item
 * and command binding that names, for example, Lock therefore shares the same object, and WPF
 * matches a binding to its command by that object.
 */
using System.Windows.Input;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.commands
{
    /// <summary>
    /// The routed commands of the sandbox explorer's tree: each labelled and named as
    /// SandboxConstants gives its action.
    /// </summary>
    class SandboxExplorerCommands
    {
        /// <summary>
        /// Runs once, before any static property is first read, so none of the properties is ever
        /// null when it is accessed.
        /// </summary>
        static SandboxExplorerCommands()
        {
            // RoutedUICommand takes the text first, then the name, then the owner type. In every
            // line the *_ACTION constant is the text and the *_ACTION_NAME constant is the name.
            AddToIgnore = new RoutedUICommand(SandboxConstants.ADD_TO_IGNORE_ACTION, SandboxConstants.ADD_TO_IGNORE_ACTION_NAME, typeof(SandboxExplorerCommands));
            CheckIn = new RoutedUICommand(SandboxConstants.CHECK_IN_ACTION, SandboxConstants.CHECK_IN_ACTION_NAME, typeof(SandboxExplorerCommands));
            CompareWithPrevious = new RoutedUICommand(SandboxConstants.COMPARE_WITH_PREVIOUS_ACTION, SandboxConstants.COMPARE_WITH_PREVIOUS_ACTION_NAME, typeof(SandboxExplorerCommands));
            DeleteFromRepository = new RoutedUICommand(SandboxConstants.DELETE_FROM_REPOSITORY_ACTION, SandboxConstants.DELETE_FROM_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            DeleteFromSandbox = new RoutedUICommand(SandboxConstants.DELETE_FROM_SANDBOX_ACTION, SandboxConstants.DELETE_FROM_SANDBOX_ACTION_NAME, typeof(SandboxExplorerCommands));
            DisconnectFromRepository = new RoutedUICommand(SandboxConstants.DISCONNECT_FROM_REPOSITORY_ACTION, SandboxConstants.DISCONNECT_FROM_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            JazzProperties = new RoutedUICommand(SandboxConstants.JAZZ_PROPERTIES_ACTION, SandboxConstants.JAZZ_PROPERTIES_ACTION_NAME, typeof(SandboxExplorerCommands));
            Lock = new RoutedUICommand(SandboxConstants.LOCK_ACTION, SandboxConstants.LOCK_ACTION_NAME, typeof(SandboxExplorerCommands));
            MoveInRepository = new RoutedUICommand(SandboxConstants.MOVE_IN_REPOSITORY_ACTION, SandboxConstants.MOVE_IN_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            // A command separate from MoveInRepository, so a binding for one does not handle the
            // other.
            MoveTopLevelInRepository = new RoutedUICommand(SandboxConstants.MOVE_TOP_LEVEL_IN_REPOSITORY_ACTION, SandboxConstants.MOVE_TOP_LEVEL_IN_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            OpenInWindowsExplorer = new RoutedUICommand(SandboxConstants.OPEN_IN_WINDOWS_EXPLORER_ACTION, SandboxConstants.OPEN_IN_WINDOWS_EXPLORER_ACTION_NAME, typeof(SandboxExplorerCommands));
            // The property is named Refresh, but its text and name come from the
            // REFRESH_FILE_OR_FOLDER constants.
            Refresh = new RoutedUICommand(SandboxConstants.REFRESH_FILE_OR_FOLDER_ACTION, SandboxConstants.REFRESH_FILE_OR_FOLDER_ACTION_NAME, typeof(SandboxExplorerCommands));
            RemoveFromIgnore = new RoutedUICommand(SandboxConstants.REMOVE_FROM_IGNORE_ACTION, SandboxConstants.REMOVE_FROM_IGNORE_ACTION_NAME, typeof(SandboxExplorerCommands));
            RenameInRepository = new RoutedUICommand(SandboxConstants.RENAME_IN_REPOSITORY_ACTION, SandboxConstants.RENAME_IN_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            ShareInRepository = new RoutedUICommand(SandboxConstants.SHARE_IN_REPOSITORY_ACTION, SandboxConstants.SHARE_IN_REPOSITORY_ACTION_NAME, typeof(SandboxExplorerCommands));
            // Owned by SandboxExplorerCommands, so this is a different object from
            // ApplicationCommands.Undo and is matched only by bindings made for this one.
            Undo = new RoutedUICommand(SandboxConstants.UNDO_ACTION, SandboxConstants.UNDO_ACTION_NAME, typeof(SandboxExplorerCommands));
            Unlock = new RoutedUICommand(SandboxConstants.UNLOCK_ACTION, SandboxConstants.UNLOCK_ACTION_NAME, typeof(SandboxExplorerCommands));
        }

        /// <summary>
        /// The setters are private, so only the static constructor assigns these. Replacing an
        /// instance later would leave bindings that were already made attached to the old object.
        /// </summary>
        public static RoutedUICommand AddToIgnore { get; private set; }
        public static RoutedUICommand CheckIn { get; private set; }
        public static RoutedUICommand CompareWithPrevious { get; private set; }
        public static RoutedUICommand DeleteFromRepository { get; private set; }
        public static RoutedUICommand DeleteFromSandbox { get; private set; }
        public static RoutedUICommand DisconnectFromRepository { get; private set; }
        public static RoutedUICommand JazzProperties { get; private set; }
        public static RoutedUICommand Lock { get; private set; }
        public static RoutedUICommand MoveInRepository { get; private set; }
        public static RoutedUICommand MoveTopLevelInRepository { get; private set; }
        public static RoutedUICommand OpenInWindowsExplorer { get; private set; }
        public static RoutedUICommand Refresh { get; private set; }
        public static RoutedUICommand RemoveFromIgnore { get; private set; }
        public static RoutedUICommand RenameInRepository { get; private set; }
        public static RoutedUICommand ShareInRepository { get; private set; }
        public static RoutedUICommand Undo { get; private set; }
        public static RoutedUICommand Unlock { get; private set; }
    }
}
