/*
 * Names a complexity attribute by attributeId, label and unit strings. IterationPlanProgressDTO
 * embeds one as its complexityAttribute member.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ComplexityAttributeDTO : com.ibm.team.repository.dtos.Value
    {

        // complexityAttributeDTO
        [DataMember(Name = "attributeId", Order = 1)]
        public System.String AttributeId
        {
            get;
            set;
        }


        [DataMember(Name = "label", Order = 2)]
        public System.String Label
        {
            get;
            set;
        }


        /// <summary>
        /// Unit is free text, and no conversion or lookup happens here.
        /// </summary>
        [DataMember(Name = "unit", Order = 3)]
        public System.String Unit
        {
            get;
            set;
        }




	}
}
