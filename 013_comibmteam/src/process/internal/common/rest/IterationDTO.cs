/*
 * Describes an iteration as a RepoItemDTO data contract. It holds a label, an id, child iterations
 * nested as IterationDTO arrays, a parent item id and date strings. It also carries flags for
 * current, completed, leaf and deliverable. The nesting lets one object carry a whole iteration
 * tree, while ParentItemId refers upward as a plain string.
 */
namespace com.ibm.team.process.@internal.common.rest
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="IterationDTO", Namespace="com.ibm.team.process.internal.common.rest")]
    public class IterationDTO : RepoItemDTO
    {
        [DataMemberAttribute(Name="label", Order=1)]
        public string Label
        {
            get; set;
        }
        [DataMemberAttribute(Name="id", Order=2)]
        public string Id
        {
            get; set;
        }
        /// <summary>
        /// This member is recursive, since each child can hold its own Iterations. The array is
        /// null when the member is absent.
        /// </summary>
        [DataMemberAttribute(Name="iterations", Order=3)]
        public IterationDTO[] Iterations
        {
            get; set;
        }
        [DataMemberAttribute(Name="parentItemId", Order=4)]
        public string ParentItemId
        {
            get; set;
        }
        [DataMemberAttribute(Name="startDate", Order=5)]
        public string StartDate
        {
            get; set;
        }
        [DataMemberAttribute(Name="endDate", Order=6)]
        public string EndDate
        {
            get; set;
        }
        [DataMemberAttribute(Name="current", Order=7)]
        public bool Current
        {
            get; set;
        }
        [DataMemberAttribute(Name="completed", Order=8)]
        public bool Completed
        {
            get; set;
        }
        /// <summary>
        /// Leaf is a separate flag. Nothing here derives it from whether Iterations is empty.
        /// </summary>
        [DataMemberAttribute(Name="leaf", Order=9)]
        public bool Leaf
        {
            get; set;
        }
        [DataMemberAttribute(Name="iterationTypeItemId", Order=10)]
        public string IterationTypeItemId
        {
            get; set;
        }
        [DataMemberAttribute(Name="hasDeliverable", Order=11)]
        public bool HasDeliverable
        {
            get; set;
        }
    }
}
