/*
 * Marks Pending Changes tree items related to files with build errors and shows or hides a
 * build-error message on the control. Deorate starts Run through an OperationRunner with a hidden
 * progress viewer. Run resolves the file entries into file and component item ids through
 * FilesystemClient, then walks the tree three times: clearing old marks, counting errors into
 * BuildErrorCount, and painting items with a non-zero count. RunCompleted turns Run's Boolean into
 * showing or hiding the message. Items of type PATCH, INCOMING and SUSPENDED, together with their
 * subtrees, are skipped by every pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.core
{
    public class DecorateBuildErrors
    {
		/// <summary>
		/// Opaque red in ARGB hex form, assigned to DisplayNameColor.
		/// </summary>
		private const string COLOR_BUILD_ERROR = "#FFFF0000";

		private readonly PendingChangesControl control;
        /// <summary>
        /// Entries passed as one array to GetResourceProperties; null or empty means there is
        /// nothing to decorate.
        /// </summary>
        private readonly List<String> erroneousFiles;
        private readonly TreeItem treeItemRoots;
		/// <summary>
		/// Set only when a COMPONENT item matches in UpdateNodes, so Run returns true only when the
		/// component of an erroneous file appears in the tree.
		/// </summary>
		private bool errorFound;

		public DecorateBuildErrors(PendingChangesControl control, List<String> erroneousFiles, TreeItem treeItemRoots)
		{
			this.control = control;
			this.erroneousFiles = erroneousFiles;
			this.treeItemRoots = treeItemRoots;
		}

        /// <summary>
        /// Get info about erroneous files and decorate the view if needed.
        /// </summary>
        public void Deorate()
        {
			RTCTrace.Msg(TraceLevel.Info, "Executing DecorateBuildErrors.Deorate()...");

            // Reset on each call so a result from an earlier run does not carry into this one.
            errorFound = false;

			var runner = new OperationRunner<object, Boolean>(new HiddenProgressViewer());

            runner.Run(Run, null, RunCompleted);
        }

		public void Clear()
		{
			RTCTrace.Msg(TraceLevel.Info, "Executing DecorateBuildErrors.Clear()...");

			ClearNodes(treeItemRoots);
			// Queued on the control's dispatcher, so the message is hidden on its UI thread
			// whichever thread calls Clear, including from Run.
			control.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(control.HideInformationMessage));
		}

        /// <summary>
        /// Get info about erroneous files and decorate the view if needed.
        /// </summary>
        /// <param name="monitor">Progress monitor.</param>
        /// <returns>True, if erroneous files exist in the view; false, otherwise.</returns>
        private bool Run(Object input, IProgressMonitor monitor)
        {
			var componentIds = new HashSet<String>();
			var fileIds = new HashSet<String>();

            // Any erroneous file?
			if (erroneousFiles == null || erroneousFiles.Count == 0)
			{
				Clear();
				return false;
			}

			var copyArea = SyncCache.Instance.GetCopyFileArea();

            // Any workspace?
			if (String.IsNullOrEmpty(copyArea))
			{
				Clear();
				return false;
			}

			var propertiesArray = FilesystemClient.DefaultInstance.GetResourceProperties(copyArea, erroneousFiles.ToArray(), false, monitor);

            // Failed to get the properties at the time the handler is used, or in between
			if (propertiesArray == null)
			{
				Clear();
				return false;
			}

			// Mark ids
			foreach (var propertiesDTO in propertiesArray)
			{
                // Every returned file id is collected; a component id is collected only when the
                // file has Share information.
                fileIds.Add(propertiesDTO.ItemId);
				if (propertiesDTO.Share != null)
				{
                    componentIds.Add(propertiesDTO.Share.ComponentItemId);
				}
			}

            // Set color and overlay after checking them in the sync view
			ClearNodes(treeItemRoots);
			UpdateNodes(treeItemRoots, componentIds, fileIds);

            // Final painting
			DecorateNodes(treeItemRoots);

            return errorFound;
        }

		/// <summary>
		/// Identify the dirty items in the Pending Changes view.
		/// </summary>
		/// <param name="node">Tree item root to start.</param>
		/// <param name="componentIds">ids of components with errors.</param>
		/// <param name="fileIds">ids of files with errors.</param>
		private void UpdateNodes(TreeItem node, HashSet<String> componentIds, HashSet<String> fileIds)
		{
			foreach (var treeItem in node)
			{
                if (treeItem.Type == TreeItemType.PATCH  ||
                    treeItem.Type == TreeItemType.INCOMING  ||
                    treeItem.Type == TreeItemType.SUSPENDED)
                {
                    // continue also skips the recursive call below, so nothing under these items
                    // is counted.
                    continue;
                }

                if (treeItem.Type == TreeItemType.COMPONENT)
                {
					var compDTO = treeItem.Handle as ComponentSyncDTO;

					if (compDTO != null && componentIds.Contains(compDTO.ComponentItemId))
					{
						treeItem.BuildErrorCount += 1;
						errorFound = true;
					}
				}
                else if (treeItem.Type == TreeItemType.LOCALCHANGE)
                {
                    var localChangeDto = treeItem.Handle as LocalChangeSyncDTO;

                    // A local change counts only when its target file is also in an outgoing
                    // change set of its component, either a current one or one in an outgoing
                    // baseline.
                    if (localChangeDto != null && fileIds.Contains(localChangeDto.TargetVersionableItemId))
                    {
						var compoDTO = treeItem.FindHandleOfType<ComponentSyncDTO>();


						if (compoDTO != null && FoundInOutgoingChangeSets(compoDTO, localChangeDto.TargetVersionableItemId))
						{
							// Increments the item and each ancestor up to, but not including, the
							// COMPONENT, so the loop relies on such an ancestor existing. A file
							// under one folder adds 1 to the file and 1 to the folder; a folder
							// holding two erroneous files reaches 2.
							var sibling = treeItem;
							while (sibling.Type != TreeItemType.COMPONENT)
							{
								sibling.BuildErrorCount += 1;
								sibling = sibling.Parent;
							}
						}
					}
				}
				else if (treeItem.Type == TreeItemType.CHANGE_OUTGOING)
				{
					var changeGrp  = treeItem.Handle as ChangeSyncDTO;

					if (changeGrp != null && fileIds.Contains(changeGrp.VersionableItemId))
					{
							var sibling = treeItem;
							while (sibling.Type != TreeItemType.COMPONENT)
							{
								sibling.BuildErrorCount += 1;
								sibling = sibling.Parent;
							}
					}
				}

				// Recursion comes after the item's own handling, so every non-skipped item at
				// every depth is examined.
				UpdateNodes(treeItem, componentIds, fileIds);
			}
		}

		private void DecorateNodes(TreeItem node)
		{
			foreach (var treeItem in node)
			{
                if (treeItem.Type == TreeItemType.PATCH  ||
                    treeItem.Type == TreeItemType.INCOMING  ||
                    treeItem.Type == TreeItemType.SUSPENDED)
                {
                    continue;
                }

				// Any count above zero paints the name red; only components also get the error
				// overlay.
				if (treeItem.BuildErrorCount > 0)
				{
					treeItem.DisplayNameColor = COLOR_BUILD_ERROR;

					if (treeItem.Type == TreeItemType.COMPONENT)
					{
						treeItem.Overlay4 = "images\\error_ovr.gif";
					}
				}

				DecorateNodes(treeItem);
			}
		}

		private static void ClearNodes(TreeItem node)
		{
			foreach (var treeItem in node)
			{
                if (treeItem.Type == TreeItemType.PATCH  ||
                    treeItem.Type == TreeItemType.INCOMING  ||
                    treeItem.Type == TreeItemType.SUSPENDED)
                {
                    continue;
                }

				treeItem.BuildErrorCount = 0;
				// Restores each item's own default rather than a fixed color.
				treeItem.DisplayNameColor = treeItem.DefaultDisplayNameColor;

				if (treeItem.Type == TreeItemType.COMPONENT)
				{
					treeItem.Overlay4 = null;
				}

				ClearNodes(treeItem);
			}
		}

		/// <summary>
		/// Checks the current outgoing change sets first, then those of each outgoing baseline, and
		/// stops at the first hit.
		/// </summary>
		private bool FoundInOutgoingChangeSets(ComponentSyncDTO compoDTO, string fileItemId)
		{
			bool found = false;

			// Currently outgoing
			if (compoDTO.OutgoingChangeSetsAfterBasis != null)
			{
				found = FoundInOutgoingChangeSets(compoDTO.OutgoingChangeSetsAfterBasis, fileItemId);
			}

			// Was outgoing in the past
			if (!found && compoDTO.OutgoingBaselines != null)
			{
				foreach (var baseDto in compoDTO.OutgoingBaselines)
				{
					if (baseDto.ChangeSets != null)
					{
						found = FoundInOutgoingChangeSets(baseDto.ChangeSets, fileItemId);
					}

					if (found)
					{
						break;
					}
				}
			}

			return found;
		}

		private static bool FoundInOutgoingChangeSets(ChangeSetSyncDTO[] csDTOs, string fileItemId)
		{
			bool found = false;

			foreach (var csDTO in csDTOs)
			{
				if (csDTO.Changes != null)
				{
					foreach (var changeFolder in csDTO.Changes)
					{
						if (changeFolder.Changes != null)
						{
							foreach (var change in changeFolder.Changes)
							{
								// The string overload of String.Equals compares ordinally; a match
								// breaks out of all three nested loops.
								if (String.Equals(change.VersionableItemId, fileItemId))
								{
									found = true;
									break;
								}
							}

							if (found)
							{
								break;
							}
						}
					}

					if (found)
					{
						break;
					}
				}
			}

			return found;
		}

		private void RunCompleted(object input, bool result, bool isCancelled, Exception error)
        {
			// A cancelled run leaves the message as it was, and an error is only logged.
			if (isCancelled)
			{
				return;
			}

            if (error != null)
            {
				RTCTrace.Msg(TraceLevel.Error, "Error while decorating Pending Changes view for build errors.\n" + error);
                return;
            }

			if (result)
            {
				// Error found
				control.ShowBuildErrorInformationMessage();
			}
            else
            {
                // No error found
				control.HideInformationMessage();
			}
        }
    }
}
