/*
 * Bundles a loaded plan with the items it refers to, so one serialized result carries both the
 * PlanEditorDTO and its referenced UIItemDTO entries.
 */
using System.Runtime.Serialization;
using com.ibm.team.apt.rest.items;
using com.ibm.team.repository.dtos;


namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanLoadResultDTO : Value
    {
        // Class methods to get/set each data member.
        [DataMember(Name = "plan", Order = 1)]
        public PlanEditorDTO Plan { get; set; }
        [DataMember(Name = "referencedItems", Order = 2)]
        public UIItemDTO[] ReferencedItems { get; set; }

    }

}
