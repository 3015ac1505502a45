/*
 * Describes an iteration plan as a UI item. It holds its plan type, team area, iteration, included
 * team-member areas and iterations, attached pages, plan links and service providers, mostly as
 * string references or string arrays. Only teamLoad is a nested contract, an
 * IterationPlanProgressDTO. LoadIterationPlanResultDTO carries one of these as its plan member.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class IterationPlanDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // iterationPlanDTO
        [DataMember(Name = "planTypeId", Order = 1)]
        public System.String PlanTypeId
        {
            get;
            set;
        }


        [DataMember(Name = "teamArea", Order = 2)]
        public System.String TeamArea
        {
            get;
            set;
        }


        /// <summary>
        /// String arrays deserialize as null, not empty, when the member is absent, so iterating
        /// one without a null check can throw.
        /// </summary>
        [DataMember(Name = "includedTeamMemberAreas", Order = 3)]
        public System.String[] IncludedTeamMemberAreas
        {
            get;
            set;
        }


        [DataMember(Name = "iteration", Order = 4)]
        public System.String Iteration
        {
            get;
            set;
        }


        [DataMember(Name = "includedIterations", Order = 5)]
        public System.String[] IncludedIterations
        {
            get;
            set;
        }


        [DataMember(Name = "attachedPages", Order = 6)]
        public System.String[] AttachedPages
        {
            get;
            set;
        }


        [DataMember(Name = "showChartPage", Order = 7)]
        public System.Boolean ShowChartPage
        {
            get;
            set;
        }


        /// <summary>
        /// This is the only nested object in the plan. A null here is still written out as null,
        /// because EmitDefaultValue is left at true.
        /// </summary>
        [DataMember(Name = "teamLoad", Order = 8)]
        public IterationPlanProgressDTO TeamLoad
        {
            get;
            set;
        }


        [DataMember(Name = "alwaysLoadAllExecutionItems", Order = 9)]
        public System.Boolean AlwaysLoadAllExecutionItems
        {
            get;
            set;
        }


        [DataMember(Name = "planLinks", Order = 10)]
        public System.String[] PlanLinks
        {
            get;
            set;
        }


        [DataMember(Name = "calmServiceProviders", Order = 11)]
        public System.String[] CalmServiceProviders
        {
            get;
            set;
        }


        [DataMember(Name = "planType", Order = 12)]
        public System.String PlanType
        {
            get;
            set;
        }


        /// <summary>
        /// Holds a plan mode reference as a string, matching PlanTypeDTO.DefaultPlanMode rather
        /// than a PlanModeDTO object.
        /// </summary>
        [DataMember(Name = "defaultPlanMode", Order = 13)]
        public System.String DefaultPlanMode
        {
            get;
            set;
        }


        [DataMember(Name = "projectArea", Order = 14)]
        public System.String ProjectArea
        {
            get;
            set;
        }


        [DataMember(Name = "planDashboardUrl", Order = 15)]
        public System.String PlanDashboardUrl
        {
            get;
            set;
        }




	}
}
