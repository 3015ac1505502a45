/*
 * Handles the properties command for the sandbox explorer tree. When the command parameter is a
 * CustomTreeView, it collects the full file-system paths of the selected sandbox items and passes
 * them to the event mediator's properties event, leaving any display to that event's subscribers.
 * Selected entries that are not SandboxTreeItems wrapping a SandboxItemWrapper are skipped, so the
 * path list may be empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.common;
using System.Windows.Controls;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.status;
using System.Windows;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.ui.sandboxexplorer.events;
using com.ibm.team.filesystem.common.wrappers;
using System.IO;
using com.ibm.team.filesystem.client;
using com.ibm.team.repository.client;
using com.ibm.team.repository.service;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class JazzPropertiesCommandHandler : CommandHandler
    {
        private String sandbox;
        private TreeView parentTreeView;

        public JazzPropertiesCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxExplorerCommands.JazzProperties)
        {
            // Read once when the handler is built, so this field does not follow later changes to
            // the copy file area.
            sandbox = SyncCache.Instance.GetCopyFileArea();
            this.parentTreeView = parentUI;
        }

        protected override void PerformExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            Object obj = e.Parameter;

            // For any other parameter type the command does nothing.
            if (obj is CustomTreeView)
            {
                CustomTreeView tree = (CustomTreeView)obj;
                List<Object> selectedItems = tree.GetSelectedItems();
                IList<string> fileNames = new List<string>();

                foreach (Object selectedItem in selectedItems){
                    // Nodes of other kinds in a mixed selection are ignored, not reported.
                    if (selectedItem is SandboxTreeItem)
                    {
                        SandboxTreeItem item = (SandboxTreeItem)selectedItem;
                        Object bindingHandle = item.Handle;
                        if (bindingHandle is SandboxItemWrapper)
                        {
                            FileSystemInfo info = (bindingHandle as SandboxItemWrapper).Handle;
                            string bindingPath = info.FullName;
                            fileNames.Add(bindingPath);
                        }
                    }
                }
                // The event is raised even with an empty list, for example when only non-sandbox
                // nodes were selected.
                SandboxExplorerEventMediator.DefaultInstance.OnJazzProperties(this, fileNames);
            }
        }

        public override string ActionTitle
        {
            get { return SandboxConstants.JAZZ_PROPERTIES_ACTION_NAME; }
        }
        protected override String ErrorMessage
        {
            // An empty argument array is passed, so no values are substituted into the resource
            // text.
            get { return String.Format(SandboxExplorerResources.JAZZ_PROPERTIES_ERROR, new object[] { }); }
        }
    }
}
