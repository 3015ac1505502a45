/*
 * Extends ProcessAreaItemDTO with one string array of dev lines, serialized under the name
 * devLines.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="ProjectAreaItemDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class ProjectAreaItemDTO : ProcessAreaItemDTO
    {
        [DataMemberAttribute(Name="devLines", Order=1)]
        public string[] DevLines
        {
            get; set;
        }
    }
}
