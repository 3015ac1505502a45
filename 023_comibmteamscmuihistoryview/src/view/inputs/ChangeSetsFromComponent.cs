/*
 * Fills in the component branch of ChangeSetResultInput: it asks the SCM client for a component's
 * change set history within its workspace. It returns that history with a description naming the
 * component and workspace. When the component comes from a sync DTO and the resolved repository
 * differs from the wrapper's, the sync target's workspace is queried instead.
 */
using System;
using System.Linq;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
    public class ChangeSetsFromComponent : ChangeSetResultInput
    {
        #region Constructor

        public ChangeSetsFromComponent(ComponentWrapper wrapper)
            : base(wrapper)
        {
        }

        #endregion

        #region Methods

        protected override HistoryDTO ComputeResult(Wrapper wrapper, ITeamRepository repository, out ComponentWrapper componentWrapper, out string description, IProgressMonitor monitor)
        {
            // Extract workspace from ComponentWrapper to get the component history within this workspace
            ComponentWrapper compWrapper = wrapper as ComponentWrapper;
            string workspaceItemId = compWrapper.WorkspaceId;

            ComponentSyncDTO compSyncDTO = compWrapper.DescribingDTO as ComponentSyncDTO;
            if (compSyncDTO != null)
            {
                // A repository URI differing from the wrapper's means the base class switched to
                // the sync target's repository, so the workspace id is taken from the target as
                // well.
                if (!wrapper.RepositoryURL.Equals(repository.ConnectionInfo.RepositoryURI))
                {
                    workspaceItemId = compSyncDTO.TargetWorkspaceItemId;
                }
            }

            // Repository call to get the change set history
            HistoryDTO dto = ScmClient.DefaultInstance.GetComponentHistory(repository, workspaceItemId, compWrapper.ComponentId, monitor);
            // dto, dto.Component and dto.Workspace must all be non-null, since their names are
            // read directly.
            description = String.Format(ScmUIHistoryViewResources.ChangeSetsFromComponent_description, dto.Component.Name, dto.Workspace.Name);
            componentWrapper = compWrapper;

            return dto;
        }

        #endregion
    }
}
