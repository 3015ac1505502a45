/*
 * Extends ProgressInformationDTO with the plan id, a complexity switch, two implementation names
 * and the complexity attribute. IterationPlanDTO embeds one as teamLoad, and
 * IterationPlanTeamLoadResultDTO returns an array of them.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class IterationPlanProgressDTO : ProgressInformationDTO
    {

        // iterationPlanProgressDTO
        [DataMember(Name = "planId", Order = 1)]
        public System.String PlanId
        {
            get;
            set;
        }


        /// <summary>
        /// When absent from input this reads false, so a missing flag and an explicit false look
        /// the same.
        /// </summary>
        [DataMember(Name = "useComplexity", Order = 2)]
        public System.Boolean UseComplexity
        {
            get;
            set;
        }


        [DataMember(Name = "labelProviderImplementation", Order = 3)]
        public System.String LabelProviderImplementation
        {
            get;
            set;
        }


        [DataMember(Name = "computerImplementation", Order = 4)]
        public System.String ComputerImplementation
        {
            get;
            set;
        }


        [DataMember(Name = "complexityAttribute", Order = 5)]
        public ComplexityAttributeDTO ComplexityAttribute
        {
            get;
            set;
        }




	}
}
