/*
 * Carries one page of members as a Value data contract: a result token string and a ResultSetDTO.
 */
namespace com.ibm.team.process.@internal.common.rest
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="PagedMembersDTO", Namespace="com.ibm.team.process.internal.common.rest")]
    public class PagedMembersDTO : com.ibm.team.repository.dtos.Value
    {
        /// <summary>
        /// The token is held as a plain string, and no paging logic lives in this class.
        /// </summary>
        [DataMemberAttribute(Name="resultToken", Order=1)]
        public string ResultToken
        {
            get; set;
        }
        [DataMemberAttribute(Name="members", Order=2)]
        public ResultSetDTO Members
        {
            get; set;
        }
    }
}
