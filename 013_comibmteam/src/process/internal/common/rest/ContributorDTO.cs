namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Contributor Information item. Provides user data, including their process team area data.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class ContributorDTO : RepoItemDTO
	{
		/// <summary>
		/// Flag to determine if the contributor is archived.
		/// </summary>
		[DataMemberAttribute(Name="archived",Order=1)]
		public bool Archived
		{ 
			// This class shares its name with com.ibm.team.apt.rest.dto.ContributorDTO. The two
			// are told apart only by namespace and have different members.
			get;
			set;
		}

		/// <summary>
		/// The email address.
		/// </summary>
		[DataMemberAttribute(Name="emailAddress",Order=2)]
		public string EmailAddress
		{ 
			// This is null when not supplied.
			get;
			set;
		}
		
		/// <summary>
		/// The user name.
		/// </summary>
		[DataMemberAttribute(Name="name",Order=3)]
		public string Name
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// Flag to determine if a contributor has a photo provided.
		/// </summary>
		[DataMemberAttribute(Name="photoExists",Order=4)]
		public bool PhotoExists
		{ 
			// A missing value reads as false.
			get;
			set;
		}

		/// <summary>
		/// List of process area DTO objects that this contributor is a member of.
		/// </summary>
		[DataMemberAttribute(Name="processAreas",Order=5)]
		public ProcessAreaDTO[] ProcessAreas
		{ 
			// This back-references process areas, which in turn can hold ContributorDTO lists.
			// That makes cycles possible in an object graph built from these types.
			get;
			set;
		}

		/// <summary>
		/// The list of process roles for this contributor.
		/// </summary>
		[DataMemberAttribute(Name="processRoles",Order=6)]
		public ProcessRoleDTO[] ProcessRoles
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The list of roles for this contributor.
		/// </summary>
		[DataMemberAttribute(Name="roles",Order=7)]
		public string[] Roles
		{ 
			// These are plain role strings alongside the richer ProcessRoles. The two lists are
			// not kept in step.
			get;
			set;
		}
		

		/// <summary>
		/// The user ID.
		/// </summary>
		[DataMemberAttribute(Name="userId",Order=8)]
		public string UserId
		{ 
			// This is serialised last in this class, after the inherited "itemId" and "stateId"
			// that come first.
			get;
			set;
		}
	}
}
