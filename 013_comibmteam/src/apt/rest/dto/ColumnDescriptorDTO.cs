namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// DTO for a column selector.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ColumnDescriptorDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The width of the column.
		/// </summary>
		[DataMemberAttribute(Name="width",Order=1)]
		public string Width
		{ 
			// This is a string, not a number, so the unit or format is carried in the text.
			get;
			set;
		}

		/// <summary>
		/// The attribute id.
		/// </summary>
		[DataMemberAttribute(Name="attribute",Order=2)]
		public string Attribute
		{ 
			// This is serialised under "attribute", not "attributeId".
			get;
			set;
		}
	}
}
