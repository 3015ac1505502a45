/*
 * Carries three string settings as a UIItemDTO data contract: output format, progress mode and a
 * license message.
 */
namespace com.ibm.team.apt.rest.dto
{
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Name="GeneralConfigurationDTO", Namespace="com.ibm.team.apt.rest.dto")]
    public class GeneralConfigurationDTO : com.ibm.team.apt.rest.items.UIItemDTO
    {
        /// <summary>
        /// The Name in each attribute sets the wire key, so renaming a property alone leaves the
        /// serialized format unchanged.
        /// </summary>
        [DataMemberAttribute(Name="outputFormat", Order=1)]
        public string OutputFormat
        {
            get; set;
        }
        [DataMemberAttribute(Name="progressMode", Order=2)]
        public string ProgressMode
        {
            get; set;
        }
        [DataMemberAttribute(Name="readLicenseMessage", Order=3)]
        public string ReadLicenseMessage
        {
            get; set;
        }
    }
}
