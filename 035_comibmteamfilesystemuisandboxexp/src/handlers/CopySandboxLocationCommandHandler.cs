/*
 * Copies the display name of a sandbox to the clipboard as plain text. The constructor reads the
 * tree's current selection and keeps it only when its handle is a SandboxWorkingCopy. Execute and
 * ErrorMessage both read that stored working copy. The handler therefore needs a sandbox node
 * selected when it is created.
 */
using System;
using System.ComponentModel;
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
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.io;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
    class CopySandboxLocationCommandHandler : CommandHandler
    {

        TreeView parent = null;
        SandboxWorkingCopy sandbox = null;

        public CopySandboxLocationCommandHandler(TreeView parentUI)
            : base(parentUI, SandboxCommands.CopySandboxLocation)
        {
            parent = parentUI;
            // The selection is read once here. Later selection changes do not retarget this
            // handler.
            TreeItem treeItem = (TreeItem)parent.SelectedItem;
            if (treeItem.Handle is SandboxWorkingCopy)
            {
                this.sandbox = treeItem.Handle as SandboxWorkingCopy;

            }

        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            
            // The DisplayName is what gets copied as the sandbox location.
            ClipboardUtils.CopyToClipboardAsText(sandbox.DisplayName);

        }
        public override string ActionTitle
        {
            get { return "CopySandboxLocation"; }
        }


        protected override string ErrorMessage
        {
            // The display name fills the first placeholder of the failure message.
            get { return String.Format(SandboxExplorerResources.COPY_SANDBOX_LOCATON_FAILED_MESSAGE, sandbox.DisplayName); }
        }

    }
}
