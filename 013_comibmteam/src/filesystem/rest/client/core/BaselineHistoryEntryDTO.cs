using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.rest.client.core
{
    /// <summary>
    /// One entry of a workspace's baseline history of a component: the baseline the component
    /// had; a baseline that was replaced and taken again appears once per time.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.filesystem.rest.client.core")]
    public class BaselineHistoryEntryDTO : Value
    {
        [DataMember(Name = "baseline", Order = 1)]
        public BaselineDTO Baseline { get; set; }
    }
}
