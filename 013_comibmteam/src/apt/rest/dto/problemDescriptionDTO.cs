/*
 * Reports a problem by id, short name and ProblemSeverity value, serialized in that order.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ProblemDescriptionDTO : com.ibm.team.repository.dtos.Value
    {

        // problemDescriptionDTO
        [DataMember(Name = "id", Order = 1)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "shortName", Order = 2)]
        public System.String ShortName
        {
            get;
            set;
        }


        /// <summary>
        /// Because the member is enum-typed, an absent severity takes the enum's zero value rather
        /// than null.
        /// </summary>
        [DataMember(Name = "severity", Order = 3)]
        public ProblemSeverity Severity
        {
            get;
            set;
        }




	}
}
