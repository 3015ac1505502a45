/*
 * Handles failed check-ins for check-in command handlers by going through the failed result in a
 * fixed order: line-delimiter failures, then encoding failures, then out-of-sync shares. After
 * each of the first two prompts, a flag is set on the operation, so each prompt appears at most
 * once per operation; unless the user stops there, the operation reruns with a progress viewer so
 * the next kind of failure can show up. Operations of other types, missing results and other
 * failures go to the base failure handling.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui.handlers;

namespace com.ibm.team.filesystem.ui.handlers
{
    public abstract class CheckInAbstractHandler : OperationCommandHandler
    {
        protected CheckInAbstractHandler(DependencyObject parentControl, ICommand command)
            : base(parentControl, command)
        {
        }

        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            CheckInOperation op = operation as CheckInOperation;
            if (op == null) { return base.HandleOperationFailure(operation); }

            com.ibm.team.filesystem.rest.client.changeset.CheckInResultDTO result = op.Result;
            if (result == null) { return base.HandleOperationFailure(operation); }

            // When the delimiter handler returns true, the method returns false and nothing
            // reruns; a false answer reruns the operation.
            if (!op.flagLineDelimiterFailures && result.LineDelimiterFailures != null)
            {
                bool dilemmaCancelled = op.CommitDilemma.LineDelimiterDilemma.Handle(ParentControl,
                    this.ActionTitle, result.LineDelimiterFailures);
                // The flag is set before the rerun so this prompt is skipped if the rerun reports
                // the same failures again.
                op.flagLineDelimiterFailures = true;

                if (dilemmaCancelled)
                {
                    return false;
                }

                base.RunOperationWithProgressViewer(op);
                return true;
            }

            if (!op.flagEncodingFailures && result.EncodingFailures != null)
            {
                bool shouldContinue = op.CommitDilemma.EncodingDilemma.Handle(ParentControl,
                    this.ActionTitle, result.EncodingFailures);
                op.flagEncodingFailures = true;

                if (!shouldContinue)
                {
                    return false;
                }

                base.RunOperationWithProgressViewer(op);
                return true;
            }

            // Out-of-sync shares are shown to the user but never cause a rerun here.
            if (result.OutOfSyncShares != null)
            {
                op.OutOfSyncDilemma.Handle(ParentControl, this.ActionTitle, result.OutOfSyncShares);
                return false;
            }

            return base.HandleOperationFailure(operation);
        }

        /// <summary>
        /// The result depends only on whether the tree helper reports unresolved items among the
        /// given tree items.
        /// </summary>
        protected bool ShouldEnable(List<TreeItem> treeitems)
        {
            if (!TreeItemsUtil.AreThereUnresolved(treeitems))
            {
                return false;
            }

            return true;
        }
    }
}
