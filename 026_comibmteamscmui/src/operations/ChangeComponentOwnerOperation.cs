/*
 * Holds the inputs for changing a component's owner and, in Run, sends the change to the server
 * through FilesystemClient. The constructor copies the repository, the component, its parent
 * workspace, the new owner id and type, and the team-area-private flag into properties that only
 * the class itself can set and that callers can read after the run.
 */
using System;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.operations
{
    class ChangeComponentOwnerOperation : AbstractOperation
    {
        public string NewOwnerId { get; private set; }
        public string NewOwnerType { get; private set; }
        public ComponentWorkingCopy Component { get; private set; }
        public ITeamRepository Repository { get; private set; }
        public com.ibm.team.scm.Workspace Workspace { get; private set; }
        public Boolean IsTeamAreaPrivate { get; private set; }
        public Boolean IsCancellable { get; private set; }

        public ChangeComponentOwnerOperation(ITeamRepository repository, ComponentWorkingCopy component, string newOwnerId, string newOwnerType, Boolean teamAreaPrivateVisibility)
        {
            this.Repository = repository;
            this.Workspace = component.Parent;
            this.Component = component;
            this.NewOwnerId = newOwnerId;
            this.NewOwnerType = newOwnerType;
            this.IsTeamAreaPrivate = teamAreaPrivateVisibility;
            IsCancellable = false;
        }

        public override Boolean Run(IProgressMonitor monitor)
        {
            // 10 units of work: 1 before the single cancel check, 8 for the server call and 1 in
            // the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SCMUILibraryResources.CHANGE_COMPONENT_OWNER_MESSAGE, Component.Name), 10);
            try
            {
                monitor.Worked(1);
                if (monitor.Canceled)
                {
                    throw new OperationCanceledException();
                }
                // Visibility stays null unless team-area-private was requested. In that case the
                // team-area-owned private scope constant is sent with the owner change.
                String visibility = null;
                if (IsTeamAreaPrivate == true) 
                {
                    visibility = VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE;
                }

                FilesystemClient.DefaultInstance.ChangeComponentOwner(this.Repository, this.Component.ItemId, this.Component.Name, NewOwnerId, NewOwnerType, visibility, new SubProgressMonitor(monitor, 8));
                IsCancellable = false;
                // Returns true whenever the server call returns without throwing.
                return true;
            }
            finally
            {
                monitor.Worked(1);
                monitor.Done();
            }
        }
    }
}
