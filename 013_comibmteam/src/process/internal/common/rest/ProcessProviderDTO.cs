namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Process provider DTO item. References localized process provider data.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class ProcessProviderDTO : RepoItemDTO
	{
		/// <summary>
		/// List of locals used for displaying localized information.
		/// </summary>
		[DataMemberAttribute(Name="displayableLocales",Order=1)]
		public string[] DisplayableLocales
		{ 
			// This and SupportedLocales are separate lists. Neither is required to contain the
			// other.
			get;
			set;
		}

		/// <summary>
		/// List of supported locales.
		/// </summary>
		[DataMemberAttribute(Name="supportedLocales",Order=2)]
		public string[] SupportedLocales
		{ 
			get;
			set;
		}

		/// <summary>
		/// The name of the process provider.
		/// </summary>
		[DataMemberAttribute(Name="name",Order=3)]
		public string Name
		{ 
			// The name is presumably localised per request.
			get;
			set;
		}

		/// <summary>
		/// The summary of the process provider.
		/// </summary>
		[DataMemberAttribute(Name="summary",Order=4)]
		public string Summary
		{ 
			get;
			set;
		}

		/// <summary>
		/// List of process roles for the process provider.
		/// </summary>
		[DataMemberAttribute(Name="roles",Order=5)]
		public ProcessRoleDTO[] Roles
		{ 
			// These are role objects, which ContributorDTO.ProcessRoles also uses.
			get;
			set;
		}
	}
}
