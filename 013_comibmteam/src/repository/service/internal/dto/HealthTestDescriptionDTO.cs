/*
 * Describes a health test by an id and a short and a long text; HealthTestResultDTO nests it so
 * each result names the test it reports on.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;


namespace com.ibm.team.repository.service.@internal.dto
{
    /// <summary>
    /// The suppression keeps the Dto suffix in the class name from being flagged by code analysis
    /// rule CA1726.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1726:UsePreferredTerms", MessageId = "Dto", Justification = "Preexisting Java name")]
    [DataContract(Namespace = "http://repository_DTO/dto.ecore")]
    public class HealthTestDescriptionDTO : Value
    {
        // Class methods to get/set each data member.
        [DataMember(Name = "id", Order = 1)]
        public String Id { get; set; }
        [DataMember(Name = "shortDescription", Order = 2)]
        public String ShortDescription { get; set; }
        [DataMember(Name = "longDescription", Order = 3)]
        public String LongDescription { get; set; }

    }

}
