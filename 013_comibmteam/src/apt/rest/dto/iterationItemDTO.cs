/*
 * Represents an iteration as a UI item with start and end dates, state flags, child references and
 * a timeline. Children and timeline are strings, so related items are not embedded, and resolving
 * them is left to the caller.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class IterationItemDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // iterationItemDTO
        [DataMember(Name = "startDate", Order = 1)]
        public System.String StartDate
        {
            get;
            set;
        }


        [DataMember(Name = "endDate", Order = 2)]
        public System.String EndDate
        {
            get;
            set;
        }


        /// <summary>
        /// The Boolean flags default to false when absent from input, so a missing flag cannot be
        /// told apart from an explicit false.
        /// </summary>
        [DataMember(Name = "archived", Order = 3)]
        public System.Boolean Archived
        {
            get;
            set;
        }


        [DataMember(Name = "backlog", Order = 4)]
        public System.Boolean Backlog
        {
            get;
            set;
        }


        [DataMember(Name = "current", Order = 5)]
        public System.Boolean Current
        {
            get;
            set;
        }


        [DataMember(Name = "children", Order = 6)]
        public System.String[] Children
        {
            get;
            set;
        }


        [DataMember(Name = "hasDeliverable", Order = 7)]
        public System.Boolean HasDeliverable
        {
            get;
            set;
        }


        [DataMember(Name = "timeline", Order = 8)]
        public System.String Timeline
        {
            get;
            set;
        }




	}
}
