/*
 * Represents one node of a UIItemHierarchyDTO, with a string value and an array of outgoing
 * strings. The outgoing entries are plain strings, so matching them to other nodes is left to the
 * consumer.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class NodeDTO : com.ibm.team.repository.dtos.Value
    {

        // nodeDTO
        [DataMember(Name = "outgoing", Order = 1)]
        public System.String[] Outgoing
        {
            get;
            set;
        }


        [DataMember(Name = "value", Order = 2)]
        public System.String Value
        {
            get;
            set;
        }




	}
}
