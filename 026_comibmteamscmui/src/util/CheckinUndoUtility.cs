/*
 * Runs checkin, checkin to a change set, undo, change set comment editing and check-in-all through
 * an OperationRunner that shows a ProgressMonitorDialog. CheckIn, CheckinToAChangeset and Undo
 * follow one path. A background step fetches resource properties for the sandbox and share
 * directory, then a completion delegate drops cancelled runs, reports errors, stops on unshared
 * resources, validates the repository connection and acts only when the user is logged in. Comment
 * editing first runs a login operation, then a blocking, cancellable run that collects outgoing
 * change set info before prompting. Symbolic link warnings are built into one message list,
 * filtered by preferences, and shown in a modal dialog.
 */
namespace com.ibm.team.scm.ui.util {
    
    
    /// <summary>
    /// This is a utility class that wraps checkin, change set checkin and undo
    /// operations which can be run in a background thread and take up quite a
    /// bit of time.
    /// </summary>
    public class CheckinUndoUtility {
        
        /// <summary>
        /// Perform asynchronous checkin of specified files
        /// </summary>
        /// <param name="sandbox"></param>
        /// <param name="files"></param>
        public static void CheckIn(string sandbox, string sharedir, string[] files, com.ibm.team.scm.ui.operationparms.ChangeSetCheckinParms parms) {
            // The dialog has a null owner and the checkin title; it is handed to the runner, which
            // reports the background work's progress through it.
            com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog monitorDialog = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(null, com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE);
            // The runner is typed by the background step's input (sandbox and share directory) and
            // its result (the resource properties DTO).
            com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO> runner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>(monitorDialog);
            // Run takes three things: the work delegate run with a progress monitor, its input,
            // and a completion delegate that receives the input, the result, a cancelled flag and
            // any exception. The file list is not used until that completion delegate runs.
            runner.Run(
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>.RunWithProgress(FilesystemUtil.DoGetResourceProperties),
                new FilesystemUtil.GetResourcePropertiesArgs(sandbox, sharedir),
                delegate (FilesystemUtil.GetResourcePropertiesArgs args, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO properties, bool isCancelled, System.Exception error) {
                    // A cancelled property lookup ends the whole checkin with no message.
                    if (isCancelled)
                        return;
                    
                    // An out-of-sync workspace gets its own warning; any other failure goes to the
                    // generic handler with the resource-properties error text.
                    if (error != null) 
			        {
				        if (error is com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException) 
				        {
					        FilesystemUtil.WarnOutOfSyncWorkspaces(error as com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException);
				        }
				        else
				        {
					        com.ibm.team.foundation.ui.ExceptionHandler.Handle(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
				        }
				        // Returning here keeps the code below from reading properties after a
				        // failed lookup.
				        return;
			        }
			        
			        // Resources that are not shared end the operation with no message.
			        if (!properties.Shared)
        				return;
        				
			        // The repository URL is resolved from the share's repository id so the
			        // connection can be validated before checking in.
			        string repositoryUrl = com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
			        com.ibm.team.repository.common.ITeamRepository iRepo = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.ValidateRepositoryConnection(null, repositoryUrl);

			        // When the repository is not logged in, nothing is checked in and no message
			        // is shown here.
			        if (com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.IsRepoLoggedIn(iRepo)) {
				        // AskForCheckinComment chooses between the checkin that also prompts for a
				        // comment and the plain checkin; both get the sandbox and the original
				        // file list.
				        if (parms.AskForCheckinComment)
					        FilesystemUtil.CheckInChangesAndCommentWithProgress(sandbox, files);
				        else
					        FilesystemUtil.CheckInChangesWithProgress(sandbox, files);
			        }
                });
        }
        
        /// <summary>
        /// Perform asynchronous Checkin to a Changeset
        /// </summary>
        /// <param name="sandbox"></param>
        /// <param name="shareDir"></param>
        /// <param name="files"></param>
        /// <param name="changeSetItemId"></param>
        public static void CheckinToAChangeset(string sandbox, string shareDir, string[] files, string changeSetItemId, bool createNew, string oldComment, com.ibm.team.scm.ui.operationparms.ChangeSetCheckinParms parms) {
            // Same dialog and runner setup as CheckIn; only the completion delegate differs.
            com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog monitorDialog = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(null, com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO> runner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>(monitorDialog);
            
            runner.Run(
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>.RunWithProgress(FilesystemUtil.DoGetResourceProperties),
                new FilesystemUtil.GetResourcePropertiesArgs(sandbox, shareDir),
                delegate (FilesystemUtil.GetResourcePropertiesArgs args, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO dto, bool isCancelled, System.Exception e) {
                    // Cancellation, error handling and the shared check below follow the same
                    // rules as in CheckIn.
                    if (isCancelled)
        		        return;
        		    
        		    // Errors end the operation after being reported, so dto is never read when the
        		    // lookup failed.
        		    if (e != null) 
			        {
				        if (e is com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException) 
				        {
					        FilesystemUtil.WarnOutOfSyncWorkspaces(e as com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException);
				        }
				        else
				        {
					        com.ibm.team.foundation.ui.ExceptionHandler.Handle(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, e);
				        }
				        return;
			        }
			        
			        if (!dto.Shared)
				        return;
				        
			        // The repository is resolved and validated from the share's repository id
			        // before any change set work.
			        string repositoryUrl = com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.GetRepositoryUrl(dto.Share.RepositoryId);
			        com.ibm.team.repository.common.ITeamRepository iRepo = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.ValidateRepositoryConnection(null, repositoryUrl);
			        if (com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.IsRepoLoggedIn(iRepo)) {
				        // cs stays empty unless a comment is asked for, so with
				        // AskForCheckinComment false the checkin gets an empty comment.
				        System.String cs = string.Empty;
				        if (parms.AskForCheckinComment)
					        FilesystemUtil.GetChangeSetComment(((oldComment == null)? System.String.Empty: oldComment), out cs);
    				    // This runs whether or not a comment was asked for. changeSetItemId and
    				    // createNew are passed through unchanged to pick or create the target
    				    // change set.
    				    FilesystemUtil.CheckInChangesToChangesetWithProgress(sandbox, files, changeSetItemId, createNew, cs);
			        }
                });
        }
        
        /// <summary>
        /// Perform asynchronous undo of specified list of file paths
        /// </summary>
        /// <param name="sandbox"></param>
        /// <param name="localPaths"></param>
        /// <param name="undoLocalVersionableIds"></param>
        public static void Undo(string sandbox, string shareDir, System.Collections.Generic.List<System.String> localPaths, System.Collections.Generic.List<System.String> undoLocalVersionableIds) {
            // The progress dialog uses the undo title; otherwise the setup matches the checkin
            // methods.
            com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog monitorDialog = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(null, com.ibm.team.scm.ui.resources.SCMUILibraryResources.UNDO_TITLE);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO> runner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>(monitorDialog);
            
            runner.Run(
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<FilesystemUtil.GetResourcePropertiesArgs, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO>.RunWithProgress(FilesystemUtil.DoGetResourceProperties),
                new FilesystemUtil.GetResourcePropertiesArgs(sandbox, shareDir),
                delegate (FilesystemUtil.GetResourcePropertiesArgs args, com.ibm.team.filesystem.rest.client.resource.ResourcePropertiesDTO properties, bool isCancelled, System.Exception error) {
                    if (isCancelled)
                        return;
                        
                    // Unlike the checkin methods, this branch reports the error and does not
                    // return, so control continues into the try block below.
                    if (error != null) 
			        {
				        if (error is com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException) 
				        {
					        FilesystemUtil.WarnOutOfSyncWorkspaces(error as com.ibm.team.filesystem.common.exceptions.WorkspaceOutofSyncException);
				        }
				        else
				        {
					        com.ibm.team.foundation.ui.ExceptionHandler.Handle(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.UNDO_TITLE, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_RESOURCE_PROPERTIES, error);
				        }
			        }
			        
			        // Everything from the shared check to the undo call is inside this try. Any
			        // exception is only traced as a warning and never shown to the user.
			        try 
			        {
				        if (properties.Shared == false) 
				        {
					        return;
				        }
				
				        string repositoryUrl = com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.GetRepositoryUrl(properties.Share.RepositoryId);
				        // The component id is read before the workspace-context check because the
				        // undo call needs it along with the context id.
				        System.String componentItemId = properties.Share.ComponentItemId;
				
				        // Undo only proceeds for shares in a workspace context; other shares fall
				        // through and nothing is undone.
				        if (properties.Share.IsWorkspaceContext) {
					        System.String contextItemId = properties.Share.ContextItemId;
					        com.ibm.team.repository.common.ITeamRepository iRepo = com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.ValidateRepositoryConnection(null, repositoryUrl);
					        if (com.ibm.team.process.ui.authentication.RepositoryConnectionUtils.IsRepoLoggedIn(iRepo)) {
						
						        // additionsFound decides whether the user must confirm first. It
						        // turns true at the first path that has additions under it or is
						        // itself an addition.
						        bool additionsFound = false;
        						
						        // A null localPaths skips the scan, so no warning is shown and the
						        // undo goes ahead.
						        if (localPaths != null) {
							        foreach (System.String path in localPaths) {
								        // A NullProgressMonitor is passed because this check runs
								        // inside the completion delegate, with no progress to
								        // report.
								        bool folderContainsAdditions = com.ibm.team.filesystem.client.SyncCache.Instance.AreThereAdditionsUnderFolderPath(path, new com.ibm.team.foundation.core.operationrunner.NullProgressMonitor());
								        if (folderContainsAdditions) {
									        additionsFound = true;
									        break;
								        }
        								
								        // The folder check covers additions below the path; this
								        // sync status check covers the path itself being an
								        // addition.
								        com.ibm.team.filesystem.client.SyncInfo syncStatus = com.ibm.team.filesystem.client.SyncCache.Instance.GetSyncStatus(path);
								
								        if (syncStatus.Addition) {
									        additionsFound = true;
									        break;
								        }
							        }
						        }
						
						        // When additions are found, an OK/Cancel warning is shown, with
						        // Cancel passed as the third argument. Only a Cancel result stops
						        // the undo; any other result continues.
						        if (additionsFound) {
							        System.Windows.MessageBoxResult result = com.ibm.team.foundation.ui.MessageDialog.OkCancel(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.UNDO_TITLE, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.UNDO_WARNING, System.Windows.MessageBoxResult.Cancel);
							        if (result == System.Windows.MessageBoxResult.Cancel)
								        return;
						        }
						
						        // The warning scan uses localPaths, but the undo acts only on
						        // undoLocalVersionableIds. An empty id list means nothing is
						        // undone even after the user confirmed.
						        if (undoLocalVersionableIds.Count > 0)
							        FilesystemUtil.UndoLocalChangesWithProgress(iRepo, contextItemId, componentItemId, undoLocalVersionableIds, sandbox);
        						
					        }
				        }
			        }
			        catch(System.Exception e) 
			        {
				        // The exception is joined into the trace text, so failures here leave only
				        // a warning-level trace entry.
				        com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Error undoing changes " + e);	
			        }
                });
                
        }
        
        /// <summary>
        /// Edit or show the changeset comment of an outgoing change set. If
        /// more than one change sets are in the sync view, the first one is used.
        ///
        /// NOTE: Loginng-in in and comment editing must be done in separate threads.
        /// </summary>
        /// <param name="sandbox">Absolute path where the sandbox is</param>
        /// <param name="versionables">versionables from the selection based on which we
        ///  determine the changeset</param>
        public static void EditOutgoingChangeSetComment(string sandbox, string[] versionables) {
            // The login step is given the sandbox, the versionables, the edit-comment title and a
            // delegate. That delegate runs the comment-editing step, and the final argument is
            // passed as true.
            FilesystemUtil.DoLoginOperation(sandbox, versionables, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.EDIT_COMMENT, delegate() {
                EditOutgoingChangeSetCommentPostLogin(sandbox, versionables);
            }, true);
        }
        
        /// <summary>Splitted to not to block the UI while the outgoing change set info is collected</summary>
        private static void EditOutgoingChangeSetCommentPostLogin(string sandbox, string[] versionables) {
            // The dialog and runner here are typed by the versionables array in and an array of
            // outgoing sync information out.
            com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog monitorDialog = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(null, com.ibm.team.scm.ui.resources.SCMUILibraryResources.EDIT_COMMENT);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<string[], com.ibm.team.filesystem.client.OutgoingFileSyncInformation[]> runner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<string[], com.ibm.team.filesystem.client.OutgoingFileSyncInformation[]>(monitorDialog);
            // The run is blocking and can be cancelled, so the user waits on the dialog while
            // outgoing change set data is collected and may abort it.
            runner.IsBlocking = true;
            runner.CanCancel = true;
            
            runner.Run(
                delegate (string[] input, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor) {
                    
                    // The try/finally makes sure Done is called on the monitor even if collecting
                    // the change set info throws.
                    try {
                        // BeginWork sets up 100 units, and all 100 are given to the sub-monitor
                        // for the lookup below.
                        monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, com.ibm.team.foundation.ui.util.CommonMessages.OPERATION_PROGRESS_MESSAGE, 100);
				
                        // The lookup uses the captured versionables, which is the same array the
                        // runner passes in as input.
                        return FilesystemUtil.GetActiveOutgoingChangeSetInfo(new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 100), versionables, sandbox);
                    }
                    finally {
                        monitor.Done();
                    }
                },
                versionables,
                delegate(string[] input, com.ibm.team.filesystem.client.OutgoingFileSyncInformation[] outgoingSyncInfos, bool cancelled, System.Exception error) {
                    // A cancelled lookup ends the edit silently.
                    if (cancelled) {
                        return;
                    }
                    
                    // The error is reported but the delegate does not return. The null check on
                    // the result below is what stops the edit in that case.
                    if (error != null) {
                        com.ibm.team.foundation.ui.ExceptionHandler.Handle(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.EDIT_COMMENT, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_GETTING_CHANGESET_INFORMATION, error);
                    }
                            
                    if (outgoingSyncInfos == null)
                        return;
                            
                    // there is definitely a change set, but add this check, because
                    // it is a method parameter
                    if (outgoingSyncInfos.Length == 0) {
                        // An empty result only leaves a warning trace entry; no dialog is shown.
                        com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "OutgoingChangeSetInfo is of zero length");
				        return;
                    }
                            
                    System.String currentCommitComment = string.Empty;
                    
			        // Only a single change set pre-fills the editor with its comment. With several
			        // change sets the editor starts from an empty string.
			        if (outgoingSyncInfos.Length == 1)
				        currentCommitComment = outgoingSyncInfos[0].changeSetComment;
                    
			        System.String newCommitComment = null;
			        
			        // GetChangeSetComment shows the current text and writes the result to
			        // newCommitComment. Its return value tells whether the comment was changed.
			        bool commentChanged = FilesystemUtil.GetChangeSetComment(currentCommitComment, out newCommitComment);
			        
			        // When the comment was changed, the whole outgoingSyncInfos array is passed to
			        // the setter, not just the first entry.
			        if (commentChanged)
				        FilesystemUtil.SetChangesetCommentWithProgress(outgoingSyncInfos, newCommitComment);
                    });
        }
        
