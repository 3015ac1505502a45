/*
 * Carries an end point's label, icon URI and referenced item type as strings, written in that
 * order.
 */
using System;
using System.Runtime.Serialization;

namespace com.ibm.team.apt.rest.dto
{
    [DataContract(Namespace = "com.ibm.team.apt.rest.dto")]
    public class EndPointDescriptorDTO : com.ibm.team.repository.dtos.Value
    {

        // endPointDescriptorDTO
        [DataMember(Name = "label", Order = 1)]
        public System.String Label
        {
            get;
            set;
        }


        /// <summary>
        /// Kept as a string, not a Uri, so relative or malformed values deserialize without error.
        /// </summary>
        [DataMember(Name = "iconUri", Order = 2)]
        public System.String IconUri
        {
            get;
            set;
        }


        [DataMember(Name = "referencedItemType", Order = 3)]
        public System.String ReferencedItemType
        {
            get;
            set;
        }




	}
}
