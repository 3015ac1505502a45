/*
 * Describes one workday by an integer day and two 64-bit values, endTime and workingTime. No range
 * checks are applied, so negative or out-of-range numbers pass through, and absent members read as
 * 0.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class WorkdayDTO : com.ibm.team.repository.dtos.Value
    {

        // workdayDTO
        [DataMember(Name = "day", Order = 1)]
        public System.Int32 Day
        {
            get;
            set;
        }


        [DataMember(Name = "endTime", Order = 2)]
        public System.Int64 EndTime
        {
            get;
            set;
        }


        [DataMember(Name = "workingTime", Order = 3)]
        public System.Int64 WorkingTime
        {
            get;
            set;
        }




	}
}
