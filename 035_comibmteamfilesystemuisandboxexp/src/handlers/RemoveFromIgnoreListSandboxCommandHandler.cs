/*
 * Removes the items selected in the Share Explorer tree from the ignore list. The command
 * parameter must be a CustomTreeView; the full paths of its selected sandbox items are collected
 * and passed in one call to IgnoreUnignoreUtility for the sandbox captured at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.sandboxexplorer.commands;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;

using com.ibm.team.scm.ui;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.handlers {

	/// <summary>
	/// This class handles the "Remove From Ignore" request from the Share Explorer.
	/// </summary>
	public class RemoveFromIgnoreListSandboxCommandHandler : CommandHandler {
		private string sandbox;
		private TreeView parentTreeView;

		public RemoveFromIgnoreListSandboxCommandHandler(TreeView parentUI)
			: base(parentUI, SandboxExplorerCommands.RemoveFromIgnore) {
			this.sandbox = SyncCache.Instance.GetCopyFileArea();
			this.parentTreeView = parentUI;
		}

		protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e) {
			object handle = e.Parameter;

			List<string> itemsToRemoveFromIgnore = new List<string>();

			// Any other parameter type, including null, makes the command do nothing.
			if(handle is CustomTreeView) {
				CustomTreeView tv = (CustomTreeView)handle;
				List<object> selectedItems = tv.GetSelectedItems();
				foreach(object selectedItem in selectedItems) {
					// Selections that are not SandboxTreeItem objects wrapping a file system entry
					// are skipped silently.
					if(selectedItem is SandboxTreeItem) {
						SandboxTreeItem treeItem = selectedItem as SandboxTreeItem;
						object objhandle = treeItem.Handle;
						if(objhandle is SandboxItemWrapper) {
							FileSystemInfo wrapper = (objhandle as SandboxItemWrapper).Handle;
							string path = wrapper.FullName;
							itemsToRemoveFromIgnore.Add(path);
						}
					}
				}

				// The share root comes from the first path only, so every selected item is handled
				// under that one share; an empty list skips the call.
				if(itemsToRemoveFromIgnore.Count > 0) {
					string root = SandboxUtil.GetShareRoot(itemsToRemoveFromIgnore[0]);
					IgnoreUnignoreUtility.Unignore(sandbox, root, itemsToRemoveFromIgnore);
				}
			}
		}

		public override string ActionTitle {
			get {
				return SandboxConstants.REMOVE_FROM_IGNORE_ACTION;
			}
		}

		protected override string ErrorMessage {
			get {
				return String.Format(SandboxExplorerResources.REMOVE_FROM_IGNORE_FAILED_MESSAGE, sandbox);
			}
		}
	}
}
