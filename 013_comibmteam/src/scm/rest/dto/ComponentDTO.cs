/*
 * Wraps one Component under the wire member "component" of a REST answer.
 */
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.scm.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.scm.rest.dto")]
    public class ComponentDTO : Value
    {
        [DataMember(Name = "component", Order = 1)]
        public Component Component { get; set; }
    }
}
