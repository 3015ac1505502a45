/*
 * Reports the outcome of one health test: the nested description of the test, short and long
 * status text, and separate flags for error and warning.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.repository.service.@internal.dto
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1726:UsePreferredTerms", MessageId = "Dto", Justification = "Preexisting Java name")]
    [DataContract(Namespace="http://repository_DTO/dto.ecore")]
    public class HealthTestResultDTO : Value
    {
        // Class methods to get/set each data member.
        [DataMember(Name="description" , Order=1)]
        public HealthTestDescriptionDTO Description { get; set; }
        [DataMember(Name="shortStatus" , Order=2)]
        public String ShortStatus { get; set; }
        [DataMember(Name="longStatus" , Order=3)]
        public String LongStatus { get; set; }
        /// <summary>
        /// Error and Warning are independent bools, so nothing here stops both being true or both
        /// false; the status strings carry the detail.
        /// </summary>
        [DataMember(Name="error" , Order=4)]
        public bool Error { get; set; }
        [DataMember(Name="warning" , Order=5)]
        public bool Warning { get; set; }

    }

}
