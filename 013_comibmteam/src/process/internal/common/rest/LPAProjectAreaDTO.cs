namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// The LPA Projetc Area DTO item.
	/// </summary>
	[DataContractAttribute(Namespace = "com.ibm.team.process.internal.common.rest")]
	public class LPAProjectAreaDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The URL of this project.
		/// </summary>
		[DataMemberAttribute(Name="url",Order=1)]
		public string Url
		{ 
			// This class derives from Value directly, not from RepoItemDTO, so it carries no
			// itemId or stateId.
			get;
			set;
		}

		/// <summary>
		/// The name of this project.
		/// </summary>
		[DataMemberAttribute(Name="name",Order=2)]
		public string Name
		{ 
			get;
			set;
		}
	}
}
