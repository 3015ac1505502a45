using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rest.dto
{
    /// <summary>
    /// The change sets of a component in a workspace, newest first.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class HistoryDTO : Value
    {
        [DataMember(Name = "workspace", Order = 1)]
        public Workspace Workspace { get; set; }

        [DataMember(Name = "component", Order = 2)]
        public Component Component { get; set; }

        [DataMember(Name = "changeSets", Order = 3)]
        public ChangeSetDTO[] ChangeSets { get; set; }
    }
}
