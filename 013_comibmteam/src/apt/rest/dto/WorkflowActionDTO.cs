namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Workflow Action Item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class WorkflowActionDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The Id string.
		/// </summary>
		[DataMemberAttribute(Name="id",Order=1)]
		public string Id
		{ 
			// This is separate from the inherited "itemId". Both are serialised and can differ.
			get;
			set;
		}

		/// <summary>
		/// List of valid start state id strings. 
		/// </summary>
		[DataMemberAttribute(Name="startStates",Order=2)]
		public string[] StartStates
		{ 
			// An action applies from any state listed here. Null and empty both leave no start
			// state to a reader.
			get;
			set;
		}

		/// <summary>
		/// The end state Id.
		/// </summary>
		[DataMemberAttribute(Name="endState",Order=3)]
		public string EndState
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// List of resolution id strings.
		/// </summary>
		[DataMemberAttribute(Name="resolutions",Order=4)]
		public string[] Resolutions
		{ 
			// These ids are expected to match WorkflowResolutionDTO.Id values, but nothing here
			// checks that.
			get;
			set;
		}
	}
}
