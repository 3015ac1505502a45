/*
 * Sends a hierarchy as a flat NodeDTO array plus a focus string. The structure is carried only by
 * each node's outgoing strings, not by object nesting.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class UIItemHierarchyDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // uiItemHierarchyDTO
        [DataMember(Name = "focus", Order = 1)]
        public System.String Focus
        {
            get;
            set;
        }


        [DataMember(Name = "nodes", Order = 2)]
        public NodeDTO[] Nodes
        {
            get;
            set;
        }




	}
}
