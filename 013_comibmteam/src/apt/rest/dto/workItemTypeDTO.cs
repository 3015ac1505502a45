/*
 * Describes a work item type as a UI item with a topLevel flag, a workflow string and an
 * oslcPlanItem flag. Both flags read false when absent from input.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class WorkItemTypeDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // workItemTypeDTO
        [DataMember(Name = "topLevel", Order = 1)]
        public System.Boolean TopLevel
        {
            get;
            set;
        }


        [DataMember(Name = "workflow", Order = 2)]
        public System.String Workflow
        {
            get;
            set;
        }


        [DataMember(Name = "oslcPlanItem", Order = 3)]
        public System.Boolean OslcPlanItem
        {
            get;
            set;
        }




	}
}
