namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Key-value map item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class MappingEntryDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// List of values.
		/// </summary>
		[DataMemberAttribute(Name="values",Order=1)]
		public string[] Values
		{ 
			// One key maps to many values here, unlike PropertyDTO, which holds a single value per
			// key.
			get;
			set;
		}
		

		/// <summary>
		/// The key string.
		/// </summary>
		[DataMemberAttribute(Name="key",Order=2)]
		public string Key
		{ 
			get;
			set;
		}
	}
}
