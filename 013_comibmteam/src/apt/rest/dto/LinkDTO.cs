/*
 * Describes a link as a UIItemDTO data contract with a link type and paired source and target
 * members. Each source member has a target twin of the same type: comments, icon URLs, URIs, items
 * and endpoint descriptors. Every member is an auto-property with no logic.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="LinkDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class LinkDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        [DataMemberAttribute(Name="linkType", Order=1)]
        public string LinkType
        {
            get; set;
        }
        [DataMemberAttribute(Name="sourceComment", Order=2)]
        public string SourceComment
        {
            get; set;
        }
        [DataMemberAttribute(Name="targetComment", Order=3)]
        public string TargetComment
        {
            get; set;
        }
        /// <summary>
        /// The Order values 1 to 11 fix the sequence in which the serializer writes these members.
        /// DataContractSerializer writes them after the members inherited from UIItemDTO.
        /// </summary>
        [DataMemberAttribute(Name="sourceIconUrl", Order=4)]
        public string SourceIconUrl
        {
            get; set;
        }
        [DataMemberAttribute(Name="targetIconUrl", Order=5)]
        public string TargetIconUrl
        {
            get; set;
        }
        [DataMemberAttribute(Name="sourceUri", Order=6)]
        public string SourceUri
        {
            get; set;
        }
        [DataMemberAttribute(Name="targetUri", Order=7)]
        public string TargetUri
        {
            get; set;
        }
        [DataMemberAttribute(Name="sourceItem", Order=8)]
        public string SourceItem
        {
            get; set;
        }
        [DataMemberAttribute(Name="targetItem", Order=9)]
        public string TargetItem
        {
            get; set;
        }
        /// <summary>
        /// The endpoints are nested EndPointDescriptorDTO objects rather than strings, and they
        /// stay null when the payload omits them.
        /// </summary>
        [DataMemberAttribute(Name="sourceEndPoint", Order=10)]
        public EndPointDescriptorDTO SourceEndPoint
        {
            get; set;
        }
        [DataMemberAttribute(Name="targetEndPoint", Order=11)]
        public EndPointDescriptorDTO TargetEndPoint
        {
            get; set;
        }
    }
}
