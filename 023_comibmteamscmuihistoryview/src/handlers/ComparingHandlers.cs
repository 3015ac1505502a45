/*
 * Opens a compare editor for one file as it changed in a given change set. The handler is bound to
 * the CompareWithPrevious command and only builds an operation that holds the file and the change
 * set id; the operation base class runs it and reports failures with the handler's title and
 * message. The operation acquires a copy file area and resolves the file's repository. It then
 * fetches the change set with its changes, in the context of the file's workspace, and hands the
 * change that touches this file to the compare editor. Each missing piece is thrown as an
 * exception.
 */
using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;
using ChangeSetWrapper = com.ibm.team.scm.common.wrappers.ChangeSetWrapper;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class CompareFileWithPreviousHandler : OperationCommandHandler
    {
        private readonly FileItemWrapper input;

        /// <summary>
        /// Item id of the change set whose change to this file is compared.
        /// </summary>
        private readonly String changeSetItemId;

        public CompareFileWithPreviousHandler(DependencyObject parent, FileItemWrapper input, String changeSetItemId) :
                base(parent, HistoryCommands.CompareWithPrevious)
        {
            this.input = input;
            this.changeSetItemId = changeSetItemId;
        }

        public override string ActionTitle
        {
            get { return ScmUILibraryCommonMessages.CompareWithPrevious; }
        }

        protected override String ErrorMessage
        {
            get { return ScmUIHistoryViewResources.CompareFileWithPreviousBinding_error; }
        }

        /// <summary>
        /// The base class calls this on execution; each call makes a new operation that carries
        /// only the values captured at construction.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new CompareFileWithPreviousOperation(input, changeSetItemId);
        }
    }

    internal class CompareFileWithPreviousOperation : AbstractOperation
    {
        private readonly FileItemWrapper fileItem;

        private readonly String changeSetItemId;

        public CompareFileWithPreviousOperation(FileItemWrapper fileItem, String changeSetItemId)
        {
            this.fileItem = fileItem;
            this.changeSetItemId = changeSetItemId;
        }

        public override Boolean Run(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.CompareFileWithPreviousBinding_operation_desciption, 8);
            try
            {
                FilesystemClient fsClient = FilesystemClient.DefaultInstance;
                String repositoryUrl = fileItem.RepositoryURL;
                // The copy file area is acquired before the repository lookup, so a missing area
                // fails first; a null result becomes an exception with the no-solution message.
                var copyFileArea = CopyFileAreaUtils.DefaultInstance.AcquireACopyFileArea(new SubProgressMonitor(monitor, 10));
                if (copyFileArea == null)
                    throw new Exception(ScmUIHistoryViewResources.CompareFileWithPreviousBinding_nosolution);

                // The URL from the file wrapper must match a repository the client already knows;
                // otherwise the thrown exception lists the known repositories.
                ITeamRepository rep = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryUrl);
                if (rep == null)
                {
                    throw new UnknownRepositoryException(repositoryUrl, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }
                monitor.Worked(1);

                var parms = CreateGetChangeSetParms(rep, changeSetItemId);
                // Only the first element of the result is used, because the request names exactly
                // one change set id.
                var changeSets = fsClient.GetChangeSetDTOs(parms, new SubProgressMonitor(monitor, 3));                
                var change = FindChangeForFile(changeSets[0], fileItem.FileItemId);
                if (change == null)
                {
                    throw new Exception(ScmUIHistoryViewResources.CompareFileWithPreviousBinding_error_nostate);
                }

                // The compare editor gets the repository URL, the copy file area and the single
                // matching change.
                OpenCompareEditor.OpenOnChangeSet(repositoryUrl, copyFileArea, change, new SubProgressMonitor(monitor, 5));
            }
            finally
            {
                // Runs on success and on every exception, so the progress monitor is closed either
                // way.
                monitor.Done();
            }
            return true;
        }

        /// <summary>
        /// Walks the change set's folder groups and their changes in order. It returns the first
        /// change whose versionable item id equals the file id by string equality. Null sub-lists
        /// are skipped, and null is returned when nothing matches or the change set has no changes.
        /// </summary>
        protected static ChangeSyncDTO FindChangeForFile(ChangeSetSyncDTO changeSet, String fileItemId)
        {
            if (changeSet.Changes == null)
            {
                return null;
            }
            foreach (var folderChanges in changeSet.Changes)
            {
                if (folderChanges.Changes != null)
                {
                    foreach (var changeDTO in folderChanges.Changes)
                    {
                        if (changeDTO.VersionableItemId == fileItemId)
                        {
                            return changeDTO;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a request for one change set, resolved in the file's workspace context with
        /// changes included. For example, change set id C yields changeSetItemIds [C] and a context
        /// of type "workspace" with the file's workspace id.
        /// </summary>
        private ParmsGetChangeSets CreateGetChangeSetParms(ITeamRepository repository, String changeSetId)
        {
            var context = new ParmsContext
            {
                repositoryUrl = repository.ConnectionInfo.RepositoryURI,
                itemId = fileItem.WorkspaceId,
                type = "workspace"
            };

            var resolveChangeSet = new ParmsResolveChangeSet
            {
                context = context,
                includeChanges = true
            };

            var parms = new ParmsGetChangeSets()
            {
                changeSetItemIds = new[] { changeSetId },
                repositoryUrl = repository.ConnectionInfo.RepositoryURI,
                settings = resolveChangeSet
            };
            return parms;
        }
    }
}
