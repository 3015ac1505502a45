namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Work plan custom attribute value container.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class CustomAttributeValueDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The attribute id.
		/// </summary>
		[DataMemberAttribute(Name="attributeId",Order=1)]
		public string AttributeId
		{ 
			// Values are always strings. The receiver converts them according to the attribute's
			// type.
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
