/*
 * Adds an extra action to team advisor advice that asks the user for a change set comment and
 * saves it to the repository. The handler only reacts to CCM_COMPLETE, DECLINE or ALERT advice
 * whose data has fWantsComment set to "true". When the user picks the action, AddComment reads the
 * repository UUID and change set handle from the advice XML and shows a modal input dialog. It
 * then hands the update to an OperationRunner, with ExecuteAddComment doing the work and
 * FinishAddComment reporting any exception. StartListening must run first, or no advice ever gets
 * the action.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.teamadvisor.data;
using com.ibm.team.process.ui.teamadvisor.events;
using com.ibm.team.process.ui.teamadvisor.util;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class AdviseActionsEventHandler
    {
        /// <summary>
        /// Carries the three values from the UI step into the background operation, so the worker
        /// needs nothing else from the dialog.
        /// </summary>
        private class AddCommentArgs
        {
            public String ChangesetID { get; private set; }
            public String RepositoryUUID { get; private set; }
            public String ChangesetComment { get; private set; }

            public AddCommentArgs(String csId, String repoUUID, String csComment)
            {
                ChangesetID = csId;
                RepositoryUUID = repoUUID;
                ChangesetComment = csComment;
            }
        }

        /// <summary>
        /// Tag names looked up in the advice XML; only the change set and repository tags are
        /// extracted for the action itself.
        /// </summary>
        private const String WANTS_CS_COMMENT = "fWantsComment";
        private const String REPOSITORY_UUID_KEY = "fRepositoryUuid";
        private const String CHANGEST_UUID_KEY = "fChangeSet";
        private const String TRUE = "true";

        public static void StartListening()
        {
            TeamAdvisorEventMediator.DefaultInstance.NewActionAdvises += new EventHandler<AdviseActionEventArgs>(NewActionAdvises);
        }

        private static void NewActionAdvises(object sender, AdviseActionEventArgs e)
        {
            if (InterestedAdvise(e.Data))
            {
                // The action delegate is invoked later with a repository URI and the same advice
                // XML that passed the filter.
                e.ActionInfo.Add(new AdviseActionEventArgs.ActionData(FilesystemUIResources.AssignComment, AddComment));
            }
        }

        private static bool InterestedAdvise(String xmlData)
        {
            AdviseType type = RSFParser.GetAdviseType(xmlData);
            // For example, DECLINE advice whose fWantsComment is "True" qualifies because case is
            // ignored, while a missing tag fails because "true" never equals null.
            return (type == AdviseType.CCM_COMPLETE || type == AdviseType.DECLINE || type == AdviseType.ALERT)
                && TRUE.Equals(RSFParser.GetValueByTag(xmlData, WANTS_CS_COMMENT), StringComparison.InvariantCultureIgnoreCase);
        }

        private static void AddComment(String repoURI, String xmlData)
        {
            IDictionary<String, String> dataMap = GetActionData(xmlData);

            String repoUUID;
            // TryGetValue leaves the variable null when the tag is absent, which the emptiness
            // check below catches.
            dataMap.TryGetValue(REPOSITORY_UUID_KEY, out repoUUID);
            String changeSetID;
            dataMap.TryGetValue(CHANGEST_UUID_KEY, out changeSetID);
            // The tag holds an item handle, and only the UUID part is sent to the server.
            changeSetID = RSFParser.GetUUIDFromHandle(changeSetID);

            if (String.IsNullOrEmpty(repoUUID) || String.IsNullOrEmpty(changeSetID))
            {
                return;
            }

            InputDialog dialog = new InputDialog(null,
                FilesystemUIResources.EditCommentTitle, FilesystemUIResources.EditCommentMessage, FilesystemUIResources.EnterComment);
            // This blocks until the dialog closes; a null or empty result then ends the action
            // without contacting the repository.
            WPFUtil.ShowModalDialog(dialog);

            String comment = null;
            if (dialog.Result != null)
            {
                comment = dialog.Result;
            }

            if (String.IsNullOrEmpty(comment))
            {
                return;
            }

            AddCommentArgs args = new AddCommentArgs(changeSetID, repoUUID, comment);
            // The viewer is tied to the calling thread's dispatcher, so AddComment is expected to
            // run on the UI thread.
            IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, FilesystemUIResources.AssignComment);
            var operationRunner = new OperationRunner<AddCommentArgs, Object>(viewer);
            // ExecuteAddComment does the work and FinishAddComment receives its outcome.
            operationRunner.Run(ExecuteAddComment, args, FinishAddComment);
        }

        private static Object ExecuteAddComment(AddCommentArgs args, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, FilesystemUIResources.AssignComment, 75);
            try
            {
                var repo = com.ibm.team.filesystem.ui.util.RepositoryUtil.GetRepositoryByUUID(args.RepositoryUUID, new SubProgressMonitor(monitor, 20));
                // A missing or logged-out repository ends quietly, because FinishAddComment only
                // reports exceptions.
                if (repo == null || !repo.StateLoggedIn)
                {
                    return null;
                }
                monitor.Worked(20);
                var parms = new com.ibm.team.filesystem.client.rest.parameters.ParmsSetChangeSetComment();
                parms.changeSet = new com.ibm.team.filesystem.client.rest.parameters.ParmsChangeSet();
                // The request uses the URL of the resolved repository, not the UUID from the
                // advice.
                parms.changeSet.repositoryUrl = repo.RepositoryURI;
                parms.changeSet.changeSetItemId = args.ChangesetID;
                parms.comment = args.ChangesetComment;
                FilesystemClient.DefaultInstance.SetChangeSetComment(parms, new SubProgressMonitor(monitor, 50));

            }
            finally
            {
                // Done runs in finally, so progress ends even on the early return or an exception.
                monitor.Done();
            }
            return null;
        }

        private static void FinishAddComment(AddCommentArgs args, Object result, bool iscanceled, Exception exception)
        {
            // Cancellation and the null result are ignored; only an exception leads to an error
            // dialog.
            if (exception != null)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.DisplayExceptionInDialog(null, FilesystemUIResources.EditCommentTitle, FilesystemUIResources.EditCommentFailed, exception);
            }
        }

        private static IDictionary<String, String> GetActionData(String xmlData)
        {
            // fWantsComment is not requested here because InterestedAdvise has already checked it.
            String[] tags = new String[] {CHANGEST_UUID_KEY, REPOSITORY_UUID_KEY};
            return RSFParser.GetValuesByTags(xmlData, tags);
        }
    }
}
