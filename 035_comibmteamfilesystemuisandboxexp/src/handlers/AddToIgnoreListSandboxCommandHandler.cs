/*
 * Adds the sandbox items selected in a CustomTreeView to the ignore list. Execution collects the
 * full paths of selected items backed by SandboxItemWrapper, derives the share root from the first
 * path, and passes sandbox, share root and paths to IgnoreUnignoreUtility.Ignore. The sandbox path
 * is read from SyncCache when the handler is constructed and is also used in the error message.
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
using com.ibm.team.scm.ui.util;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using System.IO;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers
{
	public class AddToIgnoreListSandboxCommandHandler : CommandHandler
	{
		private String sandbox;

		private TreeView parentTreeView;

		public AddToIgnoreListSandboxCommandHandler(TreeView parentUI) :
            base(parentUI, SandboxExplorerCommands.AddToIgnore)
		{
			// Captured once, so a later change of the current copy file area is not seen by this
			// handler.
			this.sandbox = SyncCache.Instance.GetCopyFileArea();
			this.parentTreeView = parentUI;
		}

		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
		{
			Object param = e.Parameter;
			List<string> pathList = new List<string>();
			// The tree comes from the command parameter, not from the constructor's tree; any
			// other parameter type makes execution do nothing.
			if (param is CustomTreeView)
			{
				CustomTreeView tree = (CustomTreeView)param;
				List<object> selectedItems = tree.GetSelectedItems();
				foreach (object selectedItem in selectedItems)
				{
					// Items that are not SandboxTreeItem or lack a SandboxItemWrapper handle are
					// silently skipped.
					if (selectedItem is SandboxTreeItem)
					{
						SandboxTreeItem selectedTreeItem = selectedItem as SandboxTreeItem;
						object handle = selectedTreeItem.Handle;
						if (handle is SandboxItemWrapper)
						{
							FileSystemInfo sandboxItem = (handle as SandboxItemWrapper).Handle;
							String path = sandboxItem.FullName;
							pathList.Add(path);
						}
					}
				}
				// The share root is taken from the first path only, so every selected path is
				// assumed to be under that same share; if nothing qualified, nothing is done.
				if (pathList.Count == 0)
				{
					return;
				}
				String shareRoot = SandboxUtil.GetShareRoot(pathList[0]);
				IgnoreUnignoreUtility.Ignore(sandbox, shareRoot, pathList);
			}

		}

		public override String ActionTitle
		{
			get
			{
				return SandboxConstants.ADD_TO_IGNORE_ACTION;
			}
		}

		protected override string ErrorMessage
		{
			// The message is formatted with the sandbox path captured at construction.
			get { return String.Format(@SandboxExplorerResources.ADD_TO_IGNORE_FAILED_MESSAGE, sandbox); }
		}
	}
}
