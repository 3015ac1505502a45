using System;
using System.Linq;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.scm.client
{
    /// <summary>
    /// The snapshot call of the repository's file system service that the SCM client makes (the
    /// build actions, 010, look a build's snapshot up among those of its workspace).
    /// </summary>
    [RestServiceName("com.ibm.team.filesystem.service.internal.rest.IFilesystemRestService")]
    public interface IFilesystemSnapshotRestService
    {
        BaselineSetDTO[] getSnapshots(String workspaceItemId, IProgressMonitor monitor);
    }

    public partial class ScmClient
    {
        /// <summary>
        /// The snapshots (baseline sets) of the workspace or stream, each with its baselines' ids.
        /// </summary>
        public BaselineSet[] GetBaselines(ITeamRepository repository, String workspaceItemId, IProgressMonitor monitor)
        {
            IFilesystemSnapshotRestService service = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository)
                .GetModeledRestServiceInterface<IFilesystemSnapshotRestService>();
            return (service.getSnapshots(workspaceItemId, monitor) ?? new BaselineSetDTO[0])
                .Select(s => new BaselineSet { ItemId = s.ItemId, BaselineItemIds = s.BaselineItemIds }).ToArray();
        }
    }
}
