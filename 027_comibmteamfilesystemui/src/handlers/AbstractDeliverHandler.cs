/*
 * Shared base for the deliver commands, which run checks before a delivery is created and handle
 * the outcome afterwards. Before delivery, RunPreDeliverCheck stores the selected tree items in
 * the operation context and runs workspace analysis, then code analysis. It stops at the first
 * analysis that fails and is not overridden, and posts that analysis's advice as a warning. If the
 * delivery fails, HandleOperationFailure checks the result for several known conditions in a fixed
 * order. For the first one found, it records the user's answer on the same DeliverOperation and
 * runs that operation again. After a successful delivery, RunCompleted offers to release any locks
 * the server reports.
 */
namespace com.ibm.team.filesystem.ui.handlers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    using com.ibm.team.filesystem.client;
    using com.ibm.team.filesystem.client.operations;
    using com.ibm.team.filesystem.common.wrappers;
    using com.ibm.team.filesystem.rest.client.changeset;
    using com.ibm.team.filesystem.ui.advicehandlers;
    using com.ibm.team.filesystem.ui.advicehandlers.cleanworkspace;
    using com.ibm.team.filesystem.ui.codeanalysis;
    using com.ibm.team.filesystem.ui.resources;
    using com.ibm.team.filesystem.ui.uiutil;
    using com.ibm.team.foundation.core.data;
    using com.ibm.team.foundation.core.events;
    using com.ibm.team.foundation.core.operations;
    using com.ibm.team.foundation.ui;
    using TreeItem = com.ibm.team.filesystem.ui.TreeItem;
    using com.ibm.team.foundation.ui.handlers;

    /// <summary>
    /// Abstract class to share code for Delivery.
    /// </summary>
    public abstract class AbstractDeliverHandler : OperationCommandHandler
    {
        /// <summary>
        /// Pending-changes view this handler acts on; it supplies the SCM functions for the
        /// analyzers and the stream-to-repository map used when releasing locks.
        /// </summary>
        protected readonly PendingChangesControl control;

        public AbstractDeliverHandler(PendingChangesControl control, ICommand command)
            : base(control, command)
        {
            this.control = control;
            // The partial check-in context is installed once here, and RunPreDeliverCheck fills it
            // with the selected items before any analysis runs.
            OperationContext = new OperationInPartialCheckInContext(control);
        }

        public override string ActionTitle
        {
            get
            {
                return FilesystemUIResources.DeliverChanges;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return FilesystemUIResources.ProblemDeliveringChanges;
            }
        }

        /// <summary>
        /// Pre-CreateOperation check for our operations that support actions prior to delivery of changes.
        /// </summary>
        /// <param name="sender">object from ExecutedRoutedEventHandler for the command</param>
        /// <param name="ea">ExecutedRoutedEventArgs for the command</param>
        /// <param name="treeitems">List of TreeItems with the context information for the command</param>
        /// <returns>true if successful, false if any check has failed.</returns>
        public bool RunPreDeliverCheck(object sender, ExecutedRoutedEventArgs ea, List<TreeItem> treeitems)
        {
            // A null or empty selection stops the delivery before any context is set or any
            // analysis is run.
            if (treeitems == null || treeitems.Count == 0)
            {
                return false;
            }

            OperationContext.SetContext(treeitems);

            // When no flow targets are returned (null), both analyses are skipped and the delivery
            // goes ahead.
            List<FlowTargetData> flowTargetData = FlowTargetAnalyzer.GetTargetsToAnalyze(treeitems);

            if (flowTargetData != null)
            {
                // Workspace analysis runs first; if it blocks, code analysis is never started, so
                // the user sees at most one set of advice per attempt.
                if (!AnalyzeWorkspace(flowTargetData))
                {
                    return false;
                }

                if (!AnalyzeCode(flowTargetData))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the analysis ran, failed, and produced at least one advice that
        /// the user did not override. A failure with no advice still lets the delivery continue.
        /// </summary>
        private bool AnalyzeWorkspace(List<FlowTargetData> flowTargetData)
        {
            WorkspaceAnalyzer analyzer = new WorkspaceAnalyzer(control.GetIScmFunctions(), flowTargetData);

            if (analyzer.ShouldAnalyzeWorkspace())
            {
                analyzer.RunAnalysis();

                if (!analyzer.Success)
                {
                    List<SubOperationData> advises = analyzer.Advises;
                    if (advises != null && advises.Count > 0)
                    {
                        MessageBoxResult? result = null;
                        // Only an overridable failure asks the user. Otherwise result stays null
                        // and the delivery is always blocked.
                        if (analyzer.CanOverride)
                        {
                            result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.DeliverWarningBuildErrors, MessageBoxResult.Cancel);
                        }

                        // Any answer other than OK (Cancel, or no dialog at all) blocks. The
                        // advice is wrapped in one warning-level GenericOperation and published
                        // through the core event mediator, so another listener can present it.
                        if (result == null || result != MessageBoxResult.OK)
                        {
                            OperationData operationData = new GenericOperation(string.Empty, Severity.WARNING, FilesystemUIResources.DeliverMsg);
                            foreach (var a in advises)
                            {
                                operationData.AddAdvise(a);
                            }
                            CoreEventsMediator.DefaultInstance.OnNewOperationAdvise(operationData);


                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same pattern as AnalyzeWorkspace, but it uses the code analyzer and asks with the
        /// code-analysis confirmation text.
        /// </summary>
        private bool AnalyzeCode(List<FlowTargetData> flowTargetData)
        {
            CodeAnalyzer analyzer = new CodeAnalyzer(control.GetIScmFunctions(), flowTargetData);
            if (analyzer.ShouldRunCodeAnalysis())
            {
                analyzer.RunAnalysis();

                if (!analyzer.Success)
                {
                    List<SubOperationData> advises = analyzer.Advises;
                    if (advises != null && advises.Count > 0)
                    {
                        MessageBoxResult? result = null;
                        if (analyzer.CanOverride)
                        {
                            result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.ConfirmCodeAnalysisErrorMsg, MessageBoxResult.Cancel);
                        }

                        if (result == null || result != MessageBoxResult.OK)
                        {
                            OperationData operationData = new GenericOperation(string.Empty, Severity.WARNING, FilesystemUIResources.DeliverMsg);
                            foreach (var a in advises)
                            {
                                operationData.AddAdvise(a);
                            }
                            CoreEventsMediator.DefaultInstance.OnNewOperationAdvise(operationData);


                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cancelled or failed runs skip the lock check and go straight to the base handling.
        /// </summary>
        protected override void RunCompleted(AbstractOperation operation, bool result, bool cancelled, System.Exception error)
        {
            // Delivery logic handles Exceptions internally, so we could have been cancelled or errored
            if (cancelled || error != null)
            {
                base.RunCompleted(operation, result, cancelled, error);
                return;
            }

            // The post-deliver check runs only when the operation reported success and really is a
            // DeliverOperation. Any exception it throws is reported here, so base.RunCompleted
            // below is still reached.
            try
            {
                DeliverOperation op = operation as DeliverOperation;
                if (result && op != null)
                {
                    RunPostDeliverCheck(op.Result);
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.HandleException(ParentControl, ActionTitle, ErrorMessage, e);
            }
            base.RunCompleted(operation, result, cancelled, error);
        }

        /// <summary>
        /// Returns false when the result lists no locks to release. Otherwise it returns true
        /// whether or not the user chose to release them.
        /// </summary>
        public bool RunPostDeliverCheck(DeliverResultDTO resultDTO)
        {
            if (resultDTO == null || resultDTO.LocksToRelease == null || resultDTO.LocksToRelease.Length == 0)
            {
                return false;
            }

            LocksHeldDialog dialog = new LocksHeldDialog(ParentControl, resultDTO.LocksToRelease, true);
            MessageBoxResult result = dialog.ShowLocksHeldDialog();

            // On Yes, each stream, component and versionable lock is flattened into one
            // LockWrapper. For example, one stream with two components holding one and three locks
            // gives four wrappers, all sharing that stream's id and repository URL.
            if (result == MessageBoxResult.Yes)
            {
                List<LockWrapper> locks = new List<LockWrapper>(resultDTO.LocksToRelease.Length);
                foreach (com.ibm.team.filesystem.rest.client.locks.StreamLockReportDTO stream in resultDTO.LocksToRelease)
                {
                    string si = stream.StreamItemId;// SUUID

                    if (stream.ComponentLockReports != null)
                    {
                        // if there are locks on this stream, then this is the repositoryURI the locks are on (without a server handle for now)
                        string repositoryURI = GetRepoURL(si);
                        // Streams whose id has no entry in the control's stream-to-repository map
                        // are skipped entirely, so their locks are not released.
                        if (!string.IsNullOrEmpty(repositoryURI))
                        {
                            foreach (com.ibm.team.filesystem.rest.client.locks.ComponentLockReportDTO component in stream.ComponentLockReports)
                            {
                                string ci = component.ComponentItemId; // CUUID

                                if (component.VersionableLocks != null)
                                {
                                    // create the locks based on this model aware information.
                                    foreach (com.ibm.team.filesystem.rest.client.locks.VersionableLockDTO vlock in component.VersionableLocks)
                                    {
                                        string vi = vlock.VersionableItemId;// VUUID

                                        locks.Add(new LockWrapper(repositoryURI, vi, null, ci, si));
                                    }
                                }
                            }
                        }
                    }
                }

                // The unlock operation gets the dispatcher of the thread running this method,
                // which is the thread that showed the dialog above.
                RunOperationWithProgressViewer(new UnlockLocksOperation(System.Windows.Threading.Dispatcher.CurrentDispatcher, locks));
            }

            return true;
        }

        /// <summary>
        /// Returns null when the control has no map or the stream id is not in it; TryGetValue
        /// leaves repoURL null on a miss.
        /// </summary>
        private string GetRepoURL(string streamItemId)
        {
            var u2r = control.GetStreamId2RepositoryURL();
            string repoURL = null;
            if (u2r != null)
            {
                u2r.TryGetValue(streamItemId, out repoURL);
            }
            return repoURL;
        }

        /// <summary>
        /// Checks the failed result for one condition at a time, in this order: non-default flow
        /// target, component additions or deletions, unchecked-in changes, history reordering,
        /// out-of-sync shares, held locks. Each of the first four has a flag on the operation. The
        /// flag is set once the user has answered, so a rerun that fails again moves on to the next
        /// condition instead of asking the same question again.
        /// </summary>
        protected override bool HandleOperationFailure(AbstractOperation operation)
        {
            DeliverOperation op = operation as DeliverOperation;
            if (op == null)
            {
                return base.HandleOperationFailure(operation);
            }

            DeliverResultDTO dto = op.Result;
            if (dto == null)
            {
                return base.HandleOperationFailure(operation);
            }

            // Returning true after rerunning the same operation marks the failure as handled;
            // returning false after a cancel ends the delivery with no rerun.
            if (!op.flagFlowToNonDefaultTarget && dto.FlowToNonDefaultTarget)
            {
                VerifyFlowToNonDefaultComponent(op);
                if (op.DeliverDilemmaHandler.flowToNonDefault == "cancel")
                {
                    return false;
                }
                RunOperationWithProgressViewer(op);
                return true;
            }
            else if (!op.flagComponentsToFlow && dto.ComponentsToFlow)
            {
                VerifyComponentAddDelete(op);
                if (op.DeliverDilemmaHandler.flowComponents == "cancel")
                {
                    return false;
                }
                RunOperationWithProgressViewer(op);
                return true;
            }
            else if (!op.flagConfigurationsWithUnCheckedInChanges && dto.ConfigurationsWithUnCheckedInChanges != null)
            {
                // Handle returns true when the user cancels. The flag is set regardless, so the
                // rerun will not ask about unchecked-in changes again.
                bool cancel = op.PendingChangesDilemma.Handle(ParentControl, FilesystemUIResources.ConfirmCheckInChanges, FilesystemUIResources.DeliverWarningCheckIn);
                op.flagConfigurationsWithUnCheckedInChanges = true;
                if (cancel)
                {
                    return false;
                }
                RunOperationWithProgressViewer(op);
                return true;
            }
            else if (!op.flagHistoryReorderingRequired && dto.Cancelled && dto.DeliveryRequiresHistoryReordering != null && dto.DeliveryRequiresHistoryReordering.Length > 0)
            {
                VerifyHistoryReordering(op);
                if (op.HistoryDilemmaHandler.deliveryRequiresHistoryReordering == "cancel")
                {
                    return false;
                }
                RunOperationWithProgressViewer(op);
                return true;
            }
            else if (dto.OutOfSyncShares != null)
            {
                // Out-of-sync shares and held locks are reported to the user but never lead to a
                // rerun.
                op.OutOfSyncDilemma.Handle(ParentControl, ActionTitle, dto.OutOfSyncShares);
                return false;
            }
            else if (dto.LocksWereHeld != null && dto.LocksWereHeld.Length > 0)
            {
                LocksHeldDialog dialog = new LocksHeldDialog(ParentControl, dto.LocksWereHeld, false);
                dialog.ShowLocksHeldDialog();
                return false;
            }
            else
            {
                return base.HandleOperationFailure(operation);
            }
        }

        /// <summary>
        /// Maps Yes to "continue", No to "no" and Cancel to "cancel" on the dilemma handler. Any
        /// other dialog result leaves the previous value unchanged. The flag is set in all cases.
        /// </summary>
        private void VerifyComponentAddDelete(DeliverOperation operation)
        {
            MessageBoxResult result = MessageDialog.YesNoCancel(FilesystemUIResources.ComponentAddtionDeletion, FilesystemUIResources.DeliverWarningComponentAdditionDeletion, MessageBoxResult.Cancel);

            if (result == MessageBoxResult.Yes)
            {
                operation.DeliverDilemmaHandler.flowComponents = "continue";
            }
            else if (result == MessageBoxResult.No)
            {
                operation.DeliverDilemmaHandler.flowComponents = "no";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.DeliverDilemmaHandler.flowComponents = "cancel";
            }

            operation.flagComponentsToFlow = true;
        }

        /// <summary>
        /// OK maps to "continue" and Cancel to "cancel". Other results leave the value untouched.
        /// </summary>
        private void VerifyFlowToNonDefaultComponent(DeliverOperation operation)
        {
            MessageBoxResult result = MessageDialog.OkCancel(FilesystemUIResources.ComponentFlowTarget, FilesystemUIResources.DeliverNonDefaultFlowTarget, MessageBoxResult.Cancel);

            if (result == MessageBoxResult.OK)
            {
                operation.DeliverDilemmaHandler.flowToNonDefault = "continue";
            }
            else if (result == MessageBoxResult.Cancel)
            {
                operation.DeliverDilemmaHandler.flowToNonDefault = "cancel";
            }

            operation.flagFlowToNonDefaultTarget = true;
        }

        /// <summary>
        /// Builds a comma-separated list of the failing component names. For example, components A
        /// and B give ", A, B", and TrimStart removes the leading comma, leaving " A, B" for the
        /// message.
        /// </summary>
        private void VerifyHistoryReordering(DeliverOperation operation)
        {
            string componentNamesWithProblems = string.Empty;
            foreach (DeliveryRequiresHistoryReorderingDTO failure in operation.Result.DeliveryRequiresHistoryReordering)
            {
                string componentName = operation.GetFailingComponentName(failure.ComponentItemId);
                if (!string.IsNullOrEmpty(componentName))
                {
                    componentNamesWithProblems += ", " + componentName;
                }
            }

            // If no component name could be resolved, there is no dialog and the flag is not set.
            // Only an OK answer sets "continue".
            if (!string.IsNullOrEmpty(componentNamesWithProblems))
            {
                MessageBoxResult result = MessageDialog.OkCancel(FilesystemUIResources.TitleReorderingRequired, string.Format(FilesystemUIResources.RestructureHistory, componentNamesWithProblems.TrimStart(new char[] { ',' })), MessageBoxResult.OK);
                if (result == MessageBoxResult.OK)
                {
                    operation.HistoryDilemmaHandler.deliveryRequiresHistoryReordering = "continue";
                }

                operation.flagHistoryReorderingRequired = true;
            }
        }

        /// <summary>
        /// pops a confirmation dialog and returns whether or not the user
        /// wants to accept a changeset with no comment
        /// </summary>
        /// <returns></returns>
        protected bool ConfirmChangeSetWithNoComment()
        {
            // Cancel is the default button, so dismissing the dialog declines.
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.DeliverWarningNoComment, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// pops a confirmation dialog and returns whether or not the user
        /// wants to accept a changeset with build errors
        /// </summary>
        /// <returns></returns>
        private bool ConfirmChangeSetsWithErrors()
        {
            MessageBoxResult result = MessageDialog.OkCancel(ActionTitle, FilesystemUIResources.DeliverWarningBuildErrors, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Given a list of treeitems, decides whether this command
        /// should be enabled based on the treeitems' properties
        /// </summary>
        /// <param name="treeitems"></param>
        /// <returns></returns>
        public bool ShouldEnable(List<TreeItem> treeitems)
        {
            if (!TreeItemsUtil.AreThereOutgoing(treeitems))
            {
                return false;
            }

            if (!TreeItemsUtil.IsFlowTargetSet(treeitems))
            {
                 return false;
            }

            if (TreeItemsUtil.AreThereMultipleBaselinesPerComponent(treeitems))
            {
                return false;
            }

            if (TreeItemsUtil.AreThereConflicts(treeitems))
            {
                return false;
            }

            return true;
        }
    }
}
