using System;
using System.Runtime.Serialization;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.repository.dtos;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.rest.client.resource
{
    /// <summary>
    /// What the file system knows of a file or folder of a sandbox: whether it is shared and
    /// where, its item and state, and its local state (ignored, changed).
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class ResourcePropertiesDTO : Value
    {
        [DataMember(Name = "path", Order = 1)]
        public ResourcePathDTO Path { get; set; }

        [DataMember(Name = "fullPath", Order = 2)]
        public String FullPath { get; set; }

        [DataMember(Name = "shared", Order = 3)]
        public bool Shared { get; set; }

        [DataMember(Name = "share", Order = 4)]
        public ShareDTO Share { get; set; }

        [DataMember(Name = "itemId", Order = 5)]
        public String ItemId { get; set; }

        [DataMember(Name = "stateId", Order = 6)]
        public String StateId { get; set; }

        /// <summary>
        /// "file", "folder" or "symbolic_link".
        /// </summary>
        [DataMember(Name = "versionableItemType", Order = 7)]
        public String VersionableItemType { get; set; }

        [DataMember(Name = "remotePath", Order = 8)]
        public PathDTO RemotePath { get; set; }

        [DataMember(Name = "ignored", Order = 9)]
        public bool Ignored { get; set; }

        [DataMember(Name = "dirty", Order = 10)]
        public bool Dirty { get; set; }

        [DataMember(Name = "local", Order = 11)]
        public bool Local { get; set; }

        [DataMember(Name = "remote", Order = 12)]
        public bool Remote { get; set; }

        [DataMember(Name = "userProperties", Order = 13)]
        public UserPropertyDTO[] UserProperties { get; set; }

        [DataMember(Name = "fileProperties", Order = 14)]
        public FilePropertiesDTO FileProperties { get; set; }

        [DataMember(Name = "symlinkProperties", Order = 15)]
        public SymlinkPropertiesDTO SymlinkProperties { get; set; }

        [DataMember(Name = "permissionsContext", Order = 16)]
        public PermissionsContextDTO PermissionsContext { get; set; }
    }

    /// <summary>
    /// A path of a sandbox: the sandbox and the path below it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class ResourcePathDTO : Value
    {
        [DataMember(Name = "sandboxPath", Order = 1)]
        public String SandboxPath { get; set; }

        [DataMember(Name = "relativePath", Order = 2)]
        public PathDTO RelativePath { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class UserPropertyDTO : Value
    {
        [DataMember(Name = "key", Order = 1)]
        public String Key { get; set; }

        [DataMember(Name = "value", Order = 2)]
        public String Value { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class FilePropertiesDTO : Value
    {
        [DataMember(Name = "executable", Order = 1)]
        public bool Executable { get; set; }

        [DataMember(Name = "contentType", Order = 2)]
        public String ContentType { get; set; }

        [DataMember(Name = "lineDelimiter", Order = 3)]
        public String LineDelimiter { get; set; }

        [DataMember(Name = "encoding", Order = 4)]
        public String Encoding { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class SymlinkPropertiesDTO : Value
    {
        [DataMember(Name = "target", Order = 1)]
        public String Target { get; set; }

        /// <summary>
        /// "file" or "directory".
        /// </summary>
        [DataMember(Name = "type", Order = 2)]
        public String Type { get; set; }
    }

    /// <summary>
    /// Who may read the item: accessible to the caller or not, and the item (a contributor, a
    /// project or team area) its read access is limited to; none for public.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class PermissionsContextDTO : Value
    {
        [DataMember(Name = "accessible", Order = 1)]
        public bool Accessible { get; set; }

        [DataMember(Name = "readContext", Order = 2)]
        public ReadContextDTO ReadContext { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class ReadContextDTO : Value
    {
        [DataMember(Name = "itemId", Order = 1)]
        public String ItemId { get; set; }

        [DataMember(Name = "typeName", Order = 2)]
        public String TypeName { get; set; }
    }

    /// <summary>
    /// An ignore rule of a sandbox: the folder it is kept in (relative to the sandbox), whether it
    /// applies below that folder too, and the pattern.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class JazzIgnoreRuleDTO : Value
    {
        [DataMember(Name = "path", Order = 1)]
        public PathDTO Path { get; set; }

        [DataMember(Name = "scope", Order = 2)]
        public String Scope { get; set; }

        [DataMember(Name = "pattern", Order = 3)]
        public String Pattern { get; set; }
    }

    /// <summary>
    /// A symbolic link whose target cannot be reached, or that another platform cannot hold.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.resource")]
    public class SymlinkWarningDTO : Value
    {
        [DataMember(Name = "location", Order = 1)]
        public String Location { get; set; }

        [DataMember(Name = "target", Order = 2)]
        public String Target { get; set; }

        [DataMember(Name = "type", Order = 3)]
        public String Type { get; set; }

        [DataMember(Name = "sandboxLocation", Order = 4)]
        public String SandboxLocation { get; set; }
    }
}
