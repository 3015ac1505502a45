/*
 * Compares a sandbox item with its previous version. The item is fixed when the handler is built.
 * The tree's selected item at that moment is cast to TreeItem, and if its handle is a
 * SandboxItemWrapper, the wrapped item's full path is stored. Execute ignores its command
 * parameter and passes the stored path to CompareWithUtility.
 */
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class CompareWithPreviousInSandboxICommandHandler : CommandHandler
    {


        string sandbox = null;
        TreeView parent;
        SandboxItemWrapper wrapper=null;
        string fileOrFolderFullName=null;

        

        public CompareWithPreviousInSandboxICommandHandler(TreeView parentUI) : base(parentUI, SandboxExplorerCommands.CompareWithPrevious)
        {
            parent=parentUI;
        

            // The handler must be constructed while a TreeItem is selected. The cast throws for
            // any other kind of selected object.
            TreeItem treeItem = (TreeItem)parent.SelectedItem;
             if (treeItem.Handle is SandboxItemWrapper)
            {
                this.wrapper = treeItem.Handle as SandboxItemWrapper;
                this.fileOrFolderFullName = this.wrapper.Handle.FullName;
            }

            this.sandbox = SyncCache.Instance.GetCopyFileArea();
        }

        


        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {

           

          // This path stays null when the construction-time selection held no SandboxItemWrapper.
          // Execute is then a no-op.
          if (fileOrFolderFullName != null)
            {
                  
              CompareWithUtility.Compare(fileOrFolderFullName);
            }
        }
        public override string ActionTitle
        {
            get { return "CompareWithPreviousSandboxItem"; }
        }


        protected override string ErrorMessage
        {
            get { return CommonMessages.ERROR_EXECUTING_OPERATION_MESSAGE; }
        }

    }
}
