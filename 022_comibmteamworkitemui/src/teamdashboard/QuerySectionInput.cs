/*
 * Holds one dashboard query together with the repository and project area it runs against, either
 * as live objects or only as a repository URI and project area UUID. TryResolveConnection turns
 * the second form into the first when the repository is logged in, and IsResolved records whether
 * that has happened.
 */
using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.ui.teamdashboard
{
    public class QuerySectionInput
    {
        public ITeamRepository Repository { get; private set; }
        public ProjectAreaWorkingCopy ProjectArea { get; private set; }
        public string QueryItemId { get; private set; }
        public string QueryDescription { get; private set; }
        public System.Uri Icon { get; set; }

        public string RepositoryUri { get; set; }
        public string ProjectAreaUUID { get; set; }

        public bool IsResolved { get; private set; }

        /// <summary>
        /// Builds an input that is resolved from the start. The repository must be non-null because
        /// its connection URI is read, while the project area UUID is copied only when the area and
        /// its DTO both exist.
        /// </summary>
        public QuerySectionInput(ITeamRepository repository, ProjectAreaWorkingCopy projectArea,
                            string queryItemId, string queryDescription)
        {
            this.Repository = repository;
            this.ProjectArea = projectArea;
            this.QueryItemId = queryItemId;
            this.QueryDescription = queryDescription;
            this.RepositoryUri = repository.ConnectionInfo.RepositoryURI;
            if (projectArea != null && projectArea.DTO != null)
            {
                this.ProjectAreaUUID = projectArea.DTO.ItemId;
            }
            this.IsResolved = true;
            this.Icon = WorkItemImagePool.GetIconUriForNavigatorFolders(com.ibm.team.workitem.ui.navigator.WorkItemTreeItemType.TASK_QUERY);
        }

        /// <summary>
        /// Builds an unresolved input from stored identifiers; Repository and ProjectArea are set
        /// only when TryResolveConnection succeeds.
        /// </summary>
        public QuerySectionInput(string repositoryUri, string projectAreaUUID, string queryItemId, string queryDescription)
        {
            this.RepositoryUri = repositoryUri;
            this.ProjectAreaUUID = projectAreaUUID;
            this.QueryItemId = queryItemId;
            this.QueryDescription = queryDescription;
            this.IsResolved = false;
            this.Icon = WorkItemImagePool.GetIconUriForNavigatorFolders(com.ibm.team.workitem.ui.navigator.WorkItemTreeItemType.TASK_QUERY);
        }

        /// <summary>
        /// Copies every property, including the resolved state.
        /// </summary>
        public QuerySectionInput(QuerySectionInput input)
        {
            this.Repository = input.Repository;
            this.ProjectArea = input.ProjectArea;
            this.QueryItemId = input.QueryItemId;
            this.QueryDescription = input.QueryDescription;
            this.Icon = input.Icon;
            this.RepositoryUri = input.RepositoryUri;
            this.ProjectAreaUUID = input.ProjectAreaUUID;
            this.IsResolved = input.IsResolved;
        }

        /// <summary>
        /// Looks the repository up by URI only when none is held yet, then fetches the project area
        /// only if that repository is logged in. Any other outcome, including a null project area,
        /// leaves IsResolved false, even for an input that was resolved before.
        /// </summary>
        public bool TryResolveConnection(IProgressMonitor monitor)
        {
            if (this.Repository == null && !string.IsNullOrEmpty(this.RepositoryUri))
            {
                this.Repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(this.RepositoryUri);
            }

            if (this.Repository != null && this.Repository.State == TeamRepositoryState.STATE_LOGGED_IN)
            {
               this.ProjectArea = ProcessClient.DefaultInstance.GetProjectAreaByUUID(Repository, this.ProjectAreaUUID, monitor);
               if (this.ProjectArea != null)
               {
                   this.IsResolved = true;
                   return this.IsResolved;
               }        
            }
             
            this.IsResolved = false;
            return this.IsResolved;
        }
    }
}
