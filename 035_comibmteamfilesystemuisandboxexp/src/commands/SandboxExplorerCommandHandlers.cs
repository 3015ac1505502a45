/*
 * Provides factory methods that each build one sandbox explorer command handler for a given tree
 * view and hand back that handler's CommandBinding, so callers can register the binding on a
 * control. The handler object is not kept here, so the returned binding is the only reference
 * callers get. Handlers that read the tree's selection in their constructor, such as the explore
 * and open-in-explorer handlers, fix their target when the binding is created rather than when the
 * command runs. Most methods take a CustomTreeView, while the public refresh, rename and delete
 * factories accept any TreeView.
 */
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.filesystem.ui.sandboxexplorer.handlers;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.common;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.commands
{
    /// <summary>
    /// Stateless; each call creates a new handler, so calling a factory twice yields two
    /// independent bindings for the same command.
    /// </summary>
    public static class SandboxExplorerCommandHandlers
    {
        /// <summary>
        /// Accepts a plain TreeView, so it can serve trees that are not CustomTreeView instances.
        /// </summary>
        public static CommandBinding CreateRefreshFileOrFolderCommandBinding(TreeView selectedTreeView)
        {
            RefreshFileOrFolderCommandHandler handler = new RefreshFileOrFolderCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateMoveFileOrFolderCommandBinding(CustomTreeView selectedTreeView)
        {
            MoveFileOrFolderCommandHandler handler = new MoveFileOrFolderCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateRenameFileOrFolderCommandBinding(TreeView selectedTreeView)
        {
            RenameFileOrFolderCommandHandler handler = new RenameFileOrFolderCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        public static CommandBinding CreateDeleteFromSandboxCommandBinding(TreeView selectedTreeView)
        {
            DeleteFromSandboxCommandHandler handler = new DeleteFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// Despite the method name, the handler built here is a DeleteTopLevelFolderCommandHandler,
        /// distinct from the one used by CreateDeleteFromSandboxCommandBinding.
        /// </summary>
        public static CommandBinding CreateDeleteFileOrFolderCommandBinding(TreeView selectedTreeView)
        {
            DeleteTopLevelFolderCommandHandler handler = new DeleteTopLevelFolderCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// The internal factories below are callable only within this assembly and all require a
        /// CustomTreeView.
        /// </summary>
        internal static CommandBinding CreateMoveInRepositoryCommandBinding(CustomTreeView selectedTreeView)
        {
            MoveInRepositoryCommandHandler handler = new MoveInRepositoryCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateShareCommandBinding(CustomTreeView selectedTreeView)
        {
            ShareFromSandboxCommandHandler handler = new ShareFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateDisconnectCommandBinding(CustomTreeView selectedTreeView)
        {
            DisconnectFromSandboxCommandHandler handler = new DisconnectFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateLockCommandBinding(CustomTreeView selectedTreeView)
        {
            LockFromSandboxCommandHandler handler = new LockFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateUnlockCommandBinding(CustomTreeView selectedTreeView)
        {
            UnlockFromSandboxCommandHandler handler = new UnlockFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateCheckInCommandBinding(CustomTreeView selectedTreeView)
        {
            CheckInFromSandboxCommandHandler handler = new CheckInFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateUndoCommandBinding(CustomTreeView selectedTreeView)
        {
            UndoFromSandboxCommandHandler handler = new UndoFromSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateCompareWithPreviousCommandBinding(CustomTreeView selectedTreeView)
        {
            CompareWithPreviousInSandboxICommandHandler handler = new CompareWithPreviousInSandboxICommandHandler(selectedTreeView);
            return handler.Binding;
        }

        /// <summary>
        /// The only factory that passes the command explicitly; that handler's constructor also
        /// reads the tree's current SelectedItem, so a TreeItem must be selected when this is
        /// called.
        /// </summary>
        internal static CommandBinding CreateOpenInWindowsExplorerCommandBinding(CustomTreeView selectedTreeView)
        {
            OpenInWindowsExplorerCommandHandler handler = new OpenInWindowsExplorerCommandHandler(selectedTreeView, SandboxExplorerCommands.OpenInWindowsExplorer);
            return handler.Binding;
        }

        /// <summary>
        /// Adding to and removing from the ignore list use separate handler types, each bound to
        /// its own command.
        /// </summary>
        internal static CommandBinding CreateAddToIgnoreListCommandBinding(CustomTreeView selectedTreeView)
        {
			AddToIgnoreListSandboxCommandHandler handler = new AddToIgnoreListSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }

        internal static CommandBinding CreateJazzPropertiesCommandBinding(CustomTreeView selectedTreeView)
        {
            JazzPropertiesCommandHandler handler = new JazzPropertiesCommandHandler(selectedTreeView);
            return handler.Binding;
        }

		internal static CommandBinding CreateRemoveFromIgnoreListCommandBinding(CustomTreeView selectedTreeView)
        {
			RemoveFromIgnoreListSandboxCommandHandler handler = new RemoveFromIgnoreListSandboxCommandHandler(selectedTreeView);
            return handler.Binding;
        }
    }
}
