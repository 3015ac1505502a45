/*
 * Gathers the data for one page of planned items as a PlanPageDTO data contract. It covers
 * iterations, categories, work items and their attributes, plan modes and checks, progress,
 * referenced items and plans, work item types, a team area and requirement service descriptors.
 * Seven of the lists are string arrays. Plan element attributes, plan modes, checks, referenced
 * items and service descriptors are arrays of nested DTOs. The class holds no logic, only
 * serializable auto-properties.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="PlannedItemsPageDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class PlannedItemsPageDTO : PlanPageDTO
    {
        [DataMemberAttribute(Name="iterations", Order=1)]
        public string[] Iterations
        {
            get; set;
        }
        [DataMemberAttribute(Name="iterationHierarchy", Order=2)]
        public string IterationHierarchy
        {
            get; set;
        }
        [DataMemberAttribute(Name="rootIterationTimeKind", Order=3)]
        public string RootIterationTimeKind
        {
            get; set;
        }
        [DataMemberAttribute(Name="categories", Order=4)]
        public string[] Categories
        {
            get; set;
        }
        [DataMemberAttribute(Name="workItemAttributes", Order=5)]
        public string[] WorkItemAttributes
        {
            get; set;
        }
        [DataMemberAttribute(Name="workItems", Order=6)]
        public string[] WorkItems
        {
            get; set;
        }
        /// <summary>
        /// The array is typed as the ConfigurationDTO base, so its entries may be derived types
        /// such as PlanAttributeDTO. DataContractSerializer only handles such derived types when
        /// they are registered as known types.
        /// </summary>
        [DataMemberAttribute(Name="planElementAttributes", Order=7)]
        public ConfigurationDTO[] PlanElementAttributes
        {
            get; set;
        }
        [DataMemberAttribute(Name="planModes", Order=8)]
        public PlanModeDTO[] PlanModes
        {
            get; set;
        }
        /// <summary>
        /// DefaultPlanMode is a separate string. Nothing here checks it against the PlanModes
        /// entries.
        /// </summary>
        [DataMemberAttribute(Name="defaultPlanMode", Order=9)]
        public string DefaultPlanMode
        {
            get; set;
        }
        [DataMemberAttribute(Name="planChecks", Order=10)]
        public PlanCheckDTO[] PlanChecks
        {
            get; set;
        }
        [DataMemberAttribute(Name="planProgress", Order=11)]
        public IterationPlanProgressDTO PlanProgress
        {
            get; set;
        }
        /// <summary>
        /// The type is written with its full com.ibm.team.apt.rest.items namespace because
        /// UIItemDTO lives outside this namespace.
        /// </summary>
        [DataMemberAttribute(Name="referencedItems", Order=12)]
        public com.ibm.team.apt.rest.items.UIItemDTO[] ReferencedItems
        {
            get; set;
        }
        [DataMemberAttribute(Name="workItemTypes", Order=13)]
        public string[] WorkItemTypes
        {
            get; set;
        }
        [DataMemberAttribute(Name="teamArea", Order=14)]
        public string TeamArea
        {
            get; set;
        }
        [DataMemberAttribute(Name="topLevelWorkItemTypes", Order=15)]
        public string[] TopLevelWorkItemTypes
        {
            get; set;
        }
        [DataMemberAttribute(Name="referencedPlans", Order=16)]
        public string[] ReferencedPlans
        {
            get; set;
        }
        [DataMemberAttribute(Name="requirementServiceDescriptors", Order=17)]
        public CALMServiceDescriptorDTO[] RequirementServiceDescriptors
        {
            get; set;
        }
    }
}
