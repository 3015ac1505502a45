/*
 * Changes a component's visibility and project-area visibility in a repository as a
 * progress-reported operation. The constructor stores the target and the new values, and Run
 * passes them to the default filesystem client while reporting progress on ten work units.
 */
using System;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;
#pragma warning disable 1591

namespace com.ibm.team.scm.ui.operations
{
    internal class ChangeComponentAccessOperation : com.ibm.team.foundation.core.operations.AbstractOperation
    {
        public ComponentWorkingCopy Component   { get; private set; }
        public ITeamRepository Repository   { get; private set; }
        public String Visibility   { get; private set; }
        public String ProjectAreaVisibility   { get; private set; }
        public bool IsCancellable   { get; private set; }

        public
        ChangeComponentAccessOperation(ITeamRepository repository, ComponentWorkingCopy component, String newVisibility, String newProjectAreaVisibility)
        {
            this.Repository = repository;
            this.Component = component;
            this.Visibility = newVisibility;
            this.ProjectAreaVisibility = newProjectAreaVisibility;
            IsCancellable = false;
        }

        public
            override bool Run(IProgressMonitor monitor)
        {
            // Ten units in total: one before the call, eight handed to the client through a
            // sub-monitor, and one in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, String.Format(SCMUILibraryResources.CHANGE_COMPONENT_OWNER_MESSAGE, Component.Name), 10);

            try
            {
                monitor.Worked(1);

                // Cancellation is checked only once, before the server call starts.
                if (monitor.Canceled)
                {
                    throw new OperationCanceledException();
                }

                // Only the component's item ID is sent, not the working copy itself.
                FilesystemClient.DefaultInstance.ChangeComponentAccess(Repository, Component.ItemId, Visibility, ProjectAreaVisibility, new SubProgressMonitor(monitor, 8));
                IsCancellable = false;

                return true;
            }
            finally
            {
                // Runs on success, cancellation or a failed call alike, so the monitor is always
                // marked done.
                monitor.Worked(1);
                monitor.Done();
            }
        }
    }
}