        /// <summary>Remove branch location elements which have matching sandbox location from list</summary>
        /// <returns>
        /// Returns whether the element is removed from the list
        /// </returns>
        private static bool RemoveElement(System.Collections.Generic.IList<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO> list, com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO elementToRemove) {
            // Matching is by Location only, using Equals on the element's Location.
            foreach (com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO element in list) {
                if (element.Location.Equals(elementToRemove.Location)) {
                    // The method returns right after Remove, so the foreach never advances over
                    // the changed list. Continuing to enumerate a list after changing it would
                    // make a List<T> throw. Only the first match is removed.
                    list.Remove(element);
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Builds one warning line per broken link, and one per non-interoperable link that is not
        /// broken, then shows them together in one modal dialog. Either list may be null.
        /// </summary>
        public static void GiveSymbolicLinkRelatedWarning(System.Collections.Generic.IList<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO> brokenLinks, System.Collections.Generic.IList<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO> nonInterOperableLinks) {
            // give out warnings only if preferences allow it
            if (com.ibm.team.scm.common.preferences.ScmPreferences.Instance.NeverPromptForBrokenLinks)
                return;
            // Null lists count as zero, so callers can pass null for either kind of link.
            int numberOfBrokenLinks = (brokenLinks != null ? brokenLinks.Count : 0);
            int numberOfNonInteroperableLinks = (nonInterOperableLinks != null ? nonInterOperableLinks.Count : 0);
            // When both counts are zero there is nothing to warn about, and the method returns
            // before building any lists.
            int numberOfSymbolicLinks = numberOfBrokenLinks + numberOfNonInteroperableLinks;
            // if there are no non-Interoperable links there will be someone if there are broken links
            if (numberOfSymbolicLinks <= 0)
                return;
            // we remove broken links from the non-interoperable links because
            // non-interoperable links contain also broken links
            System.Collections.Generic.List<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO> nonInteroperableLinksWithoutBrokenLinks = (numberOfNonInteroperableLinks > 0 ? new System.Collections.Generic.List<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO>(nonInterOperableLinks) : new System.Collections.Generic.List<com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO>(0));
            
            // Use a list instead of a string
            System.Collections.Generic.List<System.String> messageList = new System.Collections.Generic.List<System.String>(numberOfBrokenLinks + numberOfNonInteroperableLinks);

            if (numberOfBrokenLinks > 0) {
                foreach (com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO brokenLink in brokenLinks) {
                    // Each broken link is looked up in the copied non-interoperable list and
                    // removed if found. For example, broken {A, B} and non-interoperable {B, C}: A
                    // is labelled interoperable, B non-interoperable, and the copy is left as {C}.
                    bool brokenLinkIsNotInteroperable = (numberOfNonInteroperableLinks > 0 ? RemoveElement(nonInteroperableLinksWithoutBrokenLinks, brokenLink) : false);
                    // The message starts with the link location and the broken-link label. The
                    // interoperability label is then appended to it.
                    System.String message = brokenLink.Location + " " + com.ibm.team.scm.ui.resources.SCMUILibraryResources.Symlink_BrokenLink + " ";
                    message += (brokenLinkIsNotInteroperable ? com.ibm.team.scm.ui.resources.SCMUILibraryResources.Symlink_NonInteroperable : com.ibm.team.scm.ui.resources.SCMUILibraryResources.Symlink_Interoperable + " ");
                    
                    // The detailed warning template is filled with the built message, the link
                    // target, link type and sandbox location, with a null format provider.
                    messageList.Add(string.Format(null, com.ibm.team.scm.ui.util.SCMUIConstants.SYMBOLIC_LINK_DETAILED_WARNING_MESSAGE, message, brokenLink.Target, brokenLink.Type, brokenLink.SandboxLocation));
                }
            }
            
            // Broken links are always listed. Non-broken, non-interoperable links are added only
            // when this preference is set, so in the example above C appears only then.
            if (com.ibm.team.scm.common.preferences.ScmPreferences.Instance.ShowWarningForNonInteroperableLinks) {
                // This loops over the copy, so links already reported as broken are not listed
                // twice and the caller's list is left unchanged.
                foreach (com.ibm.team.filesystem.rest.client.resource.SymlinkWarningDTO link in nonInteroperableLinksWithoutBrokenLinks) {
                    System.String message = link.Location + " " + com.ibm.team.scm.ui.resources.SCMUILibraryResources.Symlink_NotBrokenLink + " ";
                    message += com.ibm.team.scm.ui.resources.SCMUILibraryResources.Symlink_NonInteroperable + " ";

                    messageList.Add(string.Format(null, com.ibm.team.scm.ui.util.SCMUIConstants.SYMBOLIC_LINK_DETAILED_WARNING_MESSAGE, message, link.Target, link.Type, link.SandboxLocation));
                }
            }
            
            // No dialog is shown when nothing was added, for example when only non-interoperable
            // links exist and their preference is off.
            if (messageList.Count > 0) {
                com.ibm.team.scm.ui.dialogs.SymlinkWarning dialog = new com.ibm.team.scm.ui.dialogs.SymlinkWarning(messageList);
                // The dialog is parented to the Win32 window before being shown modally.
                com.ibm.team.foundation.ui.wpf.WPFUtil.ParentToWin32Window(dialog);
                com.ibm.team.foundation.ui.wpf.WPFUtil.ShowModalDialog(dialog);
            }
            
        }
        
        /// <summary>
        /// Runs CheckInAllUnresolved in the background with a progress dialog. Its bool result is
        /// ignored, and only cancellation and errors are handled.
        /// </summary>
        public static void CheckInAll(string sandbox) {
            com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog monitorDialog = new com.ibm.team.foundation.ui.operationrunner.ProgressMonitorDialog(null, com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE);
            com.ibm.team.foundation.core.operationrunner.OperationRunner<string, bool> runner = new com.ibm.team.foundation.core.operationrunner.OperationRunner<string, bool>(monitorDialog);

            runner.Run(
                new com.ibm.team.foundation.core.operationrunner.OperationRunner<string, bool>.RunWithProgress(CheckInAllUnresolved),
				sandbox,
				delegate (string arg, bool result, bool isCancelled, System.Exception error) {
				    if (isCancelled)
				        return;

				    // A failure is reported with the local-changes checkin error text;
				    // cancellation ends with no message.
				    if (error != null)
				        com.ibm.team.foundation.ui.ExceptionHandler.Handle(@com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKIN_TITLE, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.ERROR_CHECKIN_LOCAL_CHANGES, error);
				});
        }
        
        /// <summary>
        /// Checks in every component, across all workspaces in the sandbox's sync view, that has
        /// unresolved changes, in a single CheckInOperation. It returns true whenever it finishes
        /// without throwing, even when nothing needed checking in. Exceptions are not caught here.
        /// </summary>
        public static bool CheckInAllUnresolved(string sandbox, com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor) {
            try {
                // 20 work units are split as 5 for the sync view fetch, 5 reported directly after
                // it, and 10 for the checkin.
                monitor = com.ibm.team.foundation.core.operationrunner.ProgressMonitorUtil.BeginWork(monitor, @com.ibm.team.scm.ui.resources.SCMUILibraryResources.CHECKING_IN, 20);
    
                com.ibm.team.filesystem.rest.client.sync.SyncViewDTO syncView = com.ibm.team.filesystem.client.FilesystemClient.DefaultInstance.GetSyncView(sandbox, new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 5));
    
                monitor.Worked(5);
    
                System.Collections.Generic.List<com.ibm.team.filesystem.client.operations.ComponentArtifact> components = new System.Collections.Generic.List<com.ibm.team.filesystem.client.operations.ComponentArtifact>();
    
                // A null sync view or workspace list skips the checkin entirely and the method
                // still returns true.
                if (syncView != null && syncView.Workspaces != null) {
                    foreach (com.ibm.team.filesystem.rest.client.sync.WorkspaceSyncDTO syncWorkspace in syncView.Workspaces) {
                        // Workspaces without a component list are skipped.
                        if (syncWorkspace.Components == null)
                            continue;
    
                        // One WorkspaceArtifact is made per workspace and shared by every
                        // ComponentArtifact built for that workspace's components.
                        com.ibm.team.filesystem.client.operations.WorkspaceArtifact workspace = new com.ibm.team.filesystem.client.operations.WorkspaceArtifact(sandbox, syncWorkspace);
    
                        foreach (com.ibm.team.filesystem.rest.client.sync.ComponentSyncDTO component in syncWorkspace.Components) {
                            // Only components with a non-null, non-empty Unresolved array are
                            // collected; the rest are left out of the checkin.
                            if (component.Unresolved != null && component.Unresolved.Length > 0) {
                                components.Add(new com.ibm.team.filesystem.client.operations.ComponentArtifact(workspace, component));
                            }
                        }
                    }
    
                    // The checkin runs only when at least one component was collected, and covers
                    // all of them in one operation.
                    if (components.Count > 0) {
                        com.ibm.team.filesystem.client.operations.CheckInOperation checkinOperation = new com.ibm.team.filesystem.client.operations.CheckInOperation(null, components, null, null);
                        checkinOperation.Run(new com.ibm.team.foundation.core.operationrunner.SubProgressMonitor(monitor, 10));
                    }
                }
            }
            finally {
                // Done is called even when fetching the sync view or the checkin throws; the
                // exception still propagates out of this method.
                monitor.Done();
            }
            
            return true;
        }
    }
}
