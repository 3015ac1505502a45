using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// The file system client's calls as its users reach them; FilesystemClient answers them.
    /// </summary>
    public interface IFilesystemRestClient
    {
        /// <summary>
        /// The baselines with the ids.
        /// </summary>
        GetBaselinesDTO GetBaselines(ITeamRepository repository, List<String> baselineItemIds, IProgressMonitor monitor);
    }
}
