/*
 * Returns an iteration plan, its initial page and referenced UI items.
 * CreateIterationPlanResultDTO extends it and serializes its own members after these three.
 */
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class LoadIterationPlanResultDTO : com.ibm.team.repository.dtos.Value
    {

        // loadIterationPlanResultDTO
        [DataMember(Name = "plan", Order = 1)]
        public IterationPlanDTO Plan
        {
            get;
            set;
        }


        [DataMember(Name = "initialPage", Order = 2)]
        public PlanPageDTO InitialPage
        {
            get;
            set;
        }


        /// <summary>
        /// Elements can be any UIItemDTO subclass, but the serializer resolves derived types only
        /// when they are registered as known types.
        /// </summary>
        [DataMember(Name = "referencedItems", Order = 3)]
        public com.ibm.team.apt.rest.items.UIItemDTO[] ReferencedItems
        {
            get;
            set;
        }




	}
}
