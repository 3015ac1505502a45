/*
 * A Content subtype that adds no members, marked for data-contract serialization.
 */
using com.ibm.team.repository;
using System.Runtime.Serialization;
namespace com.ibm.team.missingdto {
	[DataContract(Namespace="com.ibm.team.filesystem")]
	public class FileContent : Content {
	}
}
