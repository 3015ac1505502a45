/*
 * Describes a process role as a Value data contract with description, id and label strings, an
 * integer cardinality and a defined flag.
 */
namespace com.ibm.team.process.@internal.common.rest
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="ProcessRoleDTO", Namespace="com.ibm.team.process.internal.common.rest")]
    public class ProcessRoleDTO : com.ibm.team.repository.dtos.Value
    {
        [DataMemberAttribute(Name="description", Order=1)]
        public string Description
        {
            get; set;
        }
        [DataMemberAttribute(Name="id", Order=2)]
        public string Id
        {
            get; set;
        }
        [DataMemberAttribute(Name="label", Order=3)]
        public string Label
        {
            get; set;
        }
        /// <summary>
        /// Cardinality is a raw int with no range check, and it defaults to 0 when absent.
        /// </summary>
        [DataMemberAttribute(Name="cardinality", Order=4)]
        public int Cardinality
        {
            get; set;
        }
        /// <summary>
        /// Defined defaults to false when the payload omits it.
        /// </summary>
        [DataMemberAttribute(Name="defined", Order=5)]
        public bool Defined
        {
            get; set;
        }
    }
}
