/*
 * Describes a project link as a repository item with a label, a link type and three target URLs.
 * The URLs are kept as strings rather than Uri values, so relative, empty or malformed text
 * deserializes without error and is not checked here.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.process.@internal.common.rest
{
    [DataContract(Namespace = "com.ibm.team.process.internal.common.rest")]
    public class ProjectLinkDTO : RepoItemDTO
    {

        // projectLinkDTO
        [DataMember(Name = "label", Order = 1)]
        public System.String Label
        {
            get;
            set;
        }


        [DataMember(Name = "linkType", Order = 2)]
        public System.String LinkType
        {
            get;
            set;
        }


        [DataMember(Name = "targetConsumerRegistryURL", Order = 3)]
        public System.String TargetConsumerRegistryURL
        {
            get;
            set;
        }


        [DataMember(Name = "targetServicesURL", Order = 4)]
        public System.String TargetServicesURL
        {
            get;
            set;
        }


        [DataMember(Name = "targetURL", Order = 5)]
        public System.String TargetURL
        {
            get;
            set;
        }




	}
}
