namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Development Line UI item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class DevelopmentLineDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The current iteration ID.
		/// </summary>
		[DataMemberAttribute(Name="currentIteration",Order=1)]
		public string CurrentIteration
		{ 
			// This should be one of Iterations, but nothing here enforces that.
			get;
			set;
		}

		/// <summary>
		/// List of iteration ID's.
		/// </summary>
		[DataMemberAttribute(Name="iterations",Order=2)]
		public string[] Iterations
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// Flag to determine if the development line is archived or not.
		/// </summary>
		[DataMemberAttribute(Name="archived",Order=3)]
		public bool Archived
		{ 
			// A missing value reads as false.
			get;
			set;
		}
	}
}
