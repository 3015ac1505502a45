/*
 * Runs an operation that moves a resource, described by its properties, into a target component,
 * and turns specific failure results into user dialogs. Execute starts the run, and
 * CreateOperation builds a new MoveInRepositoryOperation from the two stored values. On failure,
 * HandleOperationFailure inspects the operation's result. Changes that are not checked in lead to
 * a prompt and possibly a rerun, out-of-sync shares lead to a dialog, and anything else goes to
 * base handling.
 */
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.workspace;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.scm;
using com.ibm.team.scm.ui.resources;
using System;
using System.Windows;
using System.Windows.Input;

namespace com.ibm.team.scm.ui.handlers
{
    public class MoveInRepositoryHandler : OperationCommandHandler
    {
        private ResourcePropertiesDTO sourceProperties;
        private Component targetComponent;

        public MoveInRepositoryHandler(ResourcePropertiesDTO sourceProperties, Component targetComponent)
            : base(null, null)
        {
            this.sourceProperties = sourceProperties;
            this.targetComponent = targetComponent;
        }

        /// <summary>
        /// Ignores both arguments and depends only on the fields set in the constructor.
        /// </summary>
        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            return new MoveInRepositoryOperation(sourceProperties, targetComponent);
        }

        public override string ActionTitle
        {
            get { return SCMUILibraryResources.MOVE_IN_REPOSITORY; }
        }

        protected override String ErrorMessage
        {
            get { return SCMUILibraryResources.ERROR_MOVE_IN_REPOSITORY; }
        }

        /// <summary>
        /// Passing nulls works because CreateOperation does not read its sender or event arguments.
        /// </summary>
        public void Execute()
        {
            PerformExecute(null, null);
        }

        protected override Boolean HandleOperationFailure(AbstractOperation operation)
        {
            // Failures from other operation types, or failures without a result, get the base
            // handling.
            MoveInRepositoryOperation specialOperation = operation as MoveInRepositoryOperation;
            if (specialOperation == null)
            {
                return base.HandleOperationFailure(operation);
            }

            MoveFoldersInWorkspaceResultDTO result = specialOperation.Result;
            if (result == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // The prompt appears only on the first failure of this kind. After the flag is set, a
            // rerun that fails the same way skips this branch and falls through to the out-of-sync
            // check or to base handling.
            if (!specialOperation.flagConfigurationsWithUnCheckedInChanges && result.ConfigurationsWithUnCheckedInChanges != null)
            {
                // The move failed because there are pending changes. Either commit out of cancel.
                bool resultAsBoolean = specialOperation.PendingChangesDilemma.Handle(ParentControl, SCMUILibraryResources.CONFIRM_CHECKIN_TITLE, SCMUILibraryResources.CONFIRM_CHECKIN_MESSAGE);
                specialOperation.flagConfigurationsWithUnCheckedInChanges = true; // Ensure no infinite loop on next move attempt!
                if (resultAsBoolean)
                {
                    // Operation is about to commit pending changes but user has change of mind so end gracefully!
                    return false;
                }
                else
                {
                    // Run the operation again this time user wants to commit.
                    RunOperationWithProgressViewer(specialOperation);
                    // Returns true only on the path that has just rerun the same operation object.
                    return true;
                }
            }
            else if (result.OutOfSyncShares != null)
            {
                // Reached only when the previous branch did not apply. The out-of-sync shares go
                // to the dialog under the action title, and the method returns false.
                specialOperation.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, result.OutOfSyncShares);
                return false;
            }
            else
            {
                return base.HandleOperationFailure(operation);
            }
        }
    }
}
