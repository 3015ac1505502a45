using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.apt.rest.vsclient
{
    /// <summary>
    /// One plan found by IVSClientPlanRestService.getPlanSearchResults.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.vsclient")]
    public class PlanDTO : Value
    {
        [DataMember(Name = "itemId")]
        public String ItemId { get; set; }

        [DataMember(Name = "label")]
        public String Label { get; set; }

        /// <summary>
        /// The plan type id, e.g. com.ibm.team.apt.plantype.release.
        /// </summary>
        [DataMember(Name = "planType")]
        public String PlanType { get; set; }

        [DataMember(Name = "iterationItemId")]
        public String IterationItemId { get; set; }

        /// <summary>
        /// Item id of the project or team area that owns the plan.
        /// </summary>
        [DataMember(Name = "owner")]
        public String Owner { get; set; }

        [DataMember(Name = "webURL")]
        public String WebURL { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.apt.rest.vsclient")]
    public class PlanSearchResultDTO : Value
    {
        [DataMember(Name = "results")]
        public PlanDTO[] Results { get; set; }
    }

    /// <summary>
    /// A work item planned in a plan, named by its id.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.vsclient")]
    public class WorkItemInfoDTO : Value
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.apt.rest.vsclient")]
    public class PlanItemSearchResultDTO : Value
    {
        [DataMember(Name = "results")]
        public WorkItemInfoDTO[] Results { get; set; }
    }

    /// <summary>
    /// The planning configuration of a project area, as IVSClientPlanRestService.getProjectConfiguration returns it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.vsclient")]
    public class ProjectConfigurationDTO : Value
    {
        /// <summary>
        /// How progress is measured in the project area's plans: "timeSpent" or by estimates.
        /// </summary>
        [DataMember(Name = "progressMode")]
        public string ProgressMode { get; set; }
    }
}
