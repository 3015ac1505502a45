namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base Type for Process DTO objects which are references of Work Item Data.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class RepoItemDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The canonical repository ID of the work item process data. This is a combination of the server ID and the repository ID.
		/// </summary>
		[DataMemberAttribute(Name="itemId",Order=1)]
		public string ItemId
		{ 
			// Serialised as "itemId" and read by the derived classes too. The data contract name,
			// not the property name, is the wire contract, so renaming the property is harmless
			// but changing Name breaks clients.
			get;
			set;
		}

		/// <summary>
		/// The ID of the resolved state for this item.
		/// </summary>
		[DataMemberAttribute(Name="stateId",Order=2)]
		public string StateId
		{ 
			// If the JSON has no "stateId", this stays null rather than failing, because data
			// members are optional by default.
			get;
			set;
		}
	}
}
