/*
 * Wraps a list of IterationPlanProgressDTO load entries in one result object. An absent loadInfos
 * deserializes as null rather than as an empty array.
 */
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class IterationPlanTeamLoadResultDTO : com.ibm.team.repository.dtos.Value
    {

        // iterationPlanTeamLoadResultDTO
        [DataMember(Name = "loadInfos", Order = 1)]
        public IterationPlanProgressDTO[] LoadInfos
        {
            get;
            set;
        }




	}
}
