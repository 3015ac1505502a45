/*
 * Describes a development line as a repository item with a description, label, summary, id, dates,
 * a projectTimeline flag and an archived flag. Its contract namespace is the process one, so its
 * XML differs from the plan contracts, while JSON output ignores the namespace.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.process.@internal.common.rest
{
    [DataContract(Namespace = "com.ibm.team.process.internal.common.rest")]
    public class DevelopmentLineDTO : RepoItemDTO
    {

        // developmentLineDTO
        [DataMember(Name = "description", Order = 1)]
        public System.String Description
        {
            get;
            set;
        }


        [DataMember(Name = "label", Order = 2)]
        public System.String Label
        {
            get;
            set;
        }


        [DataMember(Name = "summary", Order = 3)]
        public System.String Summary
        {
            get;
            set;
        }


        [DataMember(Name = "id", Order = 4)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "projectTimeline", Order = 5)]
        public System.Boolean ProjectTimeline
        {
            get;
            set;
        }


        /// <summary>
        /// Start and end dates are strings written as received with no parsing, so their format is
        /// set by the sender, as in IterationItemDTO.
        /// </summary>
        [DataMember(Name = "startDate", Order = 6)]
        public System.String StartDate
        {
            get;
            set;
        }


        [DataMember(Name = "endDate", Order = 7)]
        public System.String EndDate
        {
            get;
            set;
        }


        [DataMember(Name = "archived", Order = 8)]
        public System.Boolean Archived
        {
            get;
            set;
        }




	}
}
