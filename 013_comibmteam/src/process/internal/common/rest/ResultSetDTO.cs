namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A set of data from a query result. It contains the number of results for the query and the list of result elements.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class ResultSetDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The number of results available in list format.
		/// </summary>
		[DataMemberAttribute(Name="count",Order=1)]
		public int Count
		{ 
			// This is a separate count and may exceed Elements.Length when only part of the result
			// is listed.
			get;
			set;
		}

		/// <summary>
		/// The list of RepoItemDTO items.
		/// </summary>
		[DataMemberAttribute(Name="elements",Order=2)]
		public RepoItemDTO[] Elements
		{ 
			// Typed as the base RepoItemDTO, so derived elements keep their own members only if
			// the serialiser knows those types.
			get;
			set;
		}
	}
}
