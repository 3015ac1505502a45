namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Link Type information.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class LinkTypeDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// Target end point descriptor DTO item.
		/// </summary>
		[DataMemberAttribute(Name="targetEndPoint",Order=1)]
		public EndPointDescriptorDTO TargetEndPoint
		{ 
			// The target end point is serialised before the source because of Order.
			get;
			set;
		}

		/// <summary>
		/// Source end point descriptor DTO item.
		/// </summary>
		[DataMemberAttribute(Name="sourceEndPoint",Order=2)]
		public EndPointDescriptorDTO SourceEndPoint
		{ 
			get;
			set;
		}
		
	}
}
