/*
 * Wraps an array of MappingEntryDTO values as a UI item. An absent mappings member leaves the
 * array null.
 */
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class UIItemMappingDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // uIItemMappingDTO
        [DataMember(Name = "mappings", Order = 1)]
        public MappingEntryDTO[] Mappings
        {
            get;
            set;
        }




	}
}
