/*
 * Gathers the full file-system paths of the sandbox items selected in a CustomTreeView and passes
 * them in one batch to LockUnlockUtility.LockResources when the Lock command executes. The base
 * CommandHandler is bound to SandboxExplorerCommands.Lock in the constructor. The copy file area
 * path is read from SyncCache once, at construction, and its only use is to fill in the failure
 * message.
 */
using System.Windows;
using System.Windows.Input;
using System.IO;

using System.Collections.Generic;

using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{		
    /// <summary>command Handler for lock sandbox items command</summary>
    class LockFromSandboxCommandHandler : CommandHandler
    {
        /// <summary>
        /// Copy file area path read once in the constructor, so a later change in SyncCache does
        /// not reach ErrorMessage.
        /// </summary>
        private string sandbox;
        private System.Windows.Controls.TreeView parentTreeView;

        public LockFromSandboxCommandHandler(System.Windows.Controls.TreeView parentUI) : base(parentUI, SandboxExplorerCommands.Lock)
        {
            sandbox = com.ibm.team.filesystem.client.SyncCache.Instance.GetCopyFileArea();
            parentTreeView = parentUI;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            object parameter = e.Parameter;
            List<string> itemList = new List<string>();
            
            // When the parameter is not a CustomTreeView, nothing is collected and LockResources
            // is never called.
            if (parameter is CustomTreeView)
            {
                CustomTreeView treeView = (CustomTreeView)parameter;
                List<object> selectedTreeItems = treeView.GetSelectedItems();

                foreach (object item in selectedTreeItems)
                {
                    // Entries that are not SandboxTreeItem, or whose Handle is not a
                    // SandboxItemWrapper, are skipped without notice, so an empty list can still
                    // reach LockResources.
                    if (item is SandboxTreeItem)
                    {
                        SandboxTreeItem sandboxTreeItem = item as SandboxTreeItem;
                        object handle = sandboxTreeItem.Handle;
                        if (handle is SandboxItemWrapper)
                        {

                            // The wrapper's FileSystemInfo supplies FullName, an absolute path, so
                            // the lock call never depends on the tree's display text.
                            FileSystemInfo info = (handle as SandboxItemWrapper).Handle;
                            string fullName = info.FullName;
                            itemList.Add(fullName);
                        }
                    }
                }

                // Lock list
                LockUnlockUtility.LockResources(itemList);
            }
        }

        public override string ActionTitle
        {
            get { return "LockSandboxItem"; }
        }

        protected override string ErrorMessage
        {
            // The resource's placeholder is filled with the copy file area path captured in the
            // constructor.
            get { return string.Format(SandboxExplorerResources.LOCK_FAILED_MESSAGE, sandbox); }
        }
    }
}
