namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Project Area DTO class. Provides project area process data.
	/// </summary>
	[DataContractAttribute(Namespace = "com.ibm.team.process.internal.common.rest")]
	public class ProjectAreaDTO : ProcessAreaDTO
	{
		/// <summary>
		/// List of contributor administrators for this project area.
		/// </summary>
		[DataMemberAttribute(Name="admins",Order = 1)]
		public ContributorDTO[] Admins
		{ 
			// This repeats Order=1 used by the base class. That is allowed because each
			// inheritance level is ordered separately, and these members follow all of
			// ProcessAreaDTO's.
			get;
			set;
		}

		/// <summary>
		/// Flag to determine if the project area is archived.
		/// </summary>
		[DataMemberAttribute(Name = "archived",Order = 2)]
		public bool Archived
		{ 
			// A missing "archived" deserialises as false. A reader cannot tell an absent flag from
			// an explicit false.
			get;
			set;
		}

		/// <summary>
		/// Flag to determine if the current user is a member of this project area.
		/// </summary>
		[DataMemberAttribute(Name="myProjectArea",Order=3)]
		public bool MyProjectArea
		{ 
			// This flag is relative to the requesting user, so the same project area can serialise
			// differently for different callers.
			get;
			set;
		}

		/// <summary>
		/// The description of this project area.
		/// </summary>
		[DataMemberAttribute(Name="description",Order=4)]
		public string Description
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// List of contributor members for this project area.
		/// </summary>
		[DataMemberAttribute(Name="members",Order=5)]
		public ContributorDTO[] Members
		{ 
			// These are full contributor objects, while the inherited MemberIds holds only their
			// ids. Neither list is kept in step with the other by this class.
			get;
			set;
		}
		

		/// <summary>
		/// The ProcessDefinitionDTO item for this project area.
		/// </summary>
		[DataMemberAttribute(Name="processDTO",Order=6)]
		public ProcessDefinitionDTO ProcessDTO
		{ 
			// This is serialised under "processDTO". Every member here is optional, so null is a
			// normal value when the server leaves it out.
			get;
			set;
		}
		

		/// <summary>
		/// The summary description of this project area.
		/// </summary>
		[DataMemberAttribute(Name="summary",Order=7)]
		public string Summary
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// The locale string.
		/// </summary>
		[DataMemberAttribute(Name="locale",Order=8)]
		public string Locale
		{ 
			// This is a free-form string. No format check is made on assignment or on
			// deserialisation.
			get;
			set;
		}

		/// <summary>
		/// Is the project area visible in the project area list in user settings?
		/// </summary>
		[DataMemberAttribute(Name="publicVisible",Order=9)]
		public bool PublicVisible
		{ 
			// This and the next two visibility flags are separate booleans. The class does not
			// enforce that only one of them is true.
			get;
			set;
		}
		
		/// <summary>
		/// Is the project area visible to the current member?
		/// </summary>
		[DataMemberAttribute(Name="memberVisible",Order=10)]
		public bool MemberVisible
		{ 
			get;
			set;
		}

		/// <summary>
		/// Is the project area visible to only the admin team members?
		/// </summary>
		[DataMemberAttribute(Name="specificUserVisible",Order=11)]
		public bool SpecificUserVisible
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// The DevelopmentLineDTO for this project area.
		/// </summary>
		[DataMemberAttribute(Name="timeline",Order=12)]
		public DevelopmentLineDTO Timeline
		{ 
			// The wire name is "timeline", while TeamAreaDTO carries the same type under
			// "developmentLine". Keep the two names distinct when mapping.
			get;
			set;
		}

		/// <summary>
		/// List of ProjectLinkDTO items for this project area.
		/// </summary>
		[DataMemberAttribute(Name="projectLinks",Order=13)]
		public ProjectLinkDTO[] ProjectLinks
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// flag to determine if the project area is a process provider.
		/// </summary>
		[DataMemberAttribute(Name="internalIsProcessProvider",Order=14)]
		public bool InternalIsProcessProvider
		{ 
			// The "internal" prefix is part of the wire name "internalIsProcessProvider". Clients
			// must match it exactly.
			get;
			set;
		}

		/// <summary>
		/// The ProcessProviderDTO item for this project area, if provided.
		/// </summary>
		[DataMemberAttribute(Name="processProviderDTO",Order=15)]
		public ProcessProviderDTO ProcessProviderDTO
		{ 
			// This is expected to be null when InternalIsProcessProvider is false. Nothing here
			// ties the two values together.
			get;
			set;
		}
	}
}
