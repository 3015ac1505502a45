/*
 * Names a process nature as a UI item and lists its properties as PropertyDTO entries. An absent
 * properties array deserializes as null, not as an empty array.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class ProcessNatureDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // processNatureDTO
        [DataMember(Name = "name", Order = 1)]
        public System.String Name
        {
            get;
            set;
        }


        [DataMember(Name = "properties", Order = 2)]
        public PropertyDTO[] Properties
        {
            get;
            set;
        }




	}
}
