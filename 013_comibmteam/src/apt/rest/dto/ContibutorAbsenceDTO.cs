/*
 * Holds one absence as a UIItemDTO data contract: a contributor string, start and end dates kept
 * as strings, and a whole-day flag.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="ContibutorAbsenceDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class ContibutorAbsenceDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="contributor", Order=1)]
        public string Contributor
        {
            get; set;
        }
        /// <summary>
        /// Dates are kept as raw strings. Nothing here parses them or checks that the start comes
        /// before the end.
        /// </summary>
        [DataMemberAttribute(Name="startDate", Order=2)]
        public string StartDate
        {
            get; set;
        }
        [DataMemberAttribute(Name="endDate", Order=3)]
        public string EndDate
        {
            get; set;
        }
        [DataMemberAttribute(Name="isWholeDay", Order=4)]
        public bool IsWholeDay
        {
            get; set;
        }
    }
}
