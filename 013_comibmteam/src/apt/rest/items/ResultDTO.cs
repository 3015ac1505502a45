namespace com.ibm.team.apt.rest.items
{
	using System.Runtime.Serialization;

	/// <summary>
	/// A result set of UIItemDTO items.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.items")]
	public class ResultDTO : com.ibm.team.repository.dtos.Value
	{
		/// <summary>
		/// The referenced UIItemDTO items.
		/// </summary>
		[DataMemberAttribute(Name="referencedItems",Order=1)]
		public object[] ReferencedItems
		{ 
			// Typed as object, so the serialiser keeps the concrete element type only for types it
			// knows about. Other derived items may not round-trip as their specific class.
			get;
			set;
		}

		/// <summary>
		/// The list of item id's.
		/// </summary>
		[DataMemberAttribute(Name="items",Order = 2)]
		public string[] Items
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// debug trace.
		/// </summary>
		[DataMemberAttribute(Name = "_trace",Order = 3)]
		public string _trace
		{ 
			// The leading underscore is part of the JSON name "_trace". This stays null unless the
			// server fills it.
			get;
			set;
		}
		
	}
}
