namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Team Area DTO class. Provides team area process data.
	/// </summary>
	[DataContractAttribute ( Namespace="com.ibm.team.process.internal.common.rest" ) ]
	public class TeamAreaDTO : ProcessAreaDTO
	{
		/// <summary>
		/// List of administrators for this team area.
		/// </summary>
		[DataMemberAttribute(Name="admins",Order=1)]
		public ContributorDTO[] Admins
		{ 
			// Order restarts at this level, so these members follow all inherited ProcessAreaDTO
			// and RepoItemDTO members.
			get;
			set;
		}

		/// <summary>
		/// The description for this team area.
		/// </summary>
		[DataMemberAttribute(Name="description",Order=2)]
		public string Description
		{ 
			get;
			set;
		}

		/// <summary>
		/// The DevelopmentLineDTO for this team area.
		/// </summary>
		[DataMemberAttribute(Name="developmentLine",Order=3)]
		public DevelopmentLineDTO DevelopmentLine
		{ 
			// This is named "developmentLine" here, but the same type is "timeline" in
			// ProjectAreaDTO.
			get;
			set;
		}

		/// <summary>
		/// List of contributor members for this team area.
		/// </summary>
		[DataMemberAttribute(Name="members",Order=4)]
		public ContributorDTO[] Members
		{ 
			// This list is not tied to the inherited MemberIds. Both can be present and can
			// differ.
			get;
			set;
		}

		/// <summary>
		/// The ProcessDefinitionDTO for this team area.
		/// </summary>
		[DataMemberAttribute(Name="processDTO",Order=5)]
		public ProcessDefinitionDTO ProcessDTO
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The ProcessAreaDTO items for this team area.
		/// </summary>
		[DataMemberAttribute(Name="processHierarchy",Order=6)]
		public ProcessAreaDTO ProcessHierarchy
		{ 
			// This is a single ProcessAreaDTO root, and the hierarchy is expressed through its
			// recursive Children.
			get;
			set;
		}

		/// <summary>
		/// The summary description of this team area.
		/// </summary>
		[DataMemberAttribute(Name="summary",Order=7)]
		public string Summary
		{ 
			get;
			set;
		}
	}
}
