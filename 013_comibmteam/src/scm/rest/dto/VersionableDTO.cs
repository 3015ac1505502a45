using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rest.dto
{
    /// <summary>
    /// The versionable at a path of a component in a workspace or stream, with the items directly
    /// below it when it is a folder.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class VersionableDTO : Value
    {
        /// <summary>
        /// The path from the component's root, "/" for the root folder.
        /// </summary>
        [DataMember(Name = "path", Order = 1)]
        public String Path { get; set; }

        [DataMember(Name = "versionable", Order = 2)]
        public Versionable Versionable { get; set; }

        /// <summary>
        /// Null for a file or a symbolic link.
        /// </summary>
        [DataMember(Name = "children", Order = 3)]
        public Versionable[] Children { get; set; }
    }
}
