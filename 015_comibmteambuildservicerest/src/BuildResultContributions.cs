using System;

namespace com.ibm.team.build.service.rest
{
using com.ibm.team.foundation.dtos;
using System.Runtime.Serialization;

/// <summary>
/// Request parameter holder; contributionsID stays null until a parameter sets it.
/// It is also what IBuildSystemUrlService.getBuildResultContributions answers: the contributions
/// of one build result.
/// </summary>
[DataContract(Namespace = "com.ibm.team.build")]
public class BuildResultContributions : IParameterWrapper {

    public String contributionsID;

    [DataMember(Name = "contributions")]
    public BuildResultContribution[] Contributions { get; set; }

  public BuildResultContributions()
	{
	}


}
}
