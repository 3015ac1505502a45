namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents a collection of all element types available for the queries.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ConfigurationElementsDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The list of styles.
		/// </summary>
		[DataMemberAttribute(Name="styles",Order=1)]
		public ConfigurationDTO[] Styles
		{ 
			// Each list is independent and may be null. Readers should treat null as empty.
			get;
			set;
		}

		/// <summary>
		/// The list of groupings.
		/// </summary>
		[DataMemberAttribute(Name="groupings",Order=2)]
		public ConfigurationDTO[] Groupings
		{ 
			// Every category here shares ConfigurationDTO, so the wire name alone tells which list
			// an entry belongs to.
			get;
			set;
		}

		/// <summary>
		/// The list of sortings.
		/// </summary>
		[DataMemberAttribute(Name="sortings",Order=3)]
		public ConfigurationDTO[] Sortings
		{ 
			get;
			set;
		}

		/// <summary>
		/// The list of filters.
		/// </summary>
		[DataMemberAttribute(Name="filters",Order=4)]
		public ConfigurationDTO[] Filters
		{ 
			get;
			set;
		}

		/// <summary>
		/// The list of bars.
		/// </summary>
		[DataMemberAttribute(Name="bars",Order=5)]
		public ConfigurationDTO[] Bars
		{ 
			// The order of the six lists fixes their order in the output, not their meaning.
			get;
			set;
		}

		/// <summary>
		/// The list of columns.
		/// </summary>
		[DataMemberAttribute(Name="columns",Order=6)]
		public ConfigurationDTO[] Columns
		{ 
			get;
			set;
		}
	}
}
