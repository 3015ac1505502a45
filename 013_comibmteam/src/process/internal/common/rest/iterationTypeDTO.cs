/*
 * Identifies an iteration type as a repository item by label and id strings plus an archived flag,
 * which reads false when missing from input.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.process.@internal.common.rest
{
    [DataContract(Namespace = "com.ibm.team.process.internal.common.rest")]
    public class IterationTypeDTO : RepoItemDTO
    {

        // iterationTypeDTO
        [DataMember(Name = "label", Order = 1)]
        public System.String Label
        {
            get;
            set;
        }


        /// <summary>
        /// The Order values put label before id on the wire.
        /// </summary>
        [DataMember(Name = "id", Order = 2)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "archived", Order = 3)]
        public System.Boolean Archived
        {
            get;
            set;
        }




	}
}
