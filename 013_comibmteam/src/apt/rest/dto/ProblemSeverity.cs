namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Work plan item problem severity enumeration.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class ProblemSeverity : com.ibm.team.repository.dtos.Value
	{
	}
}
