/*
 * Carries a service descriptor made of title, workItemType and url strings, serialized in that
 * order. The url is stored as text and its form is not checked.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    /// <summary>
    /// Derives from Value rather than UIItemDTO, so it carries none of the UI item members that
    /// several sibling contracts inherit.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class CALMServiceDescriptorDTO : com.ibm.team.repository.dtos.Value
    {

        // cALMServiceDescriptorDTO
        [DataMember(Name = "title", Order = 1)]
        public System.String Title
        {
            get;
            set;
        }


        [DataMember(Name = "workItemType", Order = 2)]
        public System.String WorkItemType
        {
            get;
            set;
        }


        [DataMember(Name = "url", Order = 3)]
        public System.String Url
        {
            get;
            set;
        }




	}
}
