namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A result set of IterationPlanDTO items.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class SearchIterationPlansResultDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The result set token.
		/// </summary>
		[DataMemberAttribute(Name="token",Order=1)]
		public string Token
		{ 
			// This class does not extend ResultDTO, so its "referencedItems" is typed and separate
			// from ResultDTO's object array.
			get;
			set;
		}

		/// <summary>
		/// The result index.
		/// </summary>
		[DataMemberAttribute(Name="resultIndex",Order=2)]
		public int ResultIndex
		{ 
			get;
			set;
		}

		/// <summary>
		/// The total number of result plans. 
		/// </summary>
		[DataMemberAttribute(Name="totalPlans",Order=3)]
		public int TotalPlans
		{ 
			get;
			set;
		}

		/// <summary>
		/// List of IterationPlanDTO items.
		/// </summary>
		[DataMemberAttribute(Name="results",Order=4)]
		public IterationPlanDTO[] Results
		{ 
			// This can hold fewer entries than TotalPlans when the result is paged from
			// ResultIndex.
			get;
			set;
		}

		/// <summary>
		/// The list of referenced UIItemDTO items.
		/// </summary>
		[DataMemberAttribute(Name="referencedItems",Order=5)]
		public com.ibm.team.apt.rest.items.UIItemDTO[] ReferencedItems
		{ 
			// Elements are typed as the UIItemDTO base. Derived item types need to be known to the
			// serialiser to keep their members.
			get;
			set;
		}
	}
}
