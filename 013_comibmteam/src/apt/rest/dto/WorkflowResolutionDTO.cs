namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Process Workflow resolution item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class WorkflowResolutionDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The ID string.
		/// </summary>
		[DataMemberAttribute(Name="id",Order=1)]
		public string Id
		{ 
			// This is separate from the inherited "itemId".
			get;
			set;
		}
	}
}
