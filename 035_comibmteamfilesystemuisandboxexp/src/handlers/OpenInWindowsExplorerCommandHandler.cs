/*
 * Opens Windows Explorer on the folder behind the tree's selection. The constructor resolves the
 * folder once: a SandboxWorkingCopy gives its DisplayName, and a SandboxItemWrapper gives the full
 * name of its file system item. PerformExecute then starts explorer.exe with that path, so the
 * target is fixed when the binding is created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.filesystem.common;
using System.Diagnostics;
using com.ibm.team.scm.ui.util;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class OpenInWindowsExplorerCommandHandler : CommandHandler
    {
        private TreeView parent;

        /// <summary>
        /// Stays null when the selected handle is neither of the two recognized types.
        /// </summary>
        private String folder;

        public OpenInWindowsExplorerCommandHandler(TreeView parentUI, ICommand command) :
            base(parentUI, command)
        {
            parent = parentUI;

            // Requires a selected TreeItem; a null selection would fail on item.Handle.
            TreeItem item = (TreeItem)parent.SelectedItem;
            if (item.Handle is SandboxWorkingCopy)
            {
                SandboxWorkingCopy sandbox = item.Handle as SandboxWorkingCopy;
                folder = sandbox.DisplayName;
            }
            else if (item.Handle is SandboxItemWrapper)
            {
                SandboxItemWrapper wrapper = item.Handle as SandboxItemWrapper;
                folder = wrapper.Handle.FullName;
            }
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Quoting keeps a path with spaces as a single argument, for example C:\My Sandbox
            // becomes "C:\My Sandbox".
            Process.Start("explorer.exe", "\"" + folder + "\"");
        }

        public override String ActionTitle
        {
            get
            {
                return "OpenInWinExplorer";
            }
        }

        protected override string ErrorMessage
        {
            get { return String.Format(SandboxExplorerResources.OPEN_IN_WINDOWS_EXPLORER_FAILED_MESSAGE, folder); }
        }
    }
}
