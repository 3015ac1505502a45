namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Team Area UI item.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class TeamAreaItemDTO : ProcessAreaItemDTO
	{
		/// <summary>
		/// The path of the team area.
		/// </summary>
		[ DataMemberAttribute ( Name = "path", Order = 1 ) ] public string Path
		{ 
			// These follow the ProcessAreaItemDTO and UIItemDTO members on the wire.
			get;
			set;
		}

		/// <summary>
		/// The development line of the team area.
		/// </summary>
		[ DataMemberAttribute ( Name = "devLine", Order = 2 ) ] public string DevLine
		{ 
			// This is a development line id string, not a DevelopmentLineDTO.
			get;
			set;
		}
	}
}
