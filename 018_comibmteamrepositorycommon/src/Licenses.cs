namespace com.ibm.team.repository {
    using System.Runtime.Serialization;

    /// <summary>
    /// A kind of client access licence that the server offers.
    /// </summary>
    [DataContract]
    public class LicenseTypeDTO {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "productName")]
        public string ProductName { get; set; }

        [DataMember(Name = "variantName")]
        public string VariantName { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "trial")]
        public bool Trial { get; set; }

        /// <summary>
        /// A page that tells more about the licence.
        /// </summary>
        [DataMember(Name = "infoURL")]
        public string InfoURL { get; set; }

        /// <summary>
        /// A page where the licence can be bought.
        /// </summary>
        [DataMember(Name = "buyURL")]
        public string BuyURL { get; set; }
    }

    /// <summary>
    /// A licence assigned to a user; DisabledReason is set when the licence is deactivated.
    /// </summary>
    [DataContract]
    public class ContributorLicenseTypeDTO : LicenseTypeDTO {
        [DataMember(Name = "disabledReason")]
        public string DisabledReason { get; set; }
    }

    /// <summary>
    /// The licences that the server hosting a repository offers.
    /// </summary>
    [DataContract]
    public class LicensesInfo2DTO {
        [DataMember(Name = "licenseTypes")]
        public LicenseTypeDTO[] LicenseTypes { get; set; }
    }
}
