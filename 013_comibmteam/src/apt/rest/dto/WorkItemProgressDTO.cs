namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Work In Progress information class for a Work Item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class WorkItemProgressDTO : ProgressInformationDTO
	{
		/// <summary>
		/// The canonical repository ID of the work item process data. This is a combination of the server ID and the repository ID.
		/// </summary>
		[DataMemberAttribute(Name="itemId",Order=1)]
		public string ItemId
		{ 
			// "itemId" is serialised after all ten inherited progress members.
			get;
			set;
		}
	}
}
