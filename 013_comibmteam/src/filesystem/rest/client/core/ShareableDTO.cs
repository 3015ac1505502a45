using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// A path as its segments, from the root down.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class PathDTO : Value
    {
        [DataMember(Name = "segments", Order = 1)]
        public String[] Segments { get; set; }
    }

    /// <summary>
    /// A shared item of a sandbox: the sandbox's path and the item's path relative to it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class ShareableDTO : Value
    {
        [DataMember(Name = "sandboxPath", Order = 1)]
        public String SandboxPath { get; set; }

        [DataMember(Name = "relativePath", Order = 2)]
        public PathDTO RelativePath { get; set; }
    }
}
