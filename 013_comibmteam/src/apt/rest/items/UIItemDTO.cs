namespace com.ibm.team.apt.rest.items
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base type for UI items.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.items")]
	public class UIItemDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The label of the item.
		/// </summary>
		[DataMemberAttribute(Name="label",Order=1)]
		public string Label
		{ 
			// Each derived UI item serialises these five members before its own, whatever Order
			// values the subclass uses.
			get;
			set;
		}

		/// <summary>
		/// The URL for the icon.
		/// </summary>
		[DataMemberAttribute(Name="iconURL",Order=2)]
		public string IconURL
		{ 
			get;
			set;
		}

		/// <summary>
		/// The state id.
		/// </summary>
		[DataMemberAttribute(Name="stateId",Order=3)]
		public string StateId
		{ 
			// This has the same wire name as RepoItemDTO.StateId, but the two classes are
			// unrelated, so values are not shared.
			get;
			set;
		}

		/// <summary>
		/// The item ID.
		/// </summary>
		[DataMemberAttribute(Name="itemId",Order=4)]
		public string ItemId
		{ 
			get;
			set;
		}

		/// <summary>
		/// The item Type string.
		/// </summary>
		[DataMemberAttribute(Name="itemType",Order=5)]
		public string ItemType
		{ 
			// This is a plain string. No enumeration constrains it.
			get;
			set;
		}
	}
}
