namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// The result of a plan editor page query.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class PlanEditorResultDTO : com.ibm.team.apt.rest.items.ResultDTO
	{
		/// <summary>
		/// The list of dynamic tab DTO items.
		/// </summary>
		[DataMemberAttribute(Name="dynamicTabs",Order=1)]
		public PlanEditorTabConfigurationDTO[] DynamicTabs
		{ 
			// Dynamic and contributed tabs are separate lists of the same type.
			get;
			set;
		}

		/// <summary>
		/// The list of contributed plan editors tabs.
		/// </summary>
		[DataMemberAttribute(Name="contributedTabs",Order=2)]
		public PlanEditorTabConfigurationDTO[] ContributedTabs
		{ 
			get;
			set;
		}

		/// <summary>
		/// The list of plan modes.
		/// </summary>
		[DataMemberAttribute(Name="planModes",Order=3)]
		public string[] PlanModes
		{ 
			// This follows the inherited ResultDTO members. Plan modes are plain strings.
			get;
			set;
		}
	}
}
