namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A Contributor UI item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ContributorDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The URL for the contributor's photo.
		/// </summary>
		[DataMemberAttribute(Name="photoURL",Order=1)]
		public string PhotoURL
		{ 
			// This is the apt namespace ContributorDTO, a UI item, unrelated by inheritance to the
			// process namespace ContributorDTO.
			get;
			set;
		}
		

		/// <summary>
		/// The user ID.
		/// </summary>
		[DataMemberAttribute(Name="userId",Order=2)]
		public string UserId
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The contributor's email address.
		/// </summary>
		[DataMemberAttribute(Name="emailAddress",Order=3)]
		public string EmailAddress
		{ 
			// This is null when not supplied.
			get;
			set;
		}

		/// <summary>
		/// Flag to determine if the contributor is archived.
		/// </summary>
		[DataMemberAttribute(Name="archived",Order=4)]
		public bool Archived
		{ 
			get;
			set;
		}
	}
}
