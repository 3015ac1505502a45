using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.service.rest
{
    /// <summary>
    /// The searches of the SCM service that the search dialogs run.
    /// </summary>
    public partial interface IScmRestService
    {
        /// <summary>
        /// The ids of the change sets that match the criteria (at most length of them).
        /// </summary>
        ItemQueryPageDTO getFindChangeSets(ParmsChangeSetSearchCriteria parms, IProgressMonitor monitor);

        /// <summary>
        /// The workspaces and streams whose name (or, with matchOwners, whose owner's name)
        /// matches the filter ("%" matches all); at most count of them.
        /// </summary>
        WorkspaceListDTO getWorkspacesByName(ParmsGetWorkspacesByName parms, IProgressMonitor monitor);
    }

    /// <summary>
    /// What change sets to find: of a component, by an author, of a kind of change, suspended by
    /// someone, in a workspace, stream or snapshot (contextType), modified in a time range (ms
    /// since 1970), touching a versionable; null leaves a criterion out.
    /// </summary>
    public class ParmsChangeSetSearchCriteria : IParameterWrapper
    {
        public string componentItemId;
        public string authorContributorItemId;
        public int? changeType;
        public string suspendedByContributorItemId;
        public string contextHandleItemId;
        public string contextType;
        public long? modifiedAfterTimestamp;
        public long? modifiedBeforeTimestamp;
        public int length;
        public string versionableItemId;
        public string versionableItemType;
        public string versionableItemTypeNamespace;
    }

    public class ParmsGetWorkspacesByName : IParameterWrapper
    {
        public string nameFilter;
        public bool matchStreams;
        public bool matchWorkspaces;
        public bool matchOwners;
        public int count;
    }

    public partial class ParmsLockSearchCriteria
    {
        /// <summary>
        /// At most this many locks are returned.
        /// </summary>
        public int length;

        /// <summary>
        /// Only the locks of this contributor, when set.
        /// </summary>
        public string lockedByContributorId;
    }
}

namespace com.ibm.team.scm.rest.dto
{
    public partial class WorkspaceDTO
    {
        /// <summary>
        /// The components of a snapshot that the DTO describes.
        /// </summary>
        [DataMember(Name = "components", Order = 3)]
        public Component[] Components { get; set; }
    }
}
