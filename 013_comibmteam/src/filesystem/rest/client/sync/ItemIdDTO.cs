/*
 * Holds an item's id, type and namespace as three strings that serialize as a data contract.
 */
using System;
using com.ibm.team.repository.dtos;
using System.Runtime.Serialization;
namespace com.ibm.team.filesystem.rest.client.sync {
	[DataContract(Namespace="com.ibm.team.filesystem.rest.client.sync")]
	public class ItemIdDTO : Value {
		/// <summary>
		/// The Order values fix the member sequence as id, then itemType, then namespace.
		/// </summary>
		[DataMember(Name="id", Order=1)]
		public String Id {get; set;}
		[DataMember(Name="itemType", Order=2)]
		public String ItemType {get; set;}
		[DataMember(Name="namespace", Order=3)]
		public String Namespace {get; set;}
	}
}
