using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// The calls of the component search and the load of a component (027).
    /// </summary>
    public partial class ScmClient
    {
        public List<ScmComponent> GetComponentsOwnedByProjectArea(ITeamRepository repository, String projectAreaItemId, IProgressMonitor monitor)
        {
            return GetComponentsOwnedBy(repository, new[] { projectAreaItemId }, monitor);
        }

        public List<ScmComponent> GetComponentsOwnedByTeamArea(ITeamRepository repository, String teamAreaItemId, IProgressMonitor monitor)
        {
            return GetComponentsOwnedBy(repository, new[] { teamAreaItemId }, monitor);
        }

        public List<ScmComponent> GetComponentsOwnedByContributor(ITeamRepository repository, String contributorItemId, IProgressMonitor monitor)
        {
            return GetComponentsOwnedBy(repository, new[] { contributorItemId }, monitor);
        }

        /// <summary>
        /// The component as the workspace or stream holds it now (with its root folder); null when
        /// it holds no such component.
        /// </summary>
        public com.ibm.team.scm.Component GetComponentInWorkspace(ITeamRepository repository, String workspaceItemId, String componentItemId, IProgressMonitor monitor)
        {
            return GetComponentsByWorkspace(repository, workspaceItemId, monitor).FirstOrDefault(component => component != null && component.ItemId == componentItemId);
        }
    }
}
