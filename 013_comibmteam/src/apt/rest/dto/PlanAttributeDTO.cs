/*
 * Extends ConfigurationDTO with an attribute type string, a read-only flag and a query id, all
 * kept as serializable auto-properties.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="PlanAttributeDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class PlanAttributeDTO : ConfigurationDTO
    {
        [DataMemberAttribute(Name="attributeType", Order=1)]
        public string AttributeType
        {
            get; set;
        }
        /// <summary>
        /// If readOnly is missing from the payload, it deserializes to false.
        /// </summary>
        [DataMemberAttribute(Name="readOnly", Order=2)]
        public bool ReadOnly
        {
            get; set;
        }
        [DataMemberAttribute(Name="queryId", Order=3)]
        public string QueryId
        {
            get; set;
        }
    }
}
