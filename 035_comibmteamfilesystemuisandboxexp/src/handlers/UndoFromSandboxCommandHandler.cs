/*
 * Undoes changes on the items selected in the sandbox explorer. PerformExecute keeps only items
 * whose cached sync info marks them Unresolved and gathers their file ids and paths. It then
 * derives the share root from the first selected item and passes everything to
 * CheckinUndoUtility.Undo, together with the sandbox read at construction.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class UndoFromSandboxCommandHandler : CommandHandler
    {
        public override string ActionTitle
        {
            get { return "UndoSandboxItem"; }
        }      

        protected override string ErrorMessage
        {
            get { return string.Format(CommonMessages.ERROR_EXECUTING_OPERATION_MESSAGE); }
        }

        private string sandbox;

        private TreeView parentTreeView;
        
        public UndoFromSandboxCommandHandler(TreeView parentUI) : base(parentUI, SandboxExplorerCommands.Undo)
        {
            // Captured once; later changes of the current copy file area are not seen by this
            // handler.
            sandbox = SyncCache.Instance.GetCopyFileArea();
            parentTreeView = parentUI;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var arg = e.Parameter;
            List<string> fileIdsList = new List<string>();
            List<string> pathsTobeUndone = new List<string>();
            // Nothing happens unless the command parameter is a CustomTreeView.
            if (arg is CustomTreeView)
            {
               
                CustomTreeView selectedTreeView = (CustomTreeView)arg;
                List<Object> selectedItems = selectedTreeView.GetSelectedItems();

                foreach (var selectedItem in selectedItems)
                {
                    if (selectedItem is SandboxTreeItem)
                    {
                        SandboxTreeItem item = selectedItem as SandboxTreeItem;
                        var handle = item.Handle;

                        if (handle is SandboxItemWrapper)
                        {
                            var sandboxItem = (handle as SandboxItemWrapper);                           
                            var id =  sandboxItem.FileId;

                            // Sync info is looked up by full path, and items with no cached entry
                            // or not marked Unresolved are skipped. With two files selected and
                            // only one unresolved, only that one's id and path are passed.
                            var sandboxItemSyncInfo = SandboxInformatonCache.DefaultInstance.GetSandboxItemSyncInfo((handle as SandboxItemWrapper).Handle.FullName);

                            if (sandboxItemSyncInfo != null && sandboxItemSyncInfo.Unresolved)
                            {
                                fileIdsList.Add(id);

                                var wrappedItem = sandboxItem.Handle;
                                if (wrappedItem != null)
                                {
                                    pathsTobeUndone.Add(wrappedItem.FullName);
                                }
                            }
                        }
                    }
                }

                // The share root comes from the first selected item only; nothing is undone
                // unless it is a SandboxTreeItem.
                var selectedTreeItem = selectedItems.Count > 0 ? selectedItems[0] as SandboxTreeItem : null;
                if (selectedTreeItem == null)
                {
                    return;
                }
                var handleOnItem = selectedTreeItem.Handle;

                 if (handleOnItem  is SandboxItemWrapper)
                        {
                           
                            var item = handleOnItem  as SandboxItemWrapper;
                            var fileInfo= item.Handle;
                            string path = fileInfo.FullName;
                            // Undo is called whenever the first item qualifies, even when no
                            // selected item was unresolved and both lists are empty; if its handle
                            // is not a SandboxItemWrapper, nothing is undone.
                            string shareRoot = SandboxUtil.GetShareRoot(path);
                            CheckinUndoUtility.Undo(sandbox, shareRoot , pathsTobeUndone, fileIdsList);
                 }
            }
        }
    }
}
