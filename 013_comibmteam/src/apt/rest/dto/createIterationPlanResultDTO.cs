/*
 * Extends the plan-load result with plan types, the project area and associated process areas.
 * Base members come first, so the payload order is plan, initialPage, referencedItems, planTypes,
 * projectArea, associatedProcessAreas, even though the Order values restart at 1 here.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class CreateIterationPlanResultDTO : LoadIterationPlanResultDTO
    {

        // createIterationPlanResultDTO
        [DataMember(Name = "planTypes", Order = 1)]
        public ConfigurationDTO[] PlanTypes
        {
            get;
            set;
        }


        [DataMember(Name = "projectArea", Order = 2)]
        public ProjectAreaItemDTO ProjectArea
        {
            get;
            set;
        }


        [DataMember(Name = "associatedProcessAreas", Order = 3)]
        public System.String[] AssociatedProcessAreas
        {
            get;
            set;
        }




	}
}
