namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base type for Process Area UI items.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ProcessAreaItemDTO : com.ibm.team.apt.rest.items.UIItemDTO
	{
		/// <summary>
		/// The parent item.
		/// </summary>
		[DataMemberAttribute(Name="parent",Order=1)]
		public string Parent
		{ 
			// This is the parent's id as a string, not an object. It is null for a root item.
			get;
			set;
		}

		/// <summary>
		/// List of child items.
		/// </summary>
		[DataMemberAttribute(Name="children",Order=2)]
		public string[] Children
		{ 
			// These are child ids, unlike ProcessAreaDTO.Children, which nests full objects.
			get;
			set;
		}

		/// <summary>
		/// List of categories.
		/// </summary>
		[DataMemberAttribute(Name="categories",Order=3)]
		public string[] Categories
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// Flag to determine if the process area is archived.
		/// </summary>
		[DataMemberAttribute(Name="archived",Order=4)]
		public bool Archived
		{ 
			// A missing value reads as false.
			get;
			set;
		}
	}
}
