/*
 * Holds an attached page's content, wiki source, wiki id and owner as strings, with no parsing or
 * checks, so empty or null values pass through unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class AttachedPageDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // attachedPageDTO
        [DataMember(Name = "pageContent", Order = 1)]
        public System.String PageContent
        {
            get;
            set;
        }


        [DataMember(Name = "wikiSource", Order = 2)]
        public System.String WikiSource
        {
            get;
            set;
        }


        [DataMember(Name = "wikiId", Order = 3)]
        public System.String WikiId
        {
            get;
            set;
        }


        [DataMember(Name = "owner", Order = 4)]
        public System.String Owner
        {
            get;
            set;
        }




	}
}
