namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;
	
	/// <summary>
	/// Container class for Process Definition information.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class ProcessDefinitionDTO : RepoItemDTO
	{
		/// <summary>
		/// The details of the process definition data.
		/// </summary>
		[DataMemberAttribute(Name="details",Order=1)]
		public string Details
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The name of the process definition data.
		/// </summary>
		[DataMemberAttribute(Name="name",Order=2)]
		public string Name
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// This is serialised under "summary" and is null when absent, like the other string
		/// members.
		/// </summary>
		[DataMemberAttribute(Name="summary",Order=3)]
		public string Summary
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The default name as provided by the process data.
		/// </summary>
		[DataMemberAttribute(Name="defaultName",Order=4)]
		public string DefaultName
		{ 
			// The default name and default summary sit alongside Name and Summary, so both forms
			// travel together.
			get;
			set;
		}
		

		/// <summary>
		/// The default summary as provided by the process data.
		/// </summary>
		[DataMemberAttribute(Name="defaultSummary",Order=5)]
		public string DefaultSummary
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The ID of the process definition data.
		/// </summary>
		[DataMemberAttribute(Name="processId",Order=6)]
		public string ProcessId
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// List of translated names.
		/// </summary>
		[DataMemberAttribute(Name="translatedNames",Order=7)]
		public string[] TranslatedNames
		{ 
			// This is expected to line up with SupportedLocales by index, but nothing here checks
			// that the lengths match.
			get;
			set;
		}
		

		/// <summary>
		/// List of translated summaries.
		/// </summary>
		[DataMemberAttribute(Name="translatedSummaries",Order=8)]
		public string[] TranslatedSummaries
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// List of supported locale strings.
		/// </summary>
		[DataMemberAttribute(Name="supportedLocales",Order=9)]
		public string[] SupportedLocales
		{ 
			// This is ordered before DisplayableLocales, the reverse of ProcessProviderDTO's
			// order.
			get;
			set;
		}
		

		/// <summary>
		/// List of displayable locales.
		/// </summary>
		[DataMemberAttribute(Name="displayableLocales",Order=10)]
		public string[] DisplayableLocales
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// List of process roles.
		/// </summary>
		[DataMemberAttribute(Name="roles",Order=11)]
		public ProcessRoleDTO[] Roles
		{ 
			get;
			set;
		}
	}
}
