namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A search result set for MappingEntryDTO items.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class SearchResultDTO : com.ibm.team.apt.rest.items.ResultDTO
	{
		/// <summary>
		/// The search token.
		/// </summary>
		[DataMemberAttribute(Name="token",Order = 1)]
		public string Token
		{ 
			// These members follow the inherited "referencedItems", "items" and "_trace" in
			// serialised order.
			get;
			set;
		}

		/// <summary>
		/// The result index. 
		/// </summary>
		[DataMemberAttribute(Name="resultIndex",Order=2)]
		public int ResultIndex
		{ 
			// If the field is missing from the JSON, this defaults to 0, which is also a valid
			// first index.
			get;
			set;
		}
		
		/// <summary>
		/// The total number of mapping entries.
		/// </summary>
		[DataMemberAttribute(Name="totalPlans",Order=3)]
		public int TotalPlans
		{ 
			// Despite the "totalPlans" name, this counts the entries of this result, not plan
			// objects.
			get;
			set;
		}
	}
}
