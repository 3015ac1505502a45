/*
 * Data contract extending Value with four handle properties, a copy file area string and a
 * relative path string array, all plain get/set.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

using com.ibm.team.repository.dtos;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm;

namespace com.ibm.team.filesystem.dto
{
    [DataContract(Namespace = "com.ibm.team.filesystem.dto")]
    public class SharePoint2 : Value
    {
        /// <summary>
        /// The Name and Order arguments fix each member's serialized name and position; renaming a
        /// C# property alone leaves the wire format unchanged.
        /// </summary>
        [DataMember(Name = "workspace", Order = 1)]
        public IWorkspaceHandle Workspace { get; set; }

        [DataMember(Name = "baseline", Order = 2)]
        public IBaselineHandle Baseline { get; set; }

        [DataMember(Name = "component", Order = 3)]
        public IComponentHandle Component { get; set; }

        [DataMember(Name = "versionable", Order = 4)]
        public IVersionableHandle Versionable { get; set; }

        [DataMember(Name = "copyFileArea", Order = 5)]
        public string CopyFileArea { get; set; }

        [DataMember(Name = "relativePath", Order = 6)]
        public string[] RelativePath { get; set; }

    }
}
