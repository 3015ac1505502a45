namespace com.ibm.team.process.@internal.common.rest
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base class for Process Area DTO information which are referenced in work item DTO objects.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.process.internal.common.rest")]
	public class ProcessAreaDTO : RepoItemDTO
	{
		/// <summary>
		/// The name of the process area.
		/// </summary>
		[DataMemberAttribute(Name="name",Order=1)]
		public string Name
		{ 
			// Data contract order applies per class level. This Order=1 puts "name" after the base
			// members "itemId" and "stateId", not before them.
			get;
			set;
		}

		/// <summary>
		/// List of Child process area DTO information items.
		/// </summary>
		[DataMemberAttribute(Name="children",Order=2)]
		public ProcessAreaDTO[] Children
		{ 
			// This is recursive, so a process area can hold a full subtree. Null and an empty
			// array both mean no children to a reader, but they serialise differently.
			get;
			set;
		}

		/// <summary>
		/// The content path of the process area.
		/// </summary>
		[DataMemberAttribute(Name="contentPath",Order=3)]
		public string ContentPath
		{ 
			get;
			set;
		}

		/// <summary>
		/// the license information string.
		/// </summary>
		[DataMemberAttribute(Name="licenseInformation",Order=4)]
		public string LicenseInformation
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// List of member item ids (contributor item ids) for this process area.
		/// </summary>
		[DataMemberAttribute(Name="memberIds",Order=6)]
		public string[] MemberIds
		{ 
			// These are plain id strings, not contributor objects. The resolved contributors are
			// in the Members arrays of the derived types.
			get;
			set;
		}
		
		/// <summary>
		/// The result token.
		/// </summary>
		[DataMemberAttribute(Name="resultToken",Order=7)]
		public string ResultToken
		{ 
			// Order numbering here jumps past 5. Only the relative order matters, so the gap
			// changes nothing on the wire.
			get;
			set;
		}
	}
}
