/*
 * Describes a plan editor as a data contract: its dynamic and contributed tabs, owner and
 * iteration, written under the names given in each DataMember and after the members it inherits
 * from UIItemDTO.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.apt.rest.items;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanEditorDTO : UIItemDTO
    {
        // Class methods to get/set each data member.
        [DataMember(Name="dynamicTabs" , Order=1)]
        public PlanEditorTabDTO[] DynamicTabs { get; set; }
        [DataMember(Name="contributedTabs" , Order=2)]
        public PlanEditorTabConfigurationDTO[] ContributedTabs { get; set; }
        /// <summary>
        /// Owner and iteration are plain strings here, not nested DTOs.
        /// </summary>
        [DataMember(Name="owner" , Order=3)]
        public String Owner { get; set; }
        [DataMember(Name="iteration" , Order=4)]
        public String Iteration { get; set; }

    }

}
