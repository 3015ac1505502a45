/*
 * Checks in the files and folders selected in the sandbox explorer tree. The constructor reads the
 * copy file area from SyncCache once, so an existing handler keeps that value even if the current
 * sandbox changes later. Execute needs a CustomTreeView as its command parameter. It collects the
 * full path of every selected SandboxTreeItem whose handle wraps a file system item. It then looks
 * up the share root of the first path and passes the sandbox, that root and all the paths to
 * CheckinUndoUtility.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    class CheckInFromSandboxCommandHandler : CommandHandler
    {


        /// <summary>
        /// Copy file area path, fixed at construction. It is the first argument of the check-in
        /// call.
        /// </summary>
        string sandbox = null;
        TreeView parentTreeView;

        

        public CheckInFromSandboxCommandHandler(TreeView parentUI) : base(parentUI, SandboxExplorerCommands.CheckIn)
        {


            this.sandbox = SyncCache.Instance.GetCopyFileArea();

            
            parentTreeView=parentUI;
        }

        
    
    
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {

            object obj = e.Parameter;

            List<String> itemList=new List<String>();

            // Any other parameter type makes execute return without doing anything.
            if (obj is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)obj;

                List<object> itemsList = tree.GetSelectedItems();

                

                foreach (object selected in itemsList)
                {

                    // Selected entries that are not sandbox tree items, or whose handle does not
                    // wrap a file system item, are skipped without notice. A mixed selection
                    // therefore checks in only the wrapped items.
                    if (selected is SandboxTreeItem)
                    {

                        SandboxTreeItem item = selected as SandboxTreeItem;
                        object objectHandle = item.Handle;
                        if (objectHandle is SandboxItemWrapper)
                        {

                            System.IO.FileSystemInfo fileSystemInfo = (objectHandle as SandboxItemWrapper).Handle;
                            string path = fileSystemInfo.FullName;
                            itemList.Add(path);
                        }

                    }

                }

                
                // The share root comes from the first selected item only, so all items are assumed
                // to share it; an empty selection does nothing.
                if (itemList.Count == 0)
                {
                    return;
                }
                string shareRoot = SandboxUtil.GetShareRoot(itemList[0]);
                // A plain check-in: the explorer asks for no comment.
                CheckinUndoUtility.CheckIn(sandbox,shareRoot, itemList.ToArray(), new com.ibm.team.scm.ui.operationparms.ChangeSetCheckinParms(false)); 
            }
        }
        /// <summary>
        /// A literal string returned as is; it does not come from the resources.
        /// </summary>
        public override string ActionTitle
        {
            get { return "CheckInSandboxItem"; }
        }


        protected override string ErrorMessage
        {
            // String.Format is called with no arguments, so the shared error message comes back
            // unchanged unless it holds brace sequences.
            get { return String.Format(CommonMessages.ERROR_EXECUTING_OPERATION_MESSAGE); }
        }

    }
}
