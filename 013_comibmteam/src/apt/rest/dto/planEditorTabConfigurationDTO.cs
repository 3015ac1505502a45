/*
 * Adds an integer priority to ConfigurationDTO. Priority is serialized after the six inherited
 * members and reads 0 when absent.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class PlanEditorTabConfigurationDTO : ConfigurationDTO
    {

        // planEditorTabConfigurationDTO
        [DataMember(Name = "priority", Order = 1)]
        public System.Int32 Priority
        {
            get;
            set;
        }




	}
}
