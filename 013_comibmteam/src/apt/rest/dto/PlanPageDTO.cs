namespace com.ibm.team.apt.rest.dto
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base for DTO for pages in the Plan Editor.
	/// </summary>
	[DataContractAttribute(Namespace="com.ibm.team.apt.rest.dto")]
	public class PlanPageDTO : com.ibm.team.repository.dtos.Value
	{
	}
}
