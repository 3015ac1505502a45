/*
 * Carries a named script's source text as two strings. The source is stored as received and is
 * neither run nor checked here.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ScriptDTO : com.ibm.team.repository.dtos.Value
    {

        // scriptDTO
        [DataMember(Name = "name", Order = 1)]
        public System.String Name
        {
            get;
            set;
        }


        [DataMember(Name = "source", Order = 2)]
        public System.String Source
        {
            get;
            set;
        }




	}
}
