/*
 * Opens the load-as wizard for one component. Steps run in a fixed order. First the repository
 * connection is validated on the UI thread, and nothing else happens if that fails. Then an
 * OperationRunner fetches the component from the workspace under a progress dialog. The runner's
 * completion callback then shows the wizard, but only when the fetched component has a root
 * folder. Errors from the fetch are reported in that callback. Exceptions thrown while setting up
 * are caught at the outer level.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;

namespace com.ibm.team.filesystem.ui.handlers
{
    class LoadComponentAsHandler : CommandHandler
    {
        public override string ActionTitle
        {
            get { return FilesystemUIResources.LoadComponentAs; }
        }
        protected override string ErrorMessage { get { return FilesystemUIResources.ProblemsWhileLoadingComponentAs; } }

        private readonly ComponentWrapper wrapper;

        public LoadComponentAsHandler(ComponentWrapper wrapper)
            :base(null, PendingChangesCommands.LoadComponentAs)
        {
            this.wrapper = wrapper;
        }
        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                TeamPlatform.GetTeamRepositoryClient();

                ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(ParentControl, wrapper.RepositoryURL );
                // A null repository means no usable connection was obtained. The handler stops
                // without showing anything further.
                if (repository == null)
                {
                    return;
                }
                // The progress dialog is parented to ParentControl and titled with the action
                // name. The runner reports the background work's progress through it.
                ProgressMonitorDialog monitorDialog = new ProgressMonitorDialog(ParentControl, ActionTitle);
                OperationRunner<object, com.ibm.team.scm.Component> runner = new OperationRunner<object,
                    com.ibm.team.scm.Component>(monitorDialog);
                // The first lambda is the background work and returns the component. The null
                // argument is the unused input. The last lambda is the completion callback.
                runner.Run( (nullObject, monitor) =>
                                {
                                    // The monitor is given 10 units. All 10 are handed to the
                                    // SubProgressMonitor below, so the component fetch accounts
                                    // for the whole progress bar.
                                    monitor = ProgressMonitorUtil.BeginWork(monitor,
                                                                            CommonMessages.OPERATION_PROGRESS_MESSAGE,
                                                                            10);
                                    try
                                    {
                                        ScmClient client = ScmClient.DefaultInstance;
                                        return client.GetComponentInWorkspace(repository, wrapper.WorkspaceId,
                                                                              wrapper.ComponentId,
                                                                              new SubProgressMonitor(monitor, 10));
                                    } finally
                                    {
                                        // In a finally block, so the monitor is marked done even
                                        // when the fetch throws.
                                        monitor.Done();
                                    }

                                }, null, (nullObject, result, isCancelled, error) =>
                                             {
                                                 // Cancellation ends silently, with no message to the
                                                 // user.
                                                 if (isCancelled)
                                                 {
                                                     return;
                                                 }
                                                 if (error != null)
                                                 {
                                                     // Fetch errors arrive here rather than in the outer
                                                     // catch, because the work runs inside the runner.
                                                     ExceptionHandler.Handle(ParentControl,
                                                                             ActionTitle, ErrorMessage, error);
                                                     return;
                                                 }
                                                 // A missing component or root folder is only traced
                                                 // at error level. The user sees no dialog and no
                                                 // wizard in that case.
                                                 if (result == null || result.RootFolder == null)
                                                 {
                                                     RTCTrace.Msg(TraceLevel.Error, "Could not obtain root folder for component " + wrapper.ComponentId);
                                                     return;
                                                 }
                                                 new LoadComponentAsWizardData( ParentControl, repository, wrapper, result ).Show();
                                             }
                    );

            }
            catch (Exception e)
            {
                // Uses the exception's own message in place of ErrorMessage for failures raised
                // before or while starting the runner.
                ExceptionHandler.Handle(ParentControl, ActionTitle, e.Message, e);
            }
        }
    }
}
