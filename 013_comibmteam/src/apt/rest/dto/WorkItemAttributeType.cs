/*
 * Declares an empty data contract derived from Value, with no members of its own.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="WorkItemAttributeType", Namespace="com.ibm.team.apt.rest.dto")]
    public class WorkItemAttributeType : com.ibm.team.repository.dtos.Value
    {
    }
}
