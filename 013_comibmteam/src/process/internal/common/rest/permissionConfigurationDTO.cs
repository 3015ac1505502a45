/*
 * Records a permission setting by id, with enabled and finalOp flags and a denial explanation
 * string. Both flags read false when absent from input, so a payload that omits them deserializes
 * the same as one that sets them false.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.process.@internal.common.rest
{
    [DataContract(Namespace = "com.ibm.team.process.internal.common.rest")]
    public class PermissionConfigurationDTO : com.ibm.team.repository.dtos.Value
    {

        // permissionConfigurationDTO
        [DataMember(Name = "id", Order = 1)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "enabled", Order = 2)]
        public System.Boolean Enabled
        {
            get;
            set;
        }


        [DataMember(Name = "finalOp", Order = 3)]
        public System.Boolean FinalOp
        {
            get;
            set;
        }


        [DataMember(Name = "denialExplanation", Order = 4)]
        public System.String DenialExplanation
        {
            get;
            set;
        }




	}
}
