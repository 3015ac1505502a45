namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// DTO class for user registry information.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class UserRegistryInfoDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// Flag to determine if the user registry is writable.
		/// </summary>
		[DataMemberAttribute(Name="writable",Order=1)]
		public bool Writable
		{ 
			// This and Queryable default to false when absent. A reader cannot distinguish "not
			// writable" from "not reported".
			get;
			set;
		}
		
		/// <summary>
		/// Flag to determine if the user registry is queryable.
		/// </summary>
		[DataMemberAttribute(Name="queryable",Order=2)]
		public bool Queryable
		{ 
			get;
			set;
		}

		/// <summary>
		/// List of read only attributes of the user registry. 
		/// </summary>
		[DataMemberAttribute(Name="readOnlyAttributes",Order=3)]
		public string[] ReadOnlyAttributes
		{ 
			// These are attribute names as strings. Null and an empty array both mean none are
			// listed.
			get;
			set;
		}
	}
}
