using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rest.dto
{
    /// <summary>
    /// A workspace or stream with the workspaces and streams it flows with.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public partial class WorkspaceDTO : Value
    {
        [DataMember(Name = "workspace", Order = 1)]
        public Workspace Workspace { get; set; }

        [DataMember(Name = "flowTargets", Order = 2)]
        public Workspace[] FlowTargets { get; set; }
    }

    /// <summary>
    /// One page of a search for workspaces or streams.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class WorkspaceListDTO : Value
    {
        [DataMember(Name = "items", Order = 1)]
        public WorkspaceListItemDTO[] Items { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class WorkspaceListItemDTO : Value
    {
        [DataMember(Name = "workspace", Order = 1)]
        public Workspace Workspace { get; set; }
    }
}
