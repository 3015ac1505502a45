/*
 * Extends PlanMode2DTO with owner, scope and an isOk flag. These three follow the ten inherited
 * members on the wire, and isOk reads false when absent.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class SharedPlanModeDTO : PlanMode2DTO
    {

        // sharedPlanModeDTO
        [DataMember(Name = "owner", Order = 1)]
        public System.String Owner
        {
            get;
            set;
        }


        [DataMember(Name = "scope", Order = 2)]
        public System.String Scope
        {
            get;
            set;
        }


        [DataMember(Name = "isOk", Order = 3)]
        public System.Boolean IsOk
        {
            get;
            set;
        }




	}
}
