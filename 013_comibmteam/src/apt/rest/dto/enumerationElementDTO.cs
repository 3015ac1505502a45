/*
 * Represents one enumeration element as a UI item with an integer sequence value and a literal
 * identifier string.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class EnumerationElementDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // enumerationElementDTO
        [DataMember(Name = "sequenceValue", Order = 1)]
        public System.Int32 SequenceValue
        {
            get;
            set;
        }


        [DataMember(Name = "literalIdentifier", Order = 2)]
        public System.String LiteralIdentifier
        {
            get;
            set;
        }




	}
}
