namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Work plan key-value property pair container. 
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class PropertyDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The key string.
		/// </summary>
		[DataMemberAttribute(Name="key",Order=1)]
		public string Key
		{ 
			get;
			set;
		}
		

		/// <summary>
		/// The value string.
		/// </summary>
		[DataMemberAttribute(Name="value",Order=2)]
		public string Value
		{ 
			get;
			set;
		}
	}
}
