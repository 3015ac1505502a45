using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.locks
{
    /// <summary>
    /// The locks held in a stream, by component.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.locks")]
    public class StreamLockReportDTO : Value
    {
        [DataMember(Name = "streamItemId", Order = 1)]
        public String StreamItemId { get; set; }

        [DataMember(Name = "componentLockReports", Order = 2)]
        public ComponentLockReportDTO[] ComponentLockReports { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.locks")]
    public class ComponentLockReportDTO : Value
    {
        [DataMember(Name = "componentItemId", Order = 1)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "versionableLocks", Order = 2)]
        public VersionableLockDTO[] VersionableLocks { get; set; }
    }

    /// <summary>
    /// A versionable and the contributor who holds its lock.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.locks")]
    public class VersionableLockDTO : Value
    {
        [DataMember(Name = "versionableItemId", Order = 1)]
        public String VersionableItemId { get; set; }

        [DataMember(Name = "contributorItemId", Order = 2)]
        public String ContributorItemId { get; set; }
    }

    /// <summary>
    /// The locks on the files of the flow targets of the sandbox's workspaces.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.locks")]
    public class LockedResourcesDTO : Value
    {
        [DataMember(Name = "lockedShareables", Order = 1)]
        public LockedShareableDTO[] LockedShareables { get; set; }
    }

    /// <summary>
    /// One locked file: where it is, in which stream and component, who holds the lock, and
    /// whether that is the user; LockedShareable is set when the file is loaded in the sandbox.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.locks")]
    public class LockedShareableDTO : Value
    {
        [DataMember(Name = "lockedShareable", Order = 1)]
        public ShareableDTO LockedShareable { get; set; }

        [DataMember(Name = "fileItemId", Order = 2)]
        public String FileItemId { get; set; }

        [DataMember(Name = "fileName", Order = 3)]
        public String FileName { get; set; }

        [DataMember(Name = "componentItemId", Order = 4)]
        public String ComponentItemId { get; set; }

        [DataMember(Name = "componentName", Order = 5)]
        public String ComponentName { get; set; }

        [DataMember(Name = "streamItemId", Order = 6)]
        public String StreamItemId { get; set; }

        [DataMember(Name = "streamName", Order = 7)]
        public String StreamName { get; set; }

        [DataMember(Name = "contributorItemId", Order = 8)]
        public String ContributorItemId { get; set; }

        [DataMember(Name = "contributorName", Order = 9)]
        public String ContributorName { get; set; }

        [DataMember(Name = "userLock", Order = 10)]
        public bool UserLock { get; set; }
    }
}
