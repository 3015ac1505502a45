/*
 * Describes a work item attribute as a UI item. It carries public and internal ids, a
 * WorkItemAttributeType, a reference type string, a valueSet string array and a nullValue string.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class WorkItemAttributeDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {

        // workItemAttributeDTO
        [DataMember(Name = "publicId", Order = 1)]
        public System.String PublicId
        {
            get;
            set;
        }


        [DataMember(Name = "internalId", Order = 2)]
        public System.String InternalId
        {
            get;
            set;
        }


        /// <summary>
        /// Because the member is enum-typed, an absent attributeType takes the enum's zero value
        /// rather than null.
        /// </summary>
        [DataMember(Name = "attributeType", Order = 3)]
        public WorkItemAttributeType AttributeType
        {
            get;
            set;
        }


        [DataMember(Name = "referenceType", Order = 4)]
        public System.String ReferenceType
        {
            get;
            set;
        }


        [DataMember(Name = "valueSet", Order = 5)]
        public System.String[] ValueSet
        {
            get;
            set;
        }


        /// <summary>
        /// ValueSet and NullValue are plain strings, so no check ties nullValue to an entry in
        /// valueSet.
        /// </summary>
        [DataMember(Name = "nullValue", Order = 6)]
        public System.String NullValue
        {
            get;
            set;
        }




	}
}
