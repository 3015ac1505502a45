/*
 * Holds one key/value string pair for a ConfigurationDTO's parameters. Both parts are untyped text
 * and stay null when missing from input.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ParameterDTO : com.ibm.team.repository.dtos.Value
    {

        // parameterDTO
        [DataMember(Name = "key", Order = 1)]
        public System.String Key
        {
            get;
            set;
        }


        [DataMember(Name = "value", Order = 2)]
        public System.String Value
        {
            get;
            set;
        }




	}
}
