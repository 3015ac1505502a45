namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// The DTO class for a work plan operation execution report.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class OperationReportDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The report message.
		/// </summary>
		[DataMemberAttribute(Name="message",Order=1)]
		public string Message
		{ 
			// Inherited UIItemDTO members precede these in the JSON.
			get;
			set;
		}

		/// <summary>
		/// The severity of the report message.
		/// </summary>
		[DataMemberAttribute(Name="severity",Order=2)]
		public int Severity
		{ 
			// This is an int on the wire. A missing value reads as 0, so 0 cannot be told apart
			// from absent.
			get;
			set;
		}
		
		/// <summary>
		/// The updated plan.
		/// </summary>
		[DataMemberAttribute(Name="plan",Order=3)]
		public IterationPlanDTO Plan
		{ 
			// This is null when the operation returned no updated plan.
			get;
			set;
		}
		
		/// <summary>
		/// The referenced design documents.
		/// </summary>
		[DataMemberAttribute(Name="referencedItems",Order=4)]
		public com.ibm.team.apt.rest.items.UIItemDTO[] ReferencedItems
		{ 
			// These are typed items, unlike the object array in ResultDTO.
			get;
			set;
		}
	}
}
