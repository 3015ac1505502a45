/*
 * Pairs a state string with a resolution string in a data contract derived from Value rather than
 * from UIItemDTO.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="StateResolutionPairDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class StateResolutionPairDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMemberAttribute(Name="state", Order=1)]
        public string State
        {
            get; set;
        }
        [DataMemberAttribute(Name="resolution", Order=2)]
        public string Resolution
        {
            get; set;
        }
    }
}
