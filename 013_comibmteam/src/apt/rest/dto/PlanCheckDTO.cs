/*
 * Extends ConfigurationDTO with one array of ProblemDescriptionDTO entries. The array is null, not
 * empty, when the member is absent.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="PlanCheckDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class PlanCheckDTO : ConfigurationDTO
    {
        [DataMemberAttribute(Name="problemDefinitions", Order=1)]
        public ProblemDescriptionDTO[] ProblemDefinitions
        {
            get; set;
        }
    }
}
