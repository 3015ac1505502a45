/*
 * Collects the absolute paths of the selected sandbox items from a CustomTreeView and hands them
 * together to LockUnlockUtility.UnlockResources when the Unlock command executes. The constructor
 * binds the base CommandHandler to SandboxExplorerCommands.Unlock. It also reads the copy file
 * area from SyncCache once, but ErrorMessage does not use that value.
 */
using System.Windows;
using System.Windows.Input;

using System.Collections.Generic;
using System.IO;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{		
    /// <summary>command Handler for unlock sandbox items command</summary>
    class UnlockFromSandboxCommandHandler : CommandHandler
    {
        /// <summary>
        /// Read only in the constructor; the unlock failure message is formatted without it.
        /// </summary>
        private string sandbox;
        private System.Windows.Controls.TreeView parentTreeView;

        public UnlockFromSandboxCommandHandler(System.Windows.Controls.TreeView parentUI) : base(parentUI, SandboxExplorerCommands.Unlock)
        {
            sandbox = com.ibm.team.filesystem.client.SyncCache.Instance.GetCopyFileArea();
            parentTreeView = parentUI;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            object parameter = e.Parameter;
            List<string> itemList = new List<string>();
            // Without a CustomTreeView parameter the command does nothing and UnlockResources is
            // not reached.
            if (parameter is CustomTreeView)
            {
                CustomTreeView treeView = (CustomTreeView)parameter;
                List<object> selectedTreeItems = treeView.GetSelectedItems();

                foreach (object item in selectedTreeItems)
                {
                    // Only SandboxTreeItem entries wrapping a SandboxItemWrapper contribute a
                    // path; any other selection is ignored, which can leave the list empty.
                    if (item is SandboxTreeItem)
                    {
                        SandboxTreeItem sandboxTreeItem = item as SandboxTreeItem;
                        object handle = sandboxTreeItem.Handle;
                        if (handle is SandboxItemWrapper)
                        {

                            // FullName gives the absolute path of the wrapped file or directory,
                            // which is what the unlock utility receives.
                            FileSystemInfo info = (handle as SandboxItemWrapper).Handle;
                            string fullName = info.FullName;
                            itemList.Add(fullName);
                        }
                    }
                }

                // Unlock list
                LockUnlockUtility.UnlockResources(itemList);
            }
        }

        public override string ActionTitle
        {
            get { return "UnlockSandboxItem"; }
        }

        protected override string ErrorMessage
        {
            // With no format arguments, any braces in the resource text must be escaped, or
            // string.Format throws FormatException.
            get { return string.Format(SandboxExplorerResources.UNLOCK_FAILED_MESSAGE); }
        }
    }
}
