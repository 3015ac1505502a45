/*
 * Identifies a snapshot type as a UI item by id and name strings, written in that order after any
 * data members the UIItemDTO base declares.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class SnapshotTypeDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // snapshotTypeDTO
        [DataMember(Name = "id", Order = 1)]
        public System.String Id
        {
            get;
            set;
        }


        [DataMember(Name = "name", Order = 2)]
        public System.String Name
        {
            get;
            set;
        }




	}
}
